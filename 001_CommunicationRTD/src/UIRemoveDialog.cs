/*
 * A confirmation dialog with a unit icon, two messages and OK/Cancel buttons. Open fills the
 * texts, turns on the shared dialog collider and resets the result. Each click handler records its
 * button and closes the dialog. Callers poll IsCloseFinish and then read m_SelectButton, and
 * Disable turns the dialog collider back off.
 */
using UnityEngine;

public sealed class UIRemoveDialog : UniqueDialog
{
	public UISprite m_UnitIcon	= null;
	public UILabel	m_LabelMessage01 = null;
	public UILabel	m_LabelMessage02 = null;
	public UILabel	m_LabelButtonOK = null;
	public UILabel	m_LabelBuutonCancel = null;

	/// <summary>
	/// Set by Close and reset by Open, so it reports only the current opening.
	/// </summary>
	public bool		m_isClose		 = false;
	public DlgButton m_SelectButton	= new DlgButton();

	public void Open( MasterDataRTD.UnitData unitData,
	                  string				mes1,
	                  string				mes2,
	                  string				btnOk,
	                  string				btnCancel )
	{
		base.Open();

		ResidentManager.SetDialogCollider( true );

		string spriteName = unitData.master.GetIconSpriteName();
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon, spriteName );

		m_LabelMessage01.text			= mes1;
		m_LabelMessage02.text			= mes2;
		m_LabelButtonOK.text			= btnOk;
		m_LabelBuutonCancel.text 		= btnCancel;

		m_isClose						= false;
		m_SelectButton					= DlgButton.None;
	}

	public override void Close()
	{
		base.Close();
		m_isClose = true;
	}

	public bool IsCloseFinish()
	{
		// Counts as finished only after Close has run and the object's animation has stopped
		// playing.
		return ( m_isClose && !base.gameObject.animation.isPlaying );
	}

	public override void Disable()
	{
		base.Disable();

		ResidentManager.SetDialogCollider( false );
	}

	public void ClickOK()
	{
		// A click is ignored while the dialog's animation is playing.
		if( !base.animation.isPlaying )
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			m_SelectButton = DlgButton.Ok;
			Close();
		}
	}

	public void ClickCancel()
	{
		if( !base.animation.isPlaying )
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			m_SelectButton = DlgButton.Cancel;
			Close();
		}
	}

}
