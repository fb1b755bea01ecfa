/*
 * Runs a screen where one material unit is spent to raise a base unit's life, attack, heal or
 * limit bonus, or to clear its stat bonuses, for in-game money. Update drives a mode state machine
 * held in m_Mode. Mode 0 loads asset bundles and builds both unit models, with modes 20000 and
 * 21000 handling load errors. Modes 1 and 2 wait for the screen to open, and mode 100 handles
 * input. Confirming sends the request, mode 10000 waits for it to finish, and modes 105 to 107
 * charge money, delete the material, apply the bonus locally, play the effect and hand over to the
 * unit detail menu. The static m_BaseUnit and m_DstUnit carry the two units.
 */
using UnityEngine;

/*
	ユニット限界突破エンチャント変更画面
*/

public class MMUnitSpComp : UIMenuCtrl 
{
	/// <summary>
	/// Values match the integer material_type on the material unit's master record, which this
	/// class casts to this enum. A value not listed matches no case, so it changes no bonus and
	/// shows no preview change.
	/// </summary>
	public enum eDXMaterialType
	{
		NONE = 0,
		LIFE = 20,	// HPを伸ばす
		ATTACK = 30,	// 攻撃を伸ばす
		HEAL = 40,	//	回復を伸ばす
		LIMIT = 50,	// + のMAXを増やす
		RESET = 60,	// リセット
	};


	[SerializeField] private bool				mb_TestNearExp;
	[SerializeField] private int				m_NearExp;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance of this screen
	/// exists.
	/// </summary>
	public static MMUnitSpComp	Instance;

	/// <summary>
	/// m_BaseUnit receives the bonus and m_DstUnit is the material that gets consumed. Being
	/// static, they outlive this component. This class clears m_BaseUnit when the player goes back
	/// to base selection, and clears m_DstUnit once the material is deleted.
	/// </summary>
	public static MasterDataRTD.UnitData m_BaseUnit=null;
	public static MasterDataRTD.UnitData m_DstUnit=null;
	[SerializeField] private MasterDataRTD.UnitData m_CheckUnit=null;
	public Dialog m_Dialog=null;
	
	/// <summary>
	/// Created by Update in mode 0, parented to their pivots, and destroyed in Reset.
	/// </summary>
	Character					m_BaseModel	=null;
	public Transform			m_BaseModelPivot=null;
	Character					m_DstModel	=null;
	public Transform			m_DstModelPivot=null;

	public UILabel m_BuMaxLv=null;
	public UILabel m_BuHP=null;
	public UILabel m_BuAtk=null;
	public UILabel m_BuHeal=null;
	public UILabel m_BuBonusTotal=null;
	public UILabel m_BuBonusMax=null;
	public UILabel m_BuHPAfter=null;
	public UILabel m_BuAtkAfter=null;
	public UILabel m_BuHealAfter=null;
	public UILabel m_UpStateName=null;
	public UILabel m_UpStateNum=null;
	public UILabel m_BuUnitName=null;
	public UnitPanel m_BuPanel=null;

	/// <summary>
	/// For a reset material this flag stays true through the confirmation dialog. OK returns to
	/// mode 100 with the flag still set, so the request is sent there. Cancel clears it in mode
	/// 502.
	/// </summary>
	bool			isClickGo=false;	//	決定連打防止

	/// <summary>
	/// Holds the cost error, reset confirmation and network retry dialogs. The tutorial tip uses
	/// m_Dialog instead.
	/// </summary>
	Dialog			m_dialog=null;	//	ダイアログ

	public static int			m_SelectNo=-1;
	/// <summary>
	/// Copied from the material type when the request is sent, because RemoveUnits clears m_DstUnit
	/// before AddBonus reads the type.
	/// </summary>
	int						m_BonusType;

	[SerializeField] private UnionEffect	m_EffectRoot=null;

	[SerializeField] private GameObject	m_BtnGo=null;
	[SerializeField] private UILabel		m_LabelCost=null;
	[SerializeField] private GameObject	m_ScreenEffect=null;
	[SerializeField] private MMUnitDetail	m_DetailMenu=null;
	[SerializeField] private MMUnitDetail	m_DetailMenu_iPhone5=null;
	[SerializeField] private Transform	m_BaseUnitTrans=null;
	[SerializeField] private Transform	m_BaseUnitRootTrans=null;
	[SerializeField] private Transform	m_BaseUnitBgTrans=null;
	[SerializeField] private Transform	m_BaseUnitStateTrans=null;
	[SerializeField] private Transform	m_MoneyTrans=null;


