/*
 * A menu screen that shows one unit's details and runs its dialogs from a per-frame state machine
 * in Update. Callers first store the unit through the static SetUnitData or SetZukanUnitData. Mode
 * 0 then makes sure the unit's asset bundle is loaded, detouring through modes 20000 and 21000
 * while it loads or fails. Once loaded, it builds the 2D model and fills every label. Modes 1 to 3
 * wait for effects and open the menu, and mode 100 turns click flags set by the button handlers
 * into story, attribute, equipment or limit skill dialogs, coming back to 100 when each one
 * closes. Reset clears the model, the flags and any open dialog, and runs a pending unit re-sort.
 */
using UnityEngine;

/// <summary>
/// メニューUI 
/// </summary>

public class MMUnitDetail : UIMenuCtrl {

	//スペシャルコンプタッチ表示演出起動フラグ
	public static bool UNIT_SPCOMP_MODE = false;

	//ユニットモデルのスケール
	public static readonly Vector3 MODEL_SCALE = new Vector3(480, 480, 1);

	//ユニットデータ
	public static MasterDataRTD.UnitData m_UnitData = null;
	//図鑑からの表示か
	private static bool isZukan = true;

	//詳細表示のユニットIDデータをセットする
	public static void SetUnitData(MasterDataRTD.UnitData unit)
	{
		// Clears isZukan so that the library-only tabs stay visible. Unlike the library path, it
		// does not recalculate stats or touch the new flag.
		isZukan = false;
		m_UnitData = unit;
	}

	//図鑑からの表示要求
	public static void SetZukanUnitData(MasterDataRTD.UnitData unit)
	{
		// The library path recalculates stats with SetMasterRecord and clears the unit's new flag
		// bit.
		isZukan = true;
		m_UnitData = unit;

		//ステータスを計算し直す
		m_UnitData.SetMasterRecord();
		//図鑑を見た状態にして保存しておく
		if (SaveDataManager.m_UnitNewFlag.GetBit(unit.master.flag_no))
		{
			// The save runs only when the bit was set, so viewing the same unit again does not
			// write the save data again.
			SaveDataManager.m_UnitNewFlag.SetBit(unit.master.flag_no, false);
			SaveDataManager.Save();
		}
	}

	/// <summary>
	/// Replaces the shared unit with a new record built from the id at level 1.
	/// </summary>
	private static void SetUnitID(int id)
	{
		m_UnitData = new MasterDataRTD.UnitData();
		m_UnitData.SetLevelData(id, 1);
	}

	//モデル
	private Character m_Model;
	/// <summary>
	/// Parent of the spawned model. Mode 0 puts the model at its local origin and scales it by
	/// MODEL_SCALE.
	/// </summary>
	public Transform m_ModelPivot;

	//詳細オブジェクト
	public UILabel m_LabelUnitName;
	public UILabel m_LabelRare;
	public MultiNumber m_MnLibraryNo;
	public UISlider m_NextExpGauge;
	public UILabel m_LabelNextExp;
	public UILabel m_LabelHP;
	public UILabel m_LabelAttack;
	public UILabel m_LabelHeal;
	public UILabel m_LabelTotalExp;
	public UILabel m_LabelEvoPoint;
	public UILabel m_LabelLevel;
	public UILabel m_LabelMaxLevel;
	public UILabel m_LabelCost;
	public UILabel m_LabelType;
	public UILabel m_LabelPartySkill;
	public UILabel m_LabelPartySkillDesc;
	public UILabel m_LabelActiveSkill;
	public UILabel m_LabelActiveSkillDesc;
	public GameObject m_ButtonLimitSkill;
	public UISprite m_SpriteAttribute;
	//ボーナスラベル
	public UILabel m_LabelTotalBonus;
	public UILabel m_LabelMaxBonus;
	public UILabel m_LabelHPBonus;
	public UILabel m_LabelAttackBonus;
	public UILabel m_LabelHealBonsu;
	//表示タブ館理
	//依代、助っ人、図鑑、
	public GameObject[] m_YorishiroInvs;
	public GameObject[] m_HelperInvs;
	public GameObject[] m_LibraryInvs;

	//ストーリー表示クリックフラグ
	bool isClickStory = false;
	//ダイアログ
	Dialog m_dialog = null;

