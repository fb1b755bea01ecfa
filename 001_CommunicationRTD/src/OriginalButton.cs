/*
 * Base class for product-style buttons, holding name, price, description and button labels with
 * simple setters. Awake disables the component, so a subclass's Update stays off until it enables
 * itself.
 */
using UnityEngine;

public class OriginalButton : MonoBehaviour
{
	public UILabel m_StrName = null;
	public UILabel m_StrPrice = null;
	public UILabel m_StrDesc = null;
	public UILabel m_StrButton = null;

	protected virtual void Awake()
	{
		enabled = false;
	}

	public void SetName( string msg )
	{
		m_StrName.text = msg;
	}

	public void SetPrice( string msg )
	{
		m_StrPrice.text = GameText.Get( "CURRENCY2" ) + msg;
	}

	public void SetDescription( string msg )
	{
		m_StrDesc.text = msg;
		m_StrDesc.enabled = true;
	}

	public void SetButton( string msg )
	{
		m_StrButton.text = msg;
	}
}
