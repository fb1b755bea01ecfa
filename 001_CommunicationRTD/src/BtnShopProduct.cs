/*
 * Shop product button that fills its labels from ProductData and StoreManager and picks sale or
 * normal styling from always_buy. For sale items with an end date, it refreshes a remaining-time
 * label every frame. Init must run before Update or SetPurchaseFlag, because both read
 * m_ProductData or m_CurSetting. The base Awake disables the component, so Update runs only after
 * Init enables it. When the end time passes, UpdateRestTime raises requestReload and switches
 * itself off, leaving the owner to poll that flag.
 */
using System;
using UnityEngine;

// Product専用Button
public class BtnShopProduct : OriginalButton
{
	/// <summary>
	/// One instance per visual style; Init copies the chosen one into m_CurSetting for later
	/// colouring.
	/// </summary>
	[Serializable]
	class SettingUI
	{
		public UIAtlas m_Atlas = null;
		public UISprite m_SpriteStar = null;
		public Color m_NameColor;
	}

	[SerializeField]
	private SettingUI m_Normal_UI = null;
	[SerializeField]
	private SettingUI m_Sale_UI = null;
	private SettingUI m_CurSetting = null;

	[SerializeField]
	private UISlicedSprite m_SpriteBaseBG = null;
	[SerializeField]
	private UISlicedSprite m_SpriteBtnBG = null;
	[SerializeField]
	private UISprite[] m_SparkEffect = null;

	private string m_Price;
	public string strPrice{ get{ return m_Price; } }

	private ProductData m_ProductData = null;
	/// <summary>
	/// Set only by UpdateRestTime once the sale time has run out, and cleared again by Init.
	/// </summary>
	private bool mb_RequestReload = false;
	public bool requestReload{ get{ return mb_RequestReload; } }

	protected override void Awake()
	{
		base.Awake();
		m_StrButton.gameObject.name = "Label";
	}
	
	void Update()
	{
		UpdateRestTime();
	}

	public void Init( ProductData product )
	{
		m_ProductData = product;
		m_StrName.text = Singleton<StoreManager>.Instance.GetProductTitle( product.product_id );
		m_Price = Singleton<StoreManager>.Instance.GetProductPrice( product.product_id );
		SetPrice( m_Price );

		// A positive remaining count replaces the plain buy caption with the formatted count.
		if( 0 < m_ProductData.rest_buy_count )
		{
			m_StrButton.text = string.Format( GameText.Get("REST_BUY_COUNT") , m_ProductData.rest_buy_count );
		}
		else
		{
			m_StrButton.text = GameText.Get("BTN_BUY");
		}

		// Value 0 gives the sale style with an optional countdown; value 1 gives the normal style
		// with no description. Any other value leaves m_CurSetting and the sprites unchanged.
		switch( product.always_buy )
		{
		case 0:
			m_CurSetting = m_Sale_UI;
			m_SpriteBaseBG.atlas = m_Sale_UI.m_Atlas;
			m_SpriteBaseBG.spriteName = "zabuton_sale";
			m_Normal_UI.m_SpriteStar.enabled = false;
			m_Sale_UI.m_SpriteStar.enabled = true;
			// An end date equal to the Unix epoch means no end time, so the description stays
			// hidden and Update stays off.
			if( product.end_date!= GlobalDefines.UNIX_EPOCH )
			{
				// Fills the label once now, so it is correct before the first Update.
				UpdateRestTime();
				enabled = true;
			}
			else
			{
				m_StrDesc.enabled = false;
				enabled = false;
			}
			break;

		case 1:
			m_CurSetting = m_Normal_UI;
			m_SpriteBaseBG.atlas = m_Normal_UI.m_Atlas;
			m_SpriteBaseBG.spriteName = "comB_zabuton_for_battle";
			m_Normal_UI.m_SpriteStar.enabled = true;
			m_Sale_UI.m_SpriteStar.enabled = false;
			m_StrDesc.enabled = false;
			enabled = false;
			break;
		}

		// Read back from the sale star, so the sparks show only for the sale branch.
		bool saleFlg = m_Sale_UI.m_SpriteStar.enabled;
		for( int i=0; i<m_SparkEffect.Length; i++ ){
			m_SparkEffect[i].gameObject.SetActive( saleFlg );
		}

		mb_RequestReload = false;
	}
	
	public void SetPurchaseFlag(bool purchase){
		if( purchase )
		{
			m_SpriteBaseBG.color = GlobalDefines.PurchaseSuccessColor;
			m_StrName.color = m_CurSetting.m_NameColor;
			m_StrDesc.color = GlobalDefines.PurchaseSuccessColor;
			m_StrPrice.color = GlobalDefines.PurchaseSuccessPriceColor;
			m_SpriteBtnBG.color = GlobalDefines.PurchaseSuccessColor;
			m_StrButton.color = GlobalDefines.PurchaseSuccessColor;
			m_CurSetting.m_SpriteStar.color = GlobalDefines.PurchaseSuccessColor; 
		}
		else
		{
			m_SpriteBaseBG.color = GlobalDefines.PurchaseFailedColor;
			m_StrName.color = GlobalDefines.PurchaseFailedColor;
			m_StrDesc.color = GlobalDefines.PurchaseFailedColor;
			m_StrPrice.color = GlobalDefines.PurchaseFailedPriceColor;
			m_SpriteBtnBG.color = GlobalDefines.PurchaseFailedColor;
			m_StrButton.color = GlobalDefines.PurchaseFailedColor;
			m_CurSetting.m_SpriteStar.color = GlobalDefines.PurchaseFailedColor; 
		}
	}

	/// <summary>
	/// Shows only the largest non-zero unit. For example, 1 day 5 hours shows the day format with
	/// 1, and 0 h 3 m 40 s shows 3 minutes. TimeSpan components truncate toward zero, so -0.5 s
	/// still shows 0 seconds. Only from -1 s on do the Seconds go negative, which requests a reload
	/// and stops updating.
	/// </summary>
	private void UpdateRestTime(){
		string msg = string.Empty;

		TimeSpan rest_second = m_ProductData.end_date - Singleton<StoreManager>.Instance.NowProductTime();

		if( 0 < rest_second.Days )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_D") , rest_second.Days);
		}
		else if( 0 < rest_second.Hours )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_H") , rest_second.Hours);
		}
		else if( 0 < rest_second.Minutes )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_M") , rest_second.Minutes);
		}
		else if( 0 <= rest_second.Seconds )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_S") , rest_second.Seconds);
		}
		else{
			mb_RequestReload = true;
			enabled = false;
		}
		// In the expired branch msg is still empty, so the label is shown blank.
		m_StrDesc.enabled = true;
		m_StrDesc.text = msg;
	}
}