	[SerializeField] UISprite m_Symbol = null;
	[SerializeField] GameObject m_ScreenMask = null;
	[SerializeField] GameObject m_BlackMast = null;
	[SerializeField] UISprite m_Bg = null;
	[SerializeField] UITexture[] m_BgMask = null;
	[SerializeField] Transform m_SkillInfoMaskTrans = null;
	/// <summary>
	/// Chooses the iPhone 5 menu mode and animation clips in Reset.
	/// </summary>
	[SerializeField] bool mb_iPhone5_Mode = false;
	//属性強化
	bool isClickAttributeExp = false;	// ボタン押下を検知
	public  GameObject m_AttributeExpButton;		// 属性強化ボタン
	UIAttributeExpDialog m_AttributeExpDialog;	// 属性強化ダイアログ
	public  UISprite m_MainAttribute;			// メイン属性
	public  UISprite m_SubAttribute;			//サブ属性

	//ユニット装備ボタン
	bool isClickEquip = false;	// ボタン押下を検知
	[SerializeField] GameObject m_BtnEquipment = null;	//ユニット装備アイコン
	public UILabel m_SkillCategory;
	/// <summary>
	/// Set when leaving after evolution or the special comp touch. Reset consumes it, calling
	/// ClientData.UnitSortCurType once and clearing it.
	/// </summary>
	bool m_UnitResort = false;	// ソートするかどうか

	public DebugDialogUnitMotion m_DebugDialog;
	/// <summary>
	/// One of four click flags. Each handler sets its own flag only while the others are clear, so
	/// mode 100 opens one dialog at a time.
	/// </summary>
	bool m_IsClickLSDetail = false; //限界突破スキル説明ボタンが押されたかどうか

	protected override void Start()
	{
		base.Start();

		// On an iPhone 5 display the whole screen moves 88 down, and the background and black mask
		// are stretched to heights 664 and 216.
		if ( SystemUtility.is_iPhone5_Display() == true )
		{
			SystemUtility.MovePos_Y( this.gameObject.transform, -88.0f );
			SystemUtility.SetScal_Y( m_Bg.transform, 664.0f );
			SystemUtility.SetScal_Y( m_BlackMast.transform, 216.0f );
		}
	}

	public override void Reset()
	{
		base.Reset();
		if (mb_iPhone5_Mode)
		{
			// The iPhone 5 clips are registered under the names "in" and "out", replacing the
			// default clips. Each clip is added only if it exists.
			m_MyMode = UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5;
			AnimationClip temp;
			temp = m_AnimationObj.animation.GetClip("in_iphone5");
			if (temp != null) { m_AnimationObj.animation.AddClip(temp, "in"); }
			temp = m_AnimationObj.animation.GetClip("out_iphone5");
			if (temp != null) { m_AnimationObj.animation.AddClip(temp, "out"); }
		}
		else
		{
			m_MyMode = UIMainMenu.MENU_MODE.UNIT_DETAIL;
		}
		m_BackMode = UIMainMenu.MENU_MODE.BACK;					//他のモードからの帰還地点を明示しておく

		m_TitleKey = "MT_UNIT_DETAIL";
		m_UnderMessageKey = "MS_UNIT_DETAIL";
		m_HelpKey = "MH_UNIT_DETAIL";
		
		//モデル
		if (m_Model != null)
		{
			// Destroys the model from the previous showing so that mode 0 can create a fresh one
			// for the current unit.
			Destroy(m_Model.gameObject);
			m_Model = null;
			Util.GcCollect();
		}
		isClickStory = false;
		m_dialog = null;


		// Stops any screen mask animation that is still running from the last time the screen was
		// shown.
		m_ScreenMask.animation.Stop();

		isClickAttributeExp = false;	// ボタン押下を検知
		if (m_AttributeExpDialog != null)
		{
			// Closes the shared attribute dialog if the screen is reset while it is still open.
			m_AttributeExpDialog.Close();
			m_AttributeExpDialog = null;
		}
		isClickEquip = false;
		//ソートする要求があるなら行う
		if( m_UnitResort == true ){
			ClientData.UnitSortCurType();
			m_UnitResort = false;
		}
		m_IsClickLSDetail = false;
	}