	//--------------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------------
	void Awake()
	{
		Instance					= this;

	}
	
	//--------------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------------
	void OnDestroy()
	{
		Instance=null;
	}

	//--------------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

		// Moves layout elements along Y only, and scales the background along Y, when the display
		// check passes.
		if(SystemUtility.is_iPhone5_Display())	{
			SystemUtility.SetPos_Y(m_BaseUnitTrans,-28 );
			SystemUtility.SetPos_Y(m_BaseUnitRootTrans,-127 );
			SystemUtility.SetPos_Y(m_BuPanel.transform,-237 );

			SystemUtility.SetScal_Y(m_BaseUnitBgTrans,230 );
			SystemUtility.SetPos_Y(m_BaseUnitStateTrans,-25 );
			SystemUtility.SetPos_Y(m_BtnGo.transform,-419 );
			SystemUtility.SetPos_Y(m_MoneyTrans,-510 );

			SystemUtility.SetPos_Y(m_BaseModelPivot,30 );
			SystemUtility.SetPos_Y(m_DstModelPivot,30 );
			SystemUtility.SetPos_Y(m_EffectRoot.transform,-63 );

		}
	}
	
	//--------------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------------
	public override void Reset()
	{
		//	初期化
		base.Reset();

		// Back navigation from this screen returns to the unit list mode.
		m_MyMode				= UIMainMenu.MENU_MODE.UNIT_SPCOMP;
		m_BackMode				= UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST;
		m_TitleKey				= "MT_UNIT_SPCOMP";
		m_UnderMessageKey	= "MS_UNIT_SPCOMP";
		m_HelpKey				= "MH_UNIT_SPCOMP";

		m_BonusType=0;

		// v records whether any model was destroyed, so a garbage collection runs only when
		// something was freed.
		byte v=0;
		if(null!=m_BaseModel)	
		{
			GameObject.Destroy(m_BaseModel.gameObject);
			m_BaseModel=null;
			v=1;
		}

		if(null!=m_DstModel)	
		{
			GameObject.Destroy(m_DstModel.gameObject);
			m_DstModel=null;
			v=1;
		}

		if(0!=v)
		{
			Util.GcCollect();
		}

		// Stops the animation and particle effects, so nothing from an earlier run stays visible
		// when the screen reopens.
		m_EffectRoot.animation.Stop();
		m_EffectRoot.SoulEffectStop();
		m_EffectRoot.ShineEffectStop();

		m_EnableChangeMenuSE=true;

	}

	void Update()
	{
		int i;
		// When BaseUpdate returns false, the frame skips the whole state machine.
		if(false==BaseUpdate())	{
			return;
		}

		switch(m_Mode)	{
		case 100:	// 初期表示待ち

			if(true==isClick) {	// クリック

				// Tapping the base icon switches to base selection and clears m_BaseUnit. Mode
				// 1000 then only waits for the close request.
				if(lastHitObjName=="BaseUnitIcon")	{

					Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE, true);
					m_BaseUnit=null;
					m_Mode=1000;
				}

				ResetButton();
			}
			else if(true==isLongPress) { // 長押し詳細表示

				// Long presses are ignored while the shared dialog collider is enabled, meaning a
				// dialog is up.
				if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled) {
					ResetButton();
					break;
				}

				if(null!=longPressButton) {
					UnitPanel unitPanel=longPressedGO.GetComponent("UnitPanel") as UnitPanel;
					if(null!=unitPanel)	{
						MMUnitDetail.SetUnitData(unitPanel.unit);
						parentUI.SendMessage("UnitDetail");
					}
				}

				ResetButton();
			}
			else if(true==isClickGo) {	//	ユニット強化ボタン

				isClickGo=false;

				// Uses 0 without a base unit, because GetNeedCost dereferences m_BaseUnit for
				// non-reset materials.
				int needCost=(null==m_BaseUnit) ? 0 : GetNeedCost();

				// With a total bonus of 2 and no reset material, needCost is 3 × SpComp_CostBase,
				// and the player's money must be at least that.
				if( ClientData.m_ComPlayerData.game_money < needCost ) {
					string buff=string.Format( GameText.Get("DLG_LVUP_ERR_COST") , needCost );
					m_dialog=Dialog.Open1B_Direct( buff , "BTN_OK" , true );
					m_Mode=2000;
					break;
				}

				// isClickGo is already cleared here, so returning without a unit just drops the
				// press.
				if( null==m_BaseUnit )	{	// 待ち行列に乗ったユニットが無かった（リセットによる）
					break;
				}

				if(m_DstUnit==null)	{ // 待ち行列に乗ったユニットが無かった（リセットによる）
					break;
				}

				// Back key, menu input, help and the Go button are all disabled while the request
				// runs, so it cannot be sent twice.
				MainMenu.BackEnable(false);	//	バックキー無効
				menuActive=false;					// メニュー操作を無効にする
				MainMenu.HelpEnable(false);	// ガイドを無効にする
				m_HelpButtonUpdate=false;

				m_BtnGo.SetActiveRecursively(false);

				// Runs as a coroutine. Mode 10000 polls ComManager.IsEnd to know when it has
				// finished.
				StartCoroutine( Singleton<ComManager>.Instance.SpComposeUnit( m_BaseUnit.instance_id, m_DstUnit.instance_id ) ); // 限界突破送信
				m_BonusType=m_DstUnit.master.material_type;
				m_Mode=10000;

			}
			else if (true == closeRequest) // 画面終了
			{
				Close (true);
			}

			break;


		case 105:// 演出開始

			// The order matters here. RemoveUnits reads the cost, which depends on m_DstUnit's
			// type and m_BaseUnit's bonus total, before it clears m_DstUnit. Only after that does
			// AddBonus change the base unit's bonuses.
			m_EffectRoot.animation.Play("spcomp_effect_1");
			RemoveUnits();
			AddBonus();

			m_Mode=106;
			break;

		case 106:// 限界突破演出待ち 球吸い込み完了待機

			// Once the absorb animation ends, the screen plays a sound, shows the screen effect
			// and starts a half-second white fade. Mode 107 then waits for that fade.
			if(m_EffectRoot.animation.isPlaying==false) {

				m_EnableChangeMenuSE=false;
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
				m_ScreenEffect.SetActive(true);
				Singleton<ResidentManager>.Instance.FadeOutColor(0.5f,Color.white,false);
				
				m_EffectRoot.animation.Stop();
				m_EffectRoot.SoulEffectStop();
				m_EffectRoot.ShineEffectStop();
				
				m_Mode++;
			}
			break;

		case 107:// 限界突破演出待ち フェードアウト待機

			if(Singleton<ResidentManager>.Instance.isEffectEnd==true) {

				// Back is disabled on both detail menu variants before the detail screen opens in
				// its spcomp mode with the updated base unit.
				m_DetailMenu.m_BackEnable=false;
				m_DetailMenu_iPhone5.m_BackEnable=false;

				MMUnitDetail.UNIT_SPCOMP_MODE=true;
				MMUnitDetail.SetUnitData(m_BaseUnit);
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_DETAIL, false);

				Close( true );
			}

			break;

		case 20000: // 再取得

			// 通信状態を取得
			switch(Singleton<AssetBundleLoader>.Instance.singlePhase)	{
			case AssetBundleLoader.E_LOAD_STEP.ERROR:
				if(null!=m_dialog) {
					m_dialog.Close();
				}
				m_dialog = Dialog.OpenNetError( "ER_RETRY" , "BTN_RECON" );
				m_Mode=21000;
				break;
			case AssetBundleLoader.E_LOAD_STEP.FINISH:
				if(null!=m_dialog) {
					m_dialog.Close();
				}
				m_Mode=0;
				break;
			}
			break;

		case 0:
			// Mode 0 spans several frames. The base model is built first, and the material model
			// on a later frame, and the mode advances only after the material model is handled. A
			// missing bundle diverts to mode 20000 and comes back here.
			if(null==m_BaseModel)	{

				if(null!=m_BaseUnit)
				{
					i = AssetBundleLoader.GetAssetBundleID( ref m_BaseUnit );
					if( Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(i) == true ) {

						m_BaseModel=UnitFactory.CreateUnitObject(m_BaseUnit, Vector3.zero);
						if(null!=m_BaseModel)	{
							m_BaseModel.transform.parent=m_BaseModelPivot;
							m_BaseModel.transform.localPosition=Vector3.zero;
							m_BaseModel.transform.localScale=MMUnitDetail.MODEL_SCALE;
							UnitFactory.SetupUnitModelScaleZ(m_BaseModel.gameObject , 9.6f );

						}

					}
					else {
						m_Mode = 20000;
						StartCoroutine( Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(i, true ) );
					}
				}
			}
			else {

				if(null!=m_DstUnit)
				{
					i = AssetBundleLoader.GetAssetBundleID( ref m_DstUnit );
					if( Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(i) == true ) {
						m_DstModel=UnitFactory.CreateUnitObject(m_DstUnit, Vector3.zero);
						if(null!=m_DstModel)	{
							m_DstModel.transform.parent=m_DstModelPivot;
							m_DstModel.transform.localPosition=Vector3.zero;
							m_DstModel.transform.localScale=MMUnitDetail.MODEL_SCALE;
							UnitFactory.SetupUnitModelScaleZ(m_DstModel.gameObject , 50 );
						}

						// The Go button is shown only when both units exist.
						CheckGoBtn();

						m_Mode++;
					}
					else {

						m_Mode = 20000;
						StartCoroutine( Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(i, true ) );
					}

				}
			}
			break;

		case 1:	//	フェード中

			// The screen waits until no other menu is still closing before it fills the labels and
			// opens.
			if( UIMenuCtrl.m_CloseMenuCount == 0 ) {
			
				DisplayItems();

				Open();
				// At tutorial step 2 the help button stays hidden. Mode 2 then shows the tip once,
				// advances the step and saves it.
				if(SaveDataManager.Tutorial_SpComp==2) {
					MainMenu.HelpEnableNoAnime(false);
					m_HelpButtonUpdate=false;
				}

				m_Mode=2;
			}
			break;

		case 2:	// 画面操作可能待ち

			if(false==openRequest)	{
				m_Mode=100;
				menuActive=true;	// メニュー操作を有効にする

				if(SaveDataManager.Tutorial_SpComp==2) {
					m_Dialog=Dialog.Open1B("SPCOMP_TIPS_03","BTN_OK",true);
					SaveDataManager.Tutorial_SpComp++;
					SaveDataManager.SaveUnionTutorial();
					m_HelpButtonUpdate=true;
				}

			}
			break;

		case 500:	//	確認ダイアログ
			// Buttons are read only while the dialog stays open. Modes 501 and 502 then wait for
			// it to finish closing before returning to mode 100.
			if(m_dialog.dmode==Dialog.Mode.Stay)	{

				if(m_dialog.button == DlgButton.Ok)		// はいが押されたら強化
				{
					m_Mode=501;
				} 
				else if(m_dialog.button == DlgButton.Cancel)	// いいえが押されたらキャンセル
				{
					m_Mode=502;
				}
			}
			break;

		case 501:
			if(m_dialog.dmode==Dialog.Mode.Close)	{
				m_Mode=100;
				m_dialog=null;
			}
			break;//----------------------------------------------------------------------

		case 502:
			if(m_dialog.dmode==Dialog.Mode.Close)	{
				m_Mode=100;
				m_dialog=null;
				isClickGo=false;
			}
			break;

		case 1000:
			if( closeRequest )	{
				Close(true);
			}
			break;

		case 2000:
			// Any button press dismisses the cost error dialog and returns the screen to input.
			if( m_dialog.button != DlgButton.None ) {
				ResetButton();
				m_dialog=null;
				m_Mode = 100;
			}
			break;

		case 10000:	// 限界突破通信待機

			if(ComManager.IsEnd()==true) {
				m_Mode=105;
			}
			break;

		case 21000:
			if(m_dialog.dmode==Dialog.Mode.Close) {
				m_Mode = 0;
			}
			break;


		default:
			break;
		}
	}

	/// <summary>
	/// Maps "unitIcon1" through "unitIcon4" to 0 through 3. For example, "unitIcon3" gives
	/// Substring(8) = "3", which becomes 2. Any other name returns -1.
	/// </summary>
	public int GetPushedPartyUnitNo( string buttonName)
	{
		if( 
			buttonName == "unitIcon1" ||
			buttonName == "unitIcon2" ||
			buttonName == "unitIcon3" ||
			buttonName == "unitIcon4"
		)
		{
			int num = System.Convert.ToInt32( buttonName.Substring(8) ) - 1;
			return num;
		}
		return -1;
	}

	/// <summary>
	/// Fills the base unit's current stats and previews the after-values for the chosen material.
	/// Without a base unit it returns before touching any label.
	/// </summary>
	public void DisplayItems()
	{
		int DstUnit=0;

		if(null==m_BaseUnit)	{
		   return;
		}

		m_BuPanel.Setup(m_BaseUnit, -1, false, false,false, UnitPanel.FUNC.DETAIL);
		m_BuPanel.ReadyButton( 0 ,"BaseUnit" ,base.gameObject , "UnitLong" , base.gameObject );
		m_BuUnitName.text = m_BaseUnit.master.name;
		m_BuMaxLv.text = m_BaseUnit.master.lv_max.ToString();

		m_BuHP.text = m_BaseUnit.hp.ToString();
		if (m_BaseUnit.bonus_life > 0) m_BuHP.color = GlobalDefines.BonusParamColor;
		else m_BuHP.color = GlobalDefines.DefaultParamColor;

		m_BuAtk.text = m_BaseUnit.attack.ToString();
		if (m_BaseUnit.bonus_attack > 0) m_BuAtk.color = GlobalDefines.BonusParamColor;
		else m_BuAtk.color = GlobalDefines.DefaultParamColor;

		m_BuHeal.text = m_BaseUnit.heal.ToString();
		if (m_BaseUnit.bonus_heal > 0) m_BuHeal.color = GlobalDefines.BonusParamColor;
		else m_BuHeal.color = GlobalDefines.DefaultParamColor;

		m_BuBonusTotal.text = m_BaseUnit.GetTotalBonus().ToString();
		m_BuBonusMax.text = m_BaseUnit.GetMaxBonus().ToString();

		if (m_DstUnit != null) {
			DstUnit = m_DstUnit.master.material_type;
			switch ((eDXMaterialType)DstUnit)  {

			case eDXMaterialType.LIFE:
				{
					// The global param value is the per-step increase. For example, hp 500 with a
					// param value of 10 previews 510. If the record is missing, the current value
					// is shown with "+0".
					MasterDataRTD.GlobalParamsMaster param=ClientData.GetGlobalParamsMasterRecord(1000);
					if(null!=param) {
						SetLabelData(m_BuHPAfter, m_BaseUnit.hp + param.val, GlobalDefines.ChangeParamColor);
						m_UpStateName.text = GameText.Get("SPCOMP_BONUS_LIFE");
						m_UpStateNum.text = "+" + param.val.ToString();
					}
					else {
						SetLabelData(m_BuHPAfter, m_BaseUnit.hp , GlobalDefines.DefaultParamColor);
						m_UpStateName.text = string.Empty;
						m_UpStateNum.text = "+0";
					}

					SetLabelData(m_BuAtkAfter, m_BaseUnit.attack,GlobalDefines.DefaultParamColor);
					SetLabelData(m_BuHealAfter, m_BaseUnit.heal,GlobalDefines.DefaultParamColor);
				}
				break;

			case eDXMaterialType.ATTACK:
				{
					MasterDataRTD.GlobalParamsMaster param=ClientData.GetGlobalParamsMasterRecord(1001);

					SetLabelData(m_BuHPAfter, m_BaseUnit.hp ,GlobalDefines.DefaultParamColor);

					if(null!=param) {
						SetLabelData(m_BuAtkAfter, m_BaseUnit.attack + param.val, GlobalDefines.ChangeParamColor);
						m_UpStateName.text = GameText.Get("SPCOMP_BONUS_ATTACK");
						m_UpStateNum.text = "+" + param.val.ToString();
					}
					else {
						SetLabelData(m_BuAtkAfter, m_BaseUnit.attack ,GlobalDefines.DefaultParamColor);
						m_UpStateName.text = string.Empty;
						m_UpStateNum.text = "+0";
					}
					SetLabelData(m_BuHealAfter, m_BaseUnit.heal,GlobalDefines.DefaultParamColor);
				}
				break;

			case eDXMaterialType.HEAL:
				{
					MasterDataRTD.GlobalParamsMaster param=ClientData.GetGlobalParamsMasterRecord(1002);

					SetLabelData(m_BuHPAfter, m_BaseUnit.hp,GlobalDefines.DefaultParamColor);
					SetLabelData(m_BuAtkAfter, m_BaseUnit.attack,GlobalDefines.DefaultParamColor);

					if(null!=param) {
						SetLabelData(m_BuHealAfter, m_BaseUnit.heal + param.val, GlobalDefines.ChangeParamColor);
						m_UpStateName.text = GameText.Get("SPCOMP_BONUS_HEAL");
						m_UpStateNum.text = "+" + param.val.ToString();
					}	
					else {
						SetLabelData(m_BuHealAfter, m_BaseUnit.heal,GlobalDefines.DefaultParamColor);
						m_UpStateName.text = string.Empty;
						m_UpStateNum.text = "+0";

					}
				}
				break;

			// Leaves m_UpStateNum unchanged, so it keeps whatever text it already had.
			case eDXMaterialType.LIMIT:

				{

					SetLabelData(m_BuHPAfter, m_BaseUnit.hp,GlobalDefines.DefaultParamColor);
					SetLabelData(m_BuAtkAfter, m_BaseUnit.attack,GlobalDefines.DefaultParamColor);
					SetLabelData(m_BuHealAfter, m_BaseUnit.heal,GlobalDefines.DefaultParamColor);

					m_UpStateName.text = GameText.Get("SPCOMP_BONUS_LIMIT");
				}
				break;

			case eDXMaterialType.RESET:
				{
					int v;
					Color col;

					MasterDataRTD.GlobalParamsMaster param=ClientData.GetGlobalParamsMasterRecord(1000);
					// Each stat drops by its bonus count times the step value. For example,
					// bonus_life 3 with a value of 10 previews hp − 30 in the down color. A zero
					// bonus keeps the default color.
					v=m_BaseUnit.bonus_life*param.val;
					col = (0<v) ? GlobalDefines.DownParamColor : GlobalDefines.DefaultParamColor;

					SetLabelData(m_BuHPAfter, m_BaseUnit.hp - v, col );

					param=ClientData.GetGlobalParamsMasterRecord(1001);
					v=m_BaseUnit.bonus_attack*param.val;
					col = (0<v) ? GlobalDefines.DownParamColor : GlobalDefines.DefaultParamColor;

					SetLabelData(m_BuAtkAfter, m_BaseUnit.attack - v, col);

					param=ClientData.GetGlobalParamsMasterRecord(1002);
					v=m_BaseUnit.bonus_heal*param.val;
					col = (0<v) ? GlobalDefines.DownParamColor : GlobalDefines.DefaultParamColor;

					SetLabelData(m_BuHealAfter, m_BaseUnit.heal - v, col);

					m_UpStateName.text = string.Empty;
					m_UpStateNum.text = string.Empty;
				}
				break;
			}

			// Shown with comma grouping. The cost follows GetNeedCost, so a reset material shows
			// the flat reset cost.
			m_LabelCost.text=Util.GetCommnaFormatString( GetNeedCost() );
		} else {

			SetLabelData(m_BuHPAfter, m_BaseUnit.hp,GlobalDefines.DefaultParamColor);
			SetLabelData(m_BuAtkAfter, m_BaseUnit.attack,GlobalDefines.DefaultParamColor);
			SetLabelData(m_BuHealAfter, m_BaseUnit.heal,GlobalDefines.DefaultParamColor);
			// With no material there is no gain to show, so the gain labels are hidden and the
			// cost reads 0.
			m_UpStateName.enabled=false;
			m_UpStateNum.enabled=false;

			m_LabelCost.text="0";

		}
	}

	//--------------------------------------------------------------------------------
	//	ラベルに数値と色を設定する
	//--------------------------------------------------------------------------------
	void SetLabelData(UILabel label, int val, Color col)
	{
		label.text = val.ToString();
		label.color = col;
	}

	//--------------------------------------------------------------------------------
	//	決定ボタンを表示するかのチェック
	//--------------------------------------------------------------------------------
	void CheckGoBtn()
	{
		// Hidden first, then shown again only when both units exist.
		m_BtnGo.SetActiveRecursively(false);
		if(m_BaseUnit!=null && m_DstUnit!=null) {
			m_BtnGo.SetActiveRecursively(true);
		}
	}

	//--------------------------------------------------------------------------------
	//	決定ボタンが押されたら
	//--------------------------------------------------------------------------------
	public void ClickGo()
	{
		// For a non-reset material this only sets the flag, and mode 100 sends the request on a
		// later frame. A reset material first opens a confirmation dialog in mode 500.
		if(!isClickGo)
		{
			isClickGo=true;
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

			if(m_DstUnit!=null && m_DstUnit.master.material_type==(int)eDXMaterialType.RESET ) {
				m_dialog = Dialog.Open2B( "SPCOMP_DIALOG_RESET_CONFILM" ,
												"BTN_OK", "BTN_CANCEL", true );
				m_Mode = 500;
			}

		}
	}


	//--------------------------------------------------------------------------------
	//	必要な費用を得る
	//--------------------------------------------------------------------------------
	public int GetNeedCost()
	{
		// A reset costs a flat amount. Otherwise the cost grows with bonuses already applied: a
		// total bonus of 4 costs 5 × SpComp_CostBase, and 0 costs one base step.
		if(m_DstUnit!=null && m_DstUnit.master.material_type==(int)eDXMaterialType.RESET ) {
			return GlobalDefines.SpCompReset_Cost;
		}
		return (m_BaseUnit.GetTotalBonus()+1)*GlobalDefines.SpComp_CostBase;
	}


	//--------------------------------------------------------------------------------
	//	DSTユニットのモデルを削除する
	//--------------------------------------------------------------------------------
	public void RemoveDstModel()
	{
		// Destroys only the material model and leaves the base model in place.
		if(null!=m_DstModel)	{
			GameObject.Destroy(m_DstModel.gameObject);
			m_DstModel=null;
			Util.GcCollect();
		}
	}

	//--------------------------------------------------------------------------------
	//	費用を支払い、素材ユニットを削除する
	//--------------------------------------------------------------------------------
	void RemoveUnits()
	{
		// ゲームのお金を減らす
		ClientData.m_ComPlayerData.game_money-=GetNeedCost();
		// The header is told to redraw the money display after the deduction.
		MainMenu.Instance.m_PanelHeader.SendMessage("UpdateMoney");

		//	DSTをつぶす
		if(null!=m_DstUnit)	{
			// The material is removed from client data, and m_DstUnit is cleared so a later
			// RemoveUnits skips the deletion.
			ClientData.DeleteUnit(m_DstUnit.instance_id, true);
			m_DstUnit=null;
		}

	}

	//--------------------------------------------------------------------------------
	//	ボーナス値追加
	//--------------------------------------------------------------------------------
	void AddBonus()
	{
		if(null==m_BaseUnit)	{
			return;
		}

		// Each non-reset type adds one to its own bonus counter. A reset clears the life, attack
		// and heal bonuses but leaves bonus_limit unchanged. SetMasterRecord is called after every
		// change.
		switch((eDXMaterialType)m_BonusType)	{
		case eDXMaterialType.LIFE:	//	20
			m_BaseUnit.bonus_life++;
			m_BaseUnit.SetMasterRecord();
			break;

		case eDXMaterialType.ATTACK:	//	30
			m_BaseUnit.bonus_attack++;
			m_BaseUnit.SetMasterRecord();
			break;

		case eDXMaterialType.HEAL:	//	40
			m_BaseUnit.bonus_heal++;
			m_BaseUnit.SetMasterRecord();
			break;

		case eDXMaterialType.LIMIT:	//	50
			m_BaseUnit.bonus_limit++;
			m_BaseUnit.SetMasterRecord();
			break;

		case eDXMaterialType.RESET:	//	60
			m_BaseUnit.bonus_life=0;
			m_BaseUnit.bonus_attack=0;
			m_BaseUnit.bonus_heal=0;
			m_BaseUnit.SetMasterRecord();
			break;
		}

		// Cleared so a repeated call applies nothing until a new request stores a type.
		m_BonusType=0;

	}

}