	// Update is called once per frame
	//モード　（０：　基本画面構築）

	
	protected void Update()
	{
		// While BaseUpdate returns false, no mode advances.
		if( !BaseUpdate() ) return;

		switch ( m_Mode ) {
			//詳細を出す
		case 0:
			{
				// The bundle id is derived from the unit data. If that bundle is missing, the
				// model and labels are not built this frame.
				int AB_ID = AssetBundleLoader.GetAssetBundleID( ref m_UnitData ) ;

				//バンドルのチェック
				if ( Singleton<AssetBundleLoader>.Instance.AssetBundleCheck( AB_ID ) == false ) {
					//ロード開始
					//基本は、宿側からの要求で先読みでロードされているので↓は冗長になるが
					//万が一の欠損もあるのでコールしておく。
					m_Mode = 20000 ;
					// The break leaves the switch before m_Mode = 1, so the screen stays in mode
					// 20000 until the loader reports FINISH or ERROR.
					StartCoroutine( Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single( AB_ID , true ) );
					break ;
				} else {
					//２Ｄユニットの表示です。
					m_Model = UnitFactory.CreateUnitObject( m_UnitData, Vector3.zero );
					// A null model skips only the model setup; the labels below are still filled.
					if ( null != m_Model ) {
						m_Model.transform.parent = m_ModelPivot;
						m_Model.transform.localPosition = Vector3.zero;
						//２Ｄモデルのスケールを調整する。
						m_Model.transform.localScale = MODEL_SCALE;

						//戦闘の待機を再生する
						m_Model.PlayAnimation( MotionAssign.MotionLabel.WAIT );

						//Ｚソートのみ、上記の常用はＣｈａｒａｃｔｅｒのものですが、JPGなので
						//ボードと調整した値で行く
						UnitFactory.SetupUnitModelScaleZ( m_Model.gameObject, 50.0f ) ;
					}

					//名前とレアリティ
					m_LabelUnitName.text = m_UnitData.master.name;
					int rare = m_UnitData.master.category;
					if ( rare >= 1 && rare <= 6 ) {
						// For example, category 3 gives the text key "RR_03". Values outside 1 to
						// 6 use "RR_UN".
						m_LabelRare.text = GameText.Get( "RR_0" + rare.ToString() );
					} else {
						m_LabelRare.text = GameText.Get( "RR_UN" );
					}
					m_MnLibraryNo.SetNumber( m_UnitData.master.g_id );

					//経験値
					if ( m_UnitData.level == m_UnitData.master.lv_max || rare < 1 || rare > 6 ) {
						// At maximum level, or with an unknown rarity, the gauge is emptied and
						// the next-exp label is blanked.
						m_NextExpGauge.sliderValue = 0.0f;
						m_LabelNextExp.text = string.Empty;
					} else {
						// Otherwise the gauge is cur_exp divided by GetNextLevelExp, so 150 of 600
						// gives 0.25. The label shows GetLevelExp(level) minus total_exp, so 1000
						// and 850 give "150".
						int levelExp = m_UnitData.GetLevelExp( m_UnitData.level );
						m_NextExpGauge.sliderValue = ( float )m_UnitData.cur_exp / ( float )m_UnitData.GetNextLevelExp();
						m_LabelNextExp.text = Util.GetCommnaFormatString( levelExp - m_UnitData.total_exp );
					}
					m_LabelTotalExp.text = Util.GetCommnaFormatString( m_UnitData.total_exp );

					//ステータス
					m_LabelHP.text = m_UnitData.hp.ToString();
					m_LabelAttack.text = m_UnitData.attack.ToString();
					m_LabelHeal.text = m_UnitData.heal.ToString();
					m_LabelEvoPoint.text = m_UnitData.UnitEvoPoint().ToString();
					m_LabelLevel.text = m_UnitData.level.ToString();
					m_LabelMaxLevel.text = m_UnitData.master.lv_max.ToString();

					//ボーナス
					m_LabelTotalBonus.text = m_UnitData.GetTotalBonus().ToString();
					// The total bonus label always uses the bonus color, whatever the value is.
					m_LabelTotalBonus.color = GlobalDefines.UnitPanelInfo_Bonus;
					m_LabelMaxBonus.text = m_UnitData.GetMaxBonus().ToString();
					// Each stat label and its bonus label are colored together by SetBonusLabel.
					SetBonusLabel( m_LabelHP, m_LabelHPBonus, m_UnitData.bonus_life );
					SetBonusLabel( m_LabelAttack, m_LabelAttackBonus, m_UnitData.bonus_attack );
					SetBonusLabel( m_LabelHeal, m_LabelHealBonsu, m_UnitData.bonus_heal );

					//スキル
					string skillName = null;
					string skillDesc = null;
					// The name and description come back through ref parameters. They are reset to
					// null before the next skill lookup.
					m_UnitData.GetPartySkillNameDesc( ref skillName, ref skillDesc );
					m_LabelPartySkill.text = skillName;
					m_LabelPartySkillDesc.text = skillDesc;

					skillName = null;
					skillDesc = null;
					// Priority is a panel skill with a nonzero type, then a limit skill with a
					// nonzero id, then the active skill. Only the limit skill case shows the limit
					// skill button.
					if ( m_UnitData.panelSkill != null && m_UnitData.panelSkill.type != 0 ) {
						m_SkillCategory.text = GameText.Get( "RT_PanelSkill" );
						m_UnitData.GetPanelSkillNameDesc( ref skillName, ref skillDesc );
						m_LabelActiveSkill.text = skillName;
						m_LabelActiveSkillDesc.text = skillDesc;
						m_ButtonLimitSkill.SetActive( false );
					} else if ( m_UnitData.limitSkill != null && m_UnitData.limitSkill.id != 0 ) {
						m_SkillCategory.text = GameText.Get( "RT_LimitSkill" );
						m_UnitData.GetLimitSkillNameDesc( ref skillName, ref skillDesc );
						m_LabelActiveSkill.text = skillName;
						m_LabelActiveSkillDesc.text = skillDesc;
						m_ButtonLimitSkill.SetActive( true );
					} else {
						m_SkillCategory.text = GameText.Get( "RT_ActiveSkill" );
						m_UnitData.GetActiveSkillNameDesc( ref skillName, ref skillDesc );
						// With a nonzero soul value such as 5, the skill name gets "(" plus the
						// SKILL_SOUL text plus "5)". Otherwise it gets a single space.
						string soul = " ";
						if ( m_UnitData.GetActiveSkillSoul() != 0 ) {
							soul = "(" + GameText.Get( "SKILL_SOUL" ) + m_UnitData.GetActiveSkillSoul().ToString() + ")";
						}
						m_LabelActiveSkill.text = skillName + soul;
						m_LabelActiveSkillDesc.text = skillDesc;
						m_ButtonLimitSkill.SetActive( false );
					}

					//属性アイコン
					m_SpriteAttribute.enabled = true;
					// Only attributes 2 to 5 have their own sprite. Any other value, including 1,
					// shows "unitdetail_un".
					switch ( m_UnitData.master.attribute ) {
					case 2:  m_SpriteAttribute.spriteName = "unitdetail_fire";  break;
					case 3:  m_SpriteAttribute.spriteName = "unitdetail_water"; break;
					case 4:  m_SpriteAttribute.spriteName = "unitdetail_holy";  break;
					case 5:  m_SpriteAttribute.spriteName = "unitdetail_dark";  break;
					default: m_SpriteAttribute.spriteName = "unitdetail_un";    break;
					}

					//職業シンボル
					string symbol = "book_class_";
					// For example, style 2 gives "book_class_la". Any style outside 2 to 4 falls
					// back to "kn".
					switch ( m_UnitData.master.style ) {
					case 2:  symbol += "la"; break;
					case 3:  symbol += "ar"; break;
					case 4:  symbol += "wz"; break;
					default: symbol += "kn"; break;
					}
					m_Symbol.spriteName = symbol;

					//メイン属性、サブ属性
					string mainAttribute = GetAttributeSpriteName( m_UnitData.master.attribute );
					// A null name from GetAttributeSpriteName hides the icon instead of showing a
					// stale sprite.
					if ( mainAttribute != null ) {
						m_MainAttribute.spriteName = mainAttribute;
					} else {
						m_MainAttribute.enabled = false;
					}
					// The sub icon is re-enabled on every build, so a unit without a sub attribute
					// hides it again just below.
					m_SubAttribute.enabled = true;
					string subAttribute = GetAttributeSpriteName( m_UnitData.master.sub_a1 );
					if ( subAttribute != null ) {
						m_SubAttribute.spriteName = subAttribute;
					} else {
						m_SubAttribute.enabled = false;
					}

					//表示タブの切り替え
					if ( m_UnitData.master.id == 50000 ) {
						for ( int idx = 0; idx < m_YorishiroInvs.Length; idx++ ) {
							m_YorishiroInvs[idx].SetActiveRecursively( false );
						}
					}
					if ( m_UnitData.isHelper ) {
						for ( int idx = 0; idx < m_HelperInvs.Length; idx++ ) {
							m_HelperInvs[idx].SetActiveRecursively( false );
						}
					}
					if ( isZukan ) {
						for ( int idx = 0; idx < m_LibraryInvs.Length; idx++ ) {
							m_LibraryInvs[idx].SetActiveRecursively( false );
						}
					}

					//属性強化できないユニットはボタンを隠す
					if ( m_UnitData.master.max_attribute_exp == 0
					    || m_UnitData.master.need_pt == 0
					    || ( m_UnitData.master.ultimate_rev_unit_id_fire == 0
					        && m_UnitData.master.ultimate_rev_unit_id_water == 0
					        && m_UnitData.master.ultimate_rev_unit_id_shine == 0
					        && m_UnitData.master.ultimate_rev_unit_id_dark == 0 ) ) {
						// The button is hidden when max_attribute_exp or need_pt is zero, or when
						// all four ultimate unit ids are zero.
						m_AttributeExpButton.SetActiveRecursively( false );
					}

					//装備ボタン
					if ( m_BtnEquipment != null && !m_UnitData.isHelper ) {
						// Shown only when accessories are open and the screen was not reached from
						// the gacha screen. For helpers the button is left as it is.
						m_BtnEquipment.SetActive( MainMenu.m_BackMode != UIMainMenu.MENU_MODE.GACHA_COMMON && ClientData.openAccessory );
					}
				}

				// Also reached after the error dialog reopens mode 0, so the display is rebuilt
				// after a reload.
				m_Mode= 1 ;
			}
			break;

		case 1:
			//スペシャルコンプタッチ演出中
			if(UNIT_SPCOMP_MODE == true)
			{
				// During the special comp touch effect, the fade-in starts only after effects end
				// and no menu is still closing.
				if(Singleton<ResidentManager>.Instance.isEffectEnd == true && UIMenuCtrl.m_CloseMenuCount == 0)
				{//フェードインへ移行
					Singleton<ResidentManager>.Instance.FadeIn((float)1);
					m_Mode++;
				}
			}
			else
			{//演出ＬＯＯＰ
				m_Mode++;
			}
			break;

		//オープン確認
		case 2:
			// The same two checks gate Open, so the menu does not open over a closing one.
			if(Singleton<ResidentManager>.Instance.isEffectEnd == true && UIMenuCtrl.m_CloseMenuCount == 0)
			{
				//オープン開始
				Open(); 
				m_Mode++;
			}
			break;

		case 3:
			//MenuMode
			if(!openRequest)
			{
				//メニュー起動状態
				m_Mode = 100; 

				// Clicks made during the opening animation are discarded when the menu becomes
				// active.
				isClickStory = false;
				isClickAttributeExp = false;
				isClickEquip = false;
				m_IsClickLSDetail = false;
				menuActive = true;

				//親に依存するのでマップは全非表示
				UIWorldMap.SetVisible(false);
				// Both maps are hidden because the maps depend on a parent object.
				UIFieldMap.SetVisible(false);
			}
			break;
			//通常状態
		case 100:

			//ストーリー表示
			if (isClickStory)
			{
				// ① ストーリー
				m_dialog = Dialog.OpenStory(m_UnitData.master.story, "BTN_CLOSE", true);

				// Mode 500 waits until any button of the story dialog is pressed.
				m_Mode = 500;
			}
			else if( isClickAttributeExp ){
				// ② 属性強化
				m_AttributeExpDialog = Singleton<ResidentManager>.Instance.m_UIAttributeExpDialog;
				// The attribute dialog is a shared resident instance. Mode 600 polls its m_Mode
				// until it reaches CLOSE.
				m_AttributeExpDialog.Open( m_UnitData );
				
				m_Mode = 600;
			} 
			else if( isClickEquip ){
				// ③ ユニット装備画面
				if( m_UnitData.isHelper == true){
					// ① 助っ人のときは、装備ボタン無しの装備（預かり所からの配置）
					MainMenu.Instance.m_DialogAcceEquip.Open( m_UnitData, Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_NOT_BUTTON);	
				}
				else {
					// ② 依代所の時は、装備ボタンのみ
					MainMenu.Instance.m_DialogAcceEquip.Open( m_UnitData, Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_UNEQUIP );
				}
				
				// Helpers open the equipment dialog without buttons, and own units open it in
				// unequip mode. Mode 700 then watches that dialog.
				m_Mode = 700;	// 装備オープン
			}
			else
			{
				// ① ボタン
				
				//システム系割り込み処理
				//Esc通知
				if( Input.GetKey( KeyCode.Escape ) == true 		//	戻るボタン
				   && 0 == Input.touchCount
				   && Dialog.IsOpenDialog() == false )			//ダイアログ開いてない
				{
					// Escape counts as a click only with no touches and no open dialog, and only
					// when the back mode is the gacha or special comp screen.
					if(MainMenu.m_BackMode == UIMainMenu.MENU_MODE.GACHA_COMMON 
					   || MainMenu.m_BackMode == UIMainMenu.MENU_MODE.UNIT_SPCOMP)
					{	//ガチャ演出とコンプタッチからの帰りかなら
						isClick = true;
					}
				}
				
				// Leaving checks, in order, the evolution result, an evolution in progress, the
				// special comp touch, and then the plain exit. Each branch moves the screen from
				// 100 to 101.
				if (isClick)
				{
					//進化結果ＣＨＫ
					if (MMGachaCommon.RESULT_MODE == true)
					{
						//呼び出し元に戻る
						MainMenu.Instance.QuestResult();
						m_Mode++;
					}
					//進化演出実施中
					else if (MMGachaCommon.EVOLUSION_MODE == true)
					{
						//進化後の処理
						MMGachaCommon.EVOLUSION_MODE = false;
						//詳細から戻ったとき用に、再ソート予約
						m_UnitResort = true;
						//Tutorialチェック(初回探索→依代進化)
						if ( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO ){
							// In the evolution tutorial step, the flow advances to the third quest
							// order and the tutorial flag is saved.
							MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_03_ORDER;
							/*進化が終わったフラグをセーブ*/
							SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_EVO_END;
							SaveDataManager.SaveTutoFlags();
						}

						MainMenu.Instance.UnitEvo();
						m_Mode++;
					} else if(UNIT_SPCOMP_MODE == true) {
						UNIT_SPCOMP_MODE = false;
						//詳細から戻ったとき用に、再ソート予約
						m_UnitResort = true;
						//コンプタッチ操作リストから始める
						MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST, false );
						m_Mode++;
					}else{
						//最終チュートリアル中はログインへ戻す
						if(MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST){
							MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.LOGIN, false );
						}
						else{
						//通常の詳細表示を終らせる
							MainMenu.Instance.ChangeScreen(UIMainMenu.MENU_MODE.BACK);
						}
						// Only the plain exit resets the buttons before leaving.
						ResetButton();
						m_Mode++; 
					}
				}
				else if( m_IsClickLSDetail ){
					// ② 限界スキル説明
					m_dialog = DialogLimitSkillDetail.Open( m_UnitData.limitSkill );
					// The limit skill flag is read only when no screen click is pending.
					m_Mode = 11000;
				}
				else if (closeRequest)
				{
					// A close request from outside closes the menu and re-enables back navigation.
					Close(true);
					m_BackEnable = true;
				}
			}
			break;
		//不正な割り込みとか
		case 101:
			// After leaving, only a close request is handled, so further clicks are ignored.
			if(closeRequest)
			{
				Close(true);
				m_BackEnable = true;
			}
			break;
		case 102:
			// Waits for effects to end, then changes to the tutorial scene.
			if(Singleton<ResidentManager>.Instance.isEffectEnd == true)
			{//後々はLOADINGを出しておく
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TUTORIAL, false);
			}
			break;

		//ストーリー時
		case 500:
			// Any button result other than NONE returns the screen to idle.
			if(m_dialog.button != Dialog.RET.NONE)
			{
				//ストーリー表示クリアにする
				isClickStory = false;
				m_Mode = 100;
				ResetButton();
			}
			break;
		//属性強化時
		case 600:
			//終了したら戻す
			if( m_AttributeExpDialog.m_Mode == UIAttributeExpDialog.E_MODE.CLOSE ){
				//変数クリア
				m_AttributeExpDialog = null;

				//ボタンリセット
				isClickAttributeExp = false;	// ボタン押下を検知
				//モード変更
				m_Mode = 100;
				//ボタン状態を戻す
				ResetButton();
			}
			break;
		//ユニット装備要求時
		case 700:
			//回転オブジェクトポップアップが閉まりきったら
			if ( MainMenu.Instance.m_DialogAcceEquip.m_isClose == true && MainMenu.Instance.m_DialogAcceEquip.animation.isPlaying == false )
			{
				//装備ポップアップを非表示にして通常状態に戻す
				MainMenu.Instance.m_DialogAcceEquip.Deactive();
				//ボタンクリックリセット
				isClickEquip = false;
				//モード変更
				m_Mode = 100;
				// After the equipment popup has fully closed and is deactivated, memory is
				// collected and the screen goes back to idle.
				Util.GcCollect();
				ResetButton();
			}
			//装備ポップアップから入力があったら
			else if ( MainMenu.Instance.m_DialogAcceEquip.m_isClick == true )
			{
				// No accessory was chosen. The click is reset and the dialog is closed, and mode
				// stays 700 so the closed branch runs once the animation ends.
				if ( MainMenu.Instance.m_DialogAcceEquip.m_ClickData == null )
				{
					MainMenu.Instance.m_DialogAcceEquip.ResetClick();		//クリックフラグリセット
					MainMenu.Instance.m_DialogAcceEquip.Close();			//装備ダイアログを閉じる。
					break;
				}

				// 装備を外すことをサーバに通知する
				ulong UnitID = m_UnitData.instance_id;
				// The unequip request runs as a coroutine while the dialog is paused. Mode 710
				// waits for it to finish.
				ulong gearID = ( ulong )MainMenu.Instance.m_DialogAcceEquip.m_ClickData.instance_id;
				StartCoroutine( Singleton<ComManager>.Instance.UnEquipAccessory( UnitID, gearID ) );
				MainMenu.Instance.m_DialogAcceEquip.SetPause( true );
				m_Mode = 710;

			}
			break;
		//ユニット装備を外す要求から、データを戻す後処理時
		case 710:
			// Nothing is changed locally until ComManager reports the request has ended.
			if ( ComManager.IsEnd() == true )
			{
				//アクセサリは一括のため定型へ
				MainMenu.Instance.m_DialogAcceEquip.m_ClickData.UnEquip();

				//ステータスを再計算する
				m_UnitData.SetMasterRecord();

				// After the local unequip and stat recalculation, the dialog data is refreshed and
				// unpaused, and the HP, attack and heal labels are redrawn. Going back to 700 lets
				// the user remove another item.
				MainMenu.Instance.m_DialogAcceEquip.ReSetData();
				MainMenu.Instance.m_DialogAcceEquip.SetPause( false );
				MainMenu.Instance.m_DialogAcceEquip.ResetClick();

				//ステータス表示を更新する。
				m_LabelHP.text = m_UnitData.hp.ToString();
				m_LabelAttack.text = m_UnitData.attack.ToString();
				m_LabelHeal.text = m_UnitData.heal.ToString();
				ResetButton();	// ボタン状態を戻す

				//モードを戻す。
				m_Mode = 700;

			}

			break;
		//アセットバンドル待ち
		case 20000 :
			// Phases other than ERROR and FINISH leave the screen waiting in this mode.
			switch ( Singleton<AssetBundleLoader>.Instance.singlePhase ) {
			case AssetBundleLoader.E_LOAD_STEP.ERROR :
				if ( m_dialog != null ) {
					m_dialog.Close() ;
				}
				// Any earlier dialog is closed first, so only one retry dialog is open.
				m_dialog = Dialog.OpenNetError( "ER_RETRY" , "BTN_RECON") ;
				m_Mode = 21000 ;

				break ;
			case AssetBundleLoader.E_LOAD_STEP.FINISH :
				if ( m_dialog != null ) {
					m_dialog.Close() ;
				}
				// Going back to mode 0 checks the bundle again and builds the display.
				m_Mode = 0;
				break ;
			}
			break ;

		case 21000 :
			// Once the retry dialog has closed (NORMAL), mode 0 runs again. It checks the bundle
			// again and starts a new load if the bundle is still missing.
			if ( m_dialog.dmode == Dialog.MODE.NORMAL ) {
				m_Mode = 0 ;
			}
			break ;
		//限界突破スキル説明ダイアログ
		case 11000:
			// A null dialog is also treated as closed, so the screen cannot stay stuck in this
			// mode.
			if( m_dialog == null || m_dialog.button != Dialog.RET.NONE ){
				m_dialog = null;
				
				m_IsClickLSDetail = false;
				m_Mode = 100;	//通常状態へ
			}
			break;
		}

	}

	//ボーナス値の表示を切り替える
	private void SetBonusLabel( UILabel paramLabel, UILabel bonusLabel, int bonus )
	{
		// A positive bonus is shown padded to width 2: 3 gives "(+ 3)" and 12 gives "(+12)". Both
		// labels then use the bonus color. Zero or a negative value hides the bonus label and
		// restores the default color.
		if ( bonus > 0 ) {
			bonusLabel.text = string.Format( "(+{0,2})", bonus );
			bonusLabel.enabled = true;
			paramLabel.color = GlobalDefines.BonusParamColor;
			bonusLabel.color = GlobalDefines.BonusParamColor;
		} else {
			bonusLabel.enabled = false;
			paramLabel.color = GlobalDefines.DefaultParamColor;
			bonusLabel.color = GlobalDefines.DefaultParamColor;
		}
	}

	//属性アイコンのスプライト名（該当なしはnull）
	private static string GetAttributeSpriteName( int attribute )
	{
		// Unlike the detail icon switch, attribute 1 has its own sprite here. Unknown values
		// return null so that callers hide the icon.
		switch ( attribute ) {
		case 1: return "zokusei_un";
		case 2: return "zokusei_fire";
		case 3: return "zokusei_water";
		case 4: return "zokusei_holy";
		case 5: return "zokusei_dark";
		default: return null;
		}
	}

	//画面クリック(画面タップではない)
	public void PushScreen()
	{
		// Sets the inherited isClick flag. Mode 100 reads it to leave the screen.
		isClick = true;
	}

	//ストーリー表示ボタン
	public void ClickStory()
	{
		// Ignored while any other dialog request is pending.
		if (isClickStory == false &&
		    isClickAttributeExp == false &&
		    isClickEquip == false &&
		    m_IsClickLSDetail == false )
		{
			isClickStory = true;

			//ＳＥ
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK ) ;
		}
	}
	//属性強化ボタン
	public void ClickAttributeExp()
	{
		if( isClickStory == false &&
		    isClickAttributeExp == false &&
		    isClickEquip == false &&
		    m_IsClickLSDetail == false )
		{
			// Mode 100 opens the shared attribute dialog on the next frame.
			isClickAttributeExp = true;
			
			//ＳＥ
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		}
	}
	//ユニット装備ボタン
	public void ClickEquip()
	{
		//クリックしている状態ではないのなら
		if(isClickStory == false && 
		   isClickAttributeExp == false &&
		   isClickEquip == false &&
		   m_IsClickLSDetail == false){

			//クリックした扱いにする
			isClickEquip = true;

			//ＳＥ
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		}
	}
	//限界突破スキル説明ボタン
	private void OpenLimitSkillDetail()
	{
		if(isClickStory == false &&
		   isClickAttributeExp == false &&
		   isClickEquip == false &&
		   isClickEquip == false ){
			// Mode 100 reads this flag only when no screen click is pending, and opens the limit
			// skill detail dialog.
			m_IsClickLSDetail = true;
			
			//SE
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		}
	}
}
