/*
 * Drives the quest confirmation screen for a six-slot party whose last slot is marked as the
 * helper. Update runs a state machine on m_Mode. It loads icons, then Setting fills the unit
 * panels and the skill, status and challenge labels, then the screen opens. Mode 100 handles taps,
 * long presses, page buttons, back, party switching and limit skill details. Modes 200–304 request
 * stage data, send the formation and change to the main game scene. Setting snapshots the party
 * into the static m_Original and m_PartyNum, and IsChangedParty compares against that snapshot to
 * decide whether FormUnits must be sent before closing. Page changes play an out animation and
 * then an in animation, tracked by m_OutAnimationObject and m_InAnimationObject at the end of each
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// m_Mode, isClick, isLongPress, lastHitGO, lastHitObjName, closeRequest, openRequest and
/// menuActive are not declared here and come from UIMenuCtrl; Update reads and writes them every
/// frame.
/// </summary>
public class MMQuestConfirm_6 : UIMenuCtrl
{
	// UILabels
	public UILabel[] m_PartySkill;
	/// <summary>
	/// Like m_PartySkill, this and the following skill label arrays are indexed by party slot in
	/// Setting and UpdateSkill, so each needs at least m_UnitPanels.Length entries.
	/// </summary>
	public UILabel[] m_PartySkillDesc;
	public UILabel[] m_ActiveSkill;
	public UILabel[] m_ActiveSkillDesc;
	public UILabel[] m_ActiveSkillSoul;
	/// <summary>
	/// Written by Setting from ClientData.m_UnitParty and by UpdateStatus from the selector's
	/// party, both totalled over 6 slots.
	/// </summary>
	public UILabel m_LabelTotalHP;
	public UILabel m_LabelTotalRecover;
	/// <summary>
	/// GetPartyClassAttack results map sword to [0], spear to [1], bow to [2] and wand to [3],
	/// which is not the order these labels are declared in.
	/// </summary>
	public UILabel m_LabelTotalStrSword;
	public UILabel m_LabelTotalStrBow;
	public UILabel m_LabelTotalSpear;
	public UILabel m_LabelTotalWand;

	/// <summary>
	/// Each shows the challenge master text, or COMING_SOON when the quest's challenge id is 0.
	/// </summary>
	public UILabel m_LabelChallengeBronz;
	public UILabel m_LabelChallengeSilver;
	public UILabel m_LabelChallengeGold;

	/// <summary>
	/// Hidden when the player login data reports that the matching challenge is not cleared; this
	/// check runs when the Challenge page becomes visible.
	/// </summary>
	public UISprite m_ClearSprite_Bronz;
	public UISprite m_ClearSprite_Silver;
	public UISprite m_ClearSprite_Gold;

	/// <summary>
	/// Pages cycled by Button_sort; Button_challenge and UpdateStatus treat index 5 as the
	/// challenge page, so at least 6 entries are expected.
	/// </summary>
	public GameObject[] m_InfomationPages;

	/// <summary>
	/// Wraps back to 0 once it reaches m_InfomationPages.Length; Setting activates only this page.
	/// </summary>
	private int m_NowInfomationPage;
	/// <summary>
	/// Each is non-null only while its page animation runs, and page buttons are ignored until both
	/// are null again.
	/// </summary>
	public GameObject m_InAnimationObject;
	public GameObject m_OutAnimationObject;

	/// <summary>
	/// GameText keys for the page title, indexed the same way as m_InfomationPages.
	/// </summary>
	public string[] m_PageLabelNames;
	public UILabel m_PageLabel;

	// UnitPanels
	public UnitPanel[] m_UnitPanels;
	/// <summary>
	/// Dialog polled by modes 4, 203, 400, 500, 600 and 11000 to detect when it is dismissed.
	/// </summary>
	private Dialog m_dialog;

	/// <summary>
	/// Hidden in mode 0 when the quest is opened with LOCK_PARTY_CHANGE.
	/// </summary>
	public GameObject[] m_PartyChangeUI;
	/// <summary>
	/// Cleared in mode 0 for LOCK_PARTY_CHANGE quests; while false the party selector stays
	/// disabled and leaders cannot be swapped out.
	/// </summary>
	private bool m_LeaderChange = true;

	/// <summary>
	/// Slot index 0–5 taken from the tapped icon name in mode 100; SetPartyMember writes into this
	/// slot.
	/// </summary>
	private int m_SelectNo = 0;				// 選択位置

	[SerializeField]
	private Transform	m_SortBtnTrans;			// 並び替えボタン

	[SerializeField]
	private Transform	m_BgTrans;				// 背景

	[SerializeField]
	private Transform	m_BgScrollTrans;		// 背景スクロール部分

	[SerializeField]
	private Transform	m_BtnGoQuestTrans;		// 出撃ボタン

	[SerializeField]
	private Transform	m_BtnChallengeTrans;	// チャレンジボタン

	[SerializeField]
	private Transform[] 	m_Trans_PartyIcons;		// パーティアイコン

	[SerializeField]
	private Transform	m_Trans_PartySelect;	// パーティ切り替え

	[SerializeField]
	private UIPanel		m_PartySkill_ViewArea;	// スクロールビューエリア

	[SerializeField]
	private BoxCollider	m_Collider_PartySkill;	// スクロールビューエリア

	[SerializeField]
	private Transform  	m_Trans_PartySkill_list;		// スクロールリスト

	[SerializeField]
	private Transform  	m_Trans_PartySkill_ScrollBar;	// スクロールバー

	[SerializeField]
	private Transform  	m_Trans_PartySkill_ScrollBg;	// スクロールバー背景

	[SerializeField]
	private UIPanel	m_ActiveSkill_ViewArea;	// スクロールビューエリア

	[SerializeField]
	private BoxCollider	m_Collider_ActiveSkill;	// スクロールビューエリア

	[SerializeField]
	private Transform  	m_Trans_ActiveSkill_list;		// スクロールリスト

	[SerializeField]
	private Transform  	m_Trans_ActiveSkill_ScrollBar;	// スクロールバー

	[SerializeField]
	private Transform  	m_Trans_ActiveSkill_ScrollBg;	// スクロールバー背景

	[SerializeField]
	private UIPanel		m_PanelSkill_ViewArea;	// スクロールビューエリア

	[SerializeField]
	private BoxCollider m_Collider_PanelSkill;	// スクロールビューエリア

	[SerializeField]
	private Transform	m_Trans_PanelSkill_list;		// スクロールリスト

	[SerializeField]
	private Transform	m_Trans_PanelSkill_ScrollBar;	// スクロールバー

	[SerializeField]
	private Transform	m_Trans_PanelSkill_ScrollBg;	// スクロールバー背景

	[SerializeField]
	private UIPanel		m_LimitSkill_ViewArea;	// スクロールビューエリア

	[SerializeField]
	private BoxCollider m_LimitSkill_Collider;	// スクロールビューエリア

	[SerializeField]
	private Transform	m_LimitSkill_List;		// スクロールリスト

	[SerializeField]
	private Transform	m_LimitSkill_ScrollBar;	// スクロールバー

	[SerializeField]
	private Transform	m_LimitSkill_ScrollBg;	// スクロールバー背景

	[SerializeField]
	private Transform	m_Trans_PartyStatus_Bg;
	[SerializeField]
	private Transform	m_Trans_PartyStatus_Status;
	[SerializeField]
	private Transform	m_Trans_PartyStatus_Status_Tab;

	[SerializeField]
	private Transform	m_Trans_Challenge_Bg;
	[SerializeField]
	private Transform	m_Trans_Challenge_Status;
	[SerializeField]
	private Transform	m_Trans_Challenge_Status_Tab;

	public UILabel[] m_PanelSkill;
	public UILabel[] m_PanelSkillDesc;

	public BoxCollider m_TouchAreaCol;

	[SerializeField]
	private UIFlickPanel m_MultiPartySelector;
	/// <summary>
	/// Active party number captured together with m_Original; IsChangedParty treats any difference
	/// as a change.
	/// </summary>
	private int m_PartyNum = 0;				// 編成時のパーティ数

	[SerializeField]
	private Transform	m_Trans_Arrow_Root;		// ページ送り矢印

	[SerializeField]
	private Transform	m_Trans_PageUI_Root;	// 共通項目 GroupPos調整項目

	[SerializeField]
	private Transform 	m_Trans_PageUI_Bg;		// 背景

	[SerializeField]
	private Transform	m_Trans_Label_Party;
	[SerializeField]
	private Transform	m_Trans_Label_Number;

	/// <summary>
	/// Set when leaving for unit detail so that the following Setting call keeps the earlier
	/// snapshot instead of re-stocking the party.
	/// </summary>
	private bool mb_ReturnUnitDetail;
	/// <summary>
	/// True when the selected quest has h_id above 0; the back target becomes quest select and slot
	/// 5 cannot be changed.
	/// </summary>
	private bool m_IsEventHelper;
	/// <summary>
	/// One-shot flag: set when arriving from quest select, cleared once the event helper message
	/// has been shown.
	/// </summary>
	private bool m_IsEventHelperMessage;

	public MMQuestConfirmParts.SkillPage_Limit m_SkillPage_Limit;

	/// <summary>
	/// Set by OpenLimitSkillDetail and consumed in mode 100, which opens the dialog for slot
	/// m_DetailUnitNo.
	/// </summary>
	private bool m_IsClickLSDetail;
	private int m_DetailUnitNo;

	public UISprite m_Banner;

	/// <summary>
	/// Scroll panel of the page shown last; Reset rewinds it, and a page switch clears it until the
	/// new page's in animation starts.
	/// </summary>
	private UIDraggablePanel m_ActiveDraggablePanel;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
	/// </summary>
	public static MMQuestConfirm_6 Instance = null;
	/// <summary>
	/// Static instance ids for five slots, so the snapshot persists even when this component is
	/// destroyed and recreated; an empty slot is stored as 0.
	/// </summary>
	private static ulong[] m_Original = new ulong[5];
	/// <summary>
	/// When true in mode 3 and the party has fewer than five members, the under-selection error
	/// dialog is shown and the flag is cleared.
	/// </summary>
	public static bool mb_ShowSecondMessage = false;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// Releases what m_SkillPage_Limit holds before the static reference is dropped.
		m_SkillPage_Limit.Release();
		Instance = null;
	}

	/// <summary>
	/// base.Start runs first; the remaining layout work applies only when SystemUtility reports the
	/// iPhone5 display.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// ipodならばシーン自体を下に移動
		if( SystemUtility.is_iPhone5_Display() )
		{
			// シーンの移動
			SystemUtility.MovePos_Y(transform.gameObject.transform, -88.0f);

			// The whole scene was moved down 88, so the touch collider's center is raised by the
			// same 88 to cancel that shift.
			Vector3 vCol = m_TouchAreaCol.center;
			vCol.y += 88.0f;
			m_TouchAreaCol.center = vCol;

			// Scratch values reused for each clip range and collider below.
			Vector3 vSizeVal = Vector3.zero;
			Vector4 vVal = Vector4.zero;

			// 背景拡張
			SystemUtility.SetPos_Y(m_BgTrans, 238.6f);		// 常に-1.4上にしている

			// 背景サイズ調整( - 88 とは別にサイズ拡張もしておく )
			SystemUtility.SetScal_Y(m_BgTrans, 568.0f);

			SystemUtility.SetPos_Y(m_BgScrollTrans, -286.0f);

			// パーティアイコンをずらす
			for( int i = 0; i < m_Trans_PartyIcons.Length; ++i )
				SystemUtility.SetPos_Y(m_Trans_PartyIcons[i], 64f);

			SystemUtility.SetPos_Y(m_Trans_PartySelect, 91.36f);

			// スクロールビュー全シーンの調整を行う
			vVal = m_PartySkill_ViewArea.clipRange;
			// clipRange is center x,y and size z,w, so this sets the clip center to -77 and the
			// clip height to 510.
			vVal.y = -77f; vVal.w = 510;
			m_PartySkill_ViewArea.clipRange = vVal;

			// Collider center and height are matched to the enlarged clip area so drags register
			// over the whole visible list.
			vSizeVal = m_Collider_PartySkill.center; vSizeVal.y = -28f;
			m_Collider_PartySkill.center = vSizeVal;

			vSizeVal = m_Collider_PartySkill.size; vSizeVal.y = 517f;
			m_Collider_PartySkill.size = vSizeVal;

			// リスト位置調整
			SystemUtility.SetPos_Y(m_Trans_PartySkill_list, 54.0f);

			// バー位置調整
			SystemUtility.SetPos_Y(m_Trans_PartySkill_ScrollBar, 225.0f);

			// バー背景調整
			SystemUtility.SetScal_Y(m_Trans_PartySkill_ScrollBg, 693.0f);

			// スクロールアクティブ
			SystemUtility.SetPos_Y(m_ActiveSkill_ViewArea.transform, 54.0f);

			// The active skill view gets the same clip, collider, list, bar and bar background
			// values as the party skill view.
			vVal = m_ActiveSkill_ViewArea.clipRange;
			vVal.y = -77f; vVal.w = 510;
			m_ActiveSkill_ViewArea.clipRange = vVal;

			vSizeVal = m_Collider_ActiveSkill.center; vSizeVal.y = -28f;
			m_Collider_ActiveSkill.center = vSizeVal;

			vSizeVal = m_Collider_ActiveSkill.size; vSizeVal.y = 517f;
			m_Collider_ActiveSkill.size = vSizeVal;

			// リスト位置調整
			SystemUtility.SetPos_Y(m_Trans_ActiveSkill_list, 54.0f);
			
			// バー位置調整
			SystemUtility.SetPos_Y(m_Trans_ActiveSkill_ScrollBar, 225.0f);

			// バー背景調整
			SystemUtility.SetScal_Y(m_Trans_ActiveSkill_ScrollBg, 693.0f);

			// スクロールパネル
			SystemUtility.SetPos_Y(m_ActiveSkill_ViewArea.transform, 54.0f);

			// Panel skill clip uses the same values; its collider is adjusted further below, after
			// the limit skill block.
			vVal = m_PanelSkill_ViewArea.clipRange;
			vVal.y = -77f; vVal.w = 510;
			m_PanelSkill_ViewArea.clipRange = vVal;

			// リミットスキル
			SystemUtility.SetPos_Y(m_LimitSkill_ViewArea.transform, 54.0f);

			// Limit skill view gets the same clip range; it has no collider adjustment here.
			vVal = m_LimitSkill_ViewArea.clipRange;
			vVal.y = -77f; vVal.w = 510;
			m_LimitSkill_ViewArea.clipRange = vVal;

			// リスト位置調整
			SystemUtility.SetPos_Y(m_LimitSkill_List, 54.0f);
			
			// バー位置調整
			SystemUtility.SetPos_Y(m_LimitSkill_ScrollBar, 225.0f);

			// バー背景調整
			SystemUtility.SetScal_Y(m_LimitSkill_ScrollBg, 693.0f);

			// スクロールビューエリア
			vSizeVal = m_Collider_PanelSkill.center; vSizeVal.y = -28f;
			m_Collider_PanelSkill.center = vSizeVal;

			vSizeVal = m_Collider_PanelSkill.size; vSizeVal.y = 517f;
			m_Collider_PanelSkill.size = vSizeVal;

			// リスト位置調整
			SystemUtility.SetPos_Y(m_Trans_PanelSkill_list, 54.0f);
			
			// バー位置調整
			SystemUtility.SetPos_Y(m_Trans_PanelSkill_ScrollBar, 225.0f);

			// バー背景調整
			SystemUtility.SetScal_Y(m_Trans_PanelSkill_ScrollBg, 693.0f);

			// 下のバーを補正
			SystemUtility.SetPos_Y(m_Trans_PartyStatus_Bg, 211.0f);
			// Status and challenge bars share the same Y values so either tab lines up with the
			// other.
			SystemUtility.SetPos_Y(m_Trans_PartyStatus_Status, 213.0f);
			SystemUtility.SetPos_Y(m_Trans_PartyStatus_Status_Tab, 212.0f);
			SystemUtility.SetPos_Y(m_Trans_Challenge_Bg, 211.0f);
			SystemUtility.SetPos_Y(m_Trans_Challenge_Status, 213.0f);
			SystemUtility.SetPos_Y(m_Trans_Challenge_Status_Tab, 212.0f);

			// ボタン補正
			SystemUtility.SetPos_Y(m_BtnGoQuestTrans, -346.0f);
			// Both bottom buttons sit at the same Y.
			SystemUtility.SetPos_Y(m_BtnChallengeTrans, -346.0f);

			// ソートボタン
			SystemUtility.SetPos_Y(m_SortBtnTrans, 417.28f);

			// 矢印ボタン
			SystemUtility.SetPos_Y(m_Trans_Arrow_Root, 129.0f);
			
			// ページUI
			SystemUtility.SetPos_Y(m_Trans_PageUI_Root, 133.0f);

			// ページUI_背景調整
			SystemUtility.SetPos_Y(m_Trans_PageUI_Bg, 128.0f);

			// 各ラベル補正
			SystemUtility.SetPos_Y(m_Trans_Label_Party, 122.0f);
			// Party and number labels are set near the page UI root and its background at 122–133.
			SystemUtility.SetPos_Y(m_Trans_Label_Number, 128.0f);

			// バナー
			SystemUtility.MovePos_Y(m_Banner.gameObject.transform, 88.0f);
		}
	}

	// システム内で呼ばれる初期化
	public override void Reset()
	{
		// Sets this menu's identity keys; the m_BackMode set here is overwritten in mode 0
		// depending on m_IsEventHelper.
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM_6;
		m_BackMode = UIMainMenu.MENU_MODE.SELECT_HELPER;
		m_TitleKey = "MT_QUEST_CONFIRM";
		m_UnderMessageKey = "MS_QUEST_CONFIRM";
		m_HelpKey = "MH_QUEST_CONFIRM";

		// Reinitializes the selector so every entry into the menu starts from its initial state.
		m_MultiPartySelector.Init();
		m_SelectedPanel = null;

		m_IsClickLSDetail = false;
		m_DetailUnitNo = 0;

		// Drops any dialog from an earlier visit so that no stale result is polled.
		m_dialog = null;
		
		// ドラッグされたポジションをリセット
		if( m_ActiveDraggablePanel != null )
		{
			// Clears momentum before the position so the panel does not keep drifting after the
			// reset.
			m_ActiveDraggablePanel.ResetMomentum();
			m_ActiveDraggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Panel of the last filled slot tapped in mode 100; Button_detail in mode 101 reads it.
	/// </summary>
	private UnitPanel m_SelectedPanel;

	protected void Update()
	{
		// When BaseUpdate returns false the whole frame is skipped, including the page animation
		// checks below.
		if( !BaseUpdate() )	return;
		{
			// ボタンの凍結制御
			if(m_Mode != 100 || !m_LeaderChange)
				m_MultiPartySelector.enabled = false;
			else
				m_MultiPartySelector.enabled = true;

			// Modes 0–4 load and open, 100 takes input, 101 is the unit menu, 102 waits to close,
			// 200–203 start the quest request, 300–304 send the formation and change scene, and
			// the rest wait on dialogs or animations. The selector above is enabled only in mode
			// 100 when party change is allowed.
			switch (m_Mode)
			{
			// Runs once: applies the party-lock rule, decides the back target and queues icon
			// downloads.
			case 0:
				// 初期ロード
				m_LeaderChange = !MainMenu.m_SelectedQuest.GetOpenTypeInclude(GlobalDefine.QuestOpenType.LOCK_PARTY_CHANGE);
				if(!m_LeaderChange)
				{
					if(m_PartyChangeUI != null)
					{
						for(int i = 0; i < m_PartyChangeUI.Length; ++i)
							m_PartyChangeUI[i].SetActiveRecursively( false );
					}
				}

				// A positive h_id marks an event helper quest; a null quest counts as not an event
				// helper.
				m_IsEventHelper = MainMenu.m_SelectedQuest != null ? 0 < MainMenu.m_SelectedQuest.h_id : false;
				m_BackMode = m_IsEventHelper ? UIMainMenu.MENU_MODE.SELECT_QUEST : UIMainMenu.MENU_MODE.SELECT_HELPER;

				// 対象が遷移前のクエスト一覧から来たならばイベントヘルパーメッセージを出す
				if(MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_QUEST)
					m_IsEventHelperMessage = true;

				// Mode 1 polls IsLoading until these unit and accessory icon requests finish.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPartyAndHelpers();
				Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPartyAndHelpers();
				m_Mode++;
				break;

			case 1:
				// アイコンのダウンロード
				if( !Singleton<IconAssetBundleManager>.Instance.IsLoading() )
				{
					// Setting needs the icons, so the panels are filled only after loading ends.
					Setting();
					m_Mode++;
				}
				break;

			case 2:
				// Opening waits until no other menu is still closing.
				if(UIMenuCtrl.m_CloseMenuCount == 0)
				{
					// OPEN
					m_MultiPartySelector.PageIN();

					MMQuest.QuestGroupParam param = MMQuest.GetQuestGroupParam();

					// Banner sprite comes from the quest group, then the matching atlas is applied
					// through UIUtil.
					m_Banner.spriteName = param.banner_bg_texture;
					UIUtil.SetQuestBannerAtlas(ref m_Banner);
	
					Open();

					// Limit skill scroll buttons are refreshed for the slot count after Open.
					m_SkillPage_Limit.UpdateButtonActive( m_UnitPanels.Length );

					m_Mode++;
				}
				break;

			case 3:
				// 入力受付
				if (!openRequest)
				{
					// Runs once the open animation request is gone; at most one dialog is chosen,
					// in the order tips, member count, event helper.
					m_MultiPartySelector.FunctionActive();

					// 絆ドラゴン用チュートリアルダイアログを出す, 出さない
					if( !SaveDataManager.GetExDragonTipsFlag_Confirm() )
					{
						// メッセージを出してボタンの受付を切る
						m_dialog = Dialog.Open1B( "DLG_DINOSAUR_INST_CONFIRM", "BTN_OK", true );
						m_BtnGoQuestTrans.collider.enabled = false;
						m_BtnChallengeTrans.collider.enabled = false;
						m_Mode++;

						// 第2パーティ確認メッセージ
						mb_ShowSecondMessage = false;
					}
					else if(5 > ClientData.PartyMenberCount())
					{
						// パーティは最低5体必要です
						if(mb_ShowSecondMessage)
						{
							// Mode 500 restores the colliders when OK is pressed.
							m_dialog = Dialog.Open1B( "DLG_ERR_UNDER_SELECT", "BTN_OK", true );
							m_BtnGoQuestTrans.collider.enabled = false;
							m_BtnChallengeTrans.collider.enabled = false;
							m_Mode = 500;
							mb_ShowSecondMessage = false;
						}
						else
						{
							// With fewer than five members and no pending message, input starts
							// without a dialog.
							menuActive = true;
							m_Mode = 100;
						}
					}
					else if(m_IsEventHelper && m_IsEventHelperMessage)
					{
						// Shown once per arrival from quest select, because the flag is cleared
						// right after.
						UIBase.PlaySE_SELECT();
						m_dialog = Dialog.Open1B("DLG_EVENT_HELPER_MESSAGE", "BTN_OK", true);
						m_Mode = 500;

						m_IsEventHelperMessage = false;
					}
					else
					{
						menuActive = true;
						m_Mode = 100;
					}
				}
				break;

			case 4:
				// ダイアログ入力待ち
				if (m_dialog.dmode == Dialog.DIALOG_MODE.BUTTON0)
				{
					// Storing the completed flag stops the tips dialog from opening again in mode
					// 3.
					SaveDataManager.CompleteExDragonTips_Confirm();

					m_BtnGoQuestTrans.collider.enabled = true;
					m_BtnChallengeTrans.collider.enabled = true;
					
					menuActive = true;
					m_Mode = 100;
				}
				break;


			case 300:
				// 演出待ち
				if(Singleton<ResidentManager>.Instance.isEffectEnd)
				{
					// The formation is sent only after the fade effect started in mode 202 has
					// ended.
					StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
					m_Mode++;
				}
				
				break;
			case 301:
				// サーバー送信完了待ち
				if(ComManager.IsEnd())
				{
					// エリアのNEWフラグの更新
					if(ClientData.m_IsEditAreaNewFlag)
					{
						// Modes 301–303 each wait for ComManager.IsEnd before starting the next
						// send, so the requests run one at a time.
						StartCoroutine(Singleton<ComManager>.Instance.SendAreaNewFlag());
						ClientData.m_IsEditAreaNewFlag = false;
					}
	
					m_Mode++;
				}
				break;
			case 302:
				// サーバー送信完了待ち
				if(ComManager.IsEnd())
				{
					// 冒険フィールドのNEWフラグの更新
					if(ClientData.m_IsEditFieldNewFlag)
					{
						StartCoroutine(Singleton<ComManager>.Instance.SendFieldNewFlag());
						ClientData.m_IsEditFieldNewFlag = false;
					}

					m_Mode++;
				}
				break;

			case 303:
				// サーバー送信完了待ち
				if(ComManager.IsEnd())
				{
					// Mode 303 waits for the field flag send that mode 302 may have started.
					m_Mode++;
				}
				break;
			case 304:
				// 演出待ち
				if(Singleton<ResidentManager>.Instance.isEffectEnd)
				{
					// クエスト受注中状態にする
					ClientData.m_Battling = true;
					// 行動不能クリア
					PlayerData.StartInit();
					// フィールド受注フラグNEWのオフ
					ClientData.SetQuestNewFlag(MainMenu.m_SelectedQuest.flag_no, false);
					// 大進行度
					ClientData.QuestHierarchyClear();
					// エネミー情報開放
					ClientData.m_LastGetEnemyInfo = null;
					// Before the scene change, battle state is set, the field NEW flag is cleared
					// and the hierarchy progress and cached enemy info are reset.
					SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.MAIN_GAME, false );	
				}
				break;

			case 100:
				// 待ち
				// ユニットが押された
				if(isClick)
				{
					if(m_MultiPartySelector.enableInput)
					{
						// A tap on a UnitPanel picks a slot; any other object is matched by name
						// below.
						UnitPanel unit = lastHitGO.GetComponent<UnitPanel>();
						if(null != unit)
						{
							// 変更する番号を決める
							switch(lastHitObjName) {
							// Icon names 01–06 map to slots 0–5; an unknown name falls back to
							// slot 0.
							case "unitIcon_01":
								m_SelectNo = 0;
								break;
							case "unitIcon_02":
								m_SelectNo = 1;
								break;
							case "unitIcon_03":
								m_SelectNo = 2;
								break;
							case "unitIcon_04":
								m_SelectNo = 3;
								break;
							case "unitIcon_05":
								m_SelectNo = 4;
								break;
							case "unitIcon_06":
								m_SelectNo = 5;
								break;
							default:
								m_SelectNo = 0;
								break;
							}

							// With an event helper, slot 5 cannot be edited, so only the message
							// is shown.
							if(m_IsEventHelper && m_SelectNo == 5)
							{
								UIBase.PlaySE_SELECT();
								m_dialog = Dialog.Open1B("DLG_EVENT_HELPER_MESSAGE", "BTN_OK", true);
								m_Mode = 500;
							}
							else
							{
								// The unit list is sorted by the current sort kind before the
								// party list opens.
								ClientData.SortUnit(ClientData.m_UnitSortKind);
								// 空である場合は選択画面に推移する
								if(unit.unit == null)
								{
									ClientData.SortUnit(ClientData.m_UnitSortKind);
									MMUnitPartyList.QUEST_CONFIRM_MODE = false;
									MMUnitPartyList.QUEST_CONFIRM_MODE_6 = true;
									MMUnitPartyList.mb_SelectEmptyMember = true;
									MMUnitPartyList.mb_ChoiceLeader = m_LeaderChange;
									// An empty slot goes straight to the party list in
									// empty-member mode; mb_ChoiceLeader tells it whether the
									// leader may be picked.
									MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST, false);
								}
								else
								{
									// パーティ変更はここでやる
									MainMenu.Instance.m_DialogUnitMenu.SetActive( true );		// ほんとはここでやりたくない
									// A filled slot opens the shared unit menu, and mode 101 reads
									// its buttons.
									MainMenu.Instance.m_DialogUnitMenu.Open(unit.unit);

									MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_CHANGE");

									// リーダーへの変更不可状態の場合は選択部分を変える
									if(!m_LeaderChange && unit.unit.IsLeader())
									{
										// A gray select button only signals that a locked leader
										// cannot be swapped; mode 101 still blocks the action
										// itself.
										MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color = Color.gray;
										MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color = Color.gray;
									}
									else
									{
										MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color = Color.white;
										MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color = Color.white;
									}


									m_SelectedPanel = unit;
									m_Mode = 101; // ダイアログ入力待ちへ
								}
							}
						}
						else if(lastHitObjName == "Button")
						{
							// Start quest requires five members; otherwise the error dialog goes
							// through mode 500.
							UIBase.PlaySE_OK();
							if(5 > ClientData.PartyMenberCount())
							{
								m_dialog = Dialog.Open1B("DLG_ERR_UNDER_SELECT", "BTN_OK", true);
								m_Mode = 500;
							}
							else
							{
								m_Mode = 200;
							}
						}

						// Advances to the next page only when no page animation runs; with 6
						// pages, page 5 wraps to 0.
						if(lastHitObjName == "Button_sort" && m_OutAnimationObject == null && m_InAnimationObject == null)
						{
							// 次のページを表示する
							int oldPage = m_NowInfomationPage;
							m_NowInfomationPage++;	
							if(m_InfomationPages.Length <= m_NowInfomationPage)
								m_NowInfomationPage = 0;
	
							// The title changes at once, while the page content changes after the
							// out animation.
							m_PageLabel.text = GameText.Get(m_PageLabelNames[m_NowInfomationPage]);
	
							// ObjectIn/Outの処理
							if(m_OutAnimationObject != null)
							{
								// 消し忘れが無いようにね
								m_OutAnimationObject.SetActiveRecursively(false);
								// Clears a leftover out object so that two pages never animate out
								// together.
								m_OutAnimationObject = null;
							}
							
							if(m_InfomationPages != null)
							{
								// Only the page being left plays UI_out; the check at the end of
								// Update brings in the new page.
								for(int i = 0; i < m_InfomationPages.Length; i++)
								{
									if(i == oldPage)
									{
										m_InfomationPages[i].animation.Play("UI_out");
										m_OutAnimationObject = m_InfomationPages[i];
									}
								}
							}

							UIBase.PlaySE_SELECT();
							// Mode 800 blocks input until the in animation finishes and the mode
							// returns to 100.
							m_Mode = 800;

							// 切り替わったらリセットしておく
							m_ActiveDraggablePanel = null;
						}

						if(lastHitObjName == "Button_challenge" && m_OutAnimationObject == null && m_InAnimationObject == null)
						{
							// When the challenge page is already shown, only the sound plays and
							// the mode stays at 100.
							if(m_NowInfomationPage != 5)
							{
								// チャレンジページを表示する
								int oldPage = m_NowInfomationPage;
								m_NowInfomationPage = 5;	
	
								m_PageLabel.text = GameText.Get(m_PageLabelNames[m_NowInfomationPage]);
	
								// ObjectIn/Outの処理
								if(m_OutAnimationObject != null)
								{
									// 消し忘れが無いようにね
									m_OutAnimationObject.SetActiveRecursively(false);
									m_OutAnimationObject = null;
								}
								
								if(m_InfomationPages != null)
								{
									for(int i = 0; i < m_InfomationPages.Length; i++)
									{
										if(i == oldPage)
										{
											m_InfomationPages[i].animation.Play("UI_out");
											m_OutAnimationObject = m_InfomationPages[i];
										}
									}
								}

								// Same out/in sequence as Button_sort, with the target page fixed
								// to 5.
								m_Mode = 800;
							}
							
							UIBase.PlaySE_SELECT();
						}

						// ボタンリセット
						ResetButton();
					}
					else
					{
						// ボタンリセット
						ResetButton();
					}
				}
				// ユニット詳細
				else if(isLongPress)
				{
					// A long press on a filled slot opens unit detail, and m_Original is kept
					// across the return.
					if(m_MultiPartySelector.enableInput)
					{
						// While a resident dialog collider is active the press is dropped, and
						// break skips the rest of mode 100 for this frame.
						if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
						{
							// ボタンリセット
							ResetButton();
							break;
						}
						
						if(null != longPressButton)
						{
							// An empty slot has no detail, so only the button is reset.
							UnitPanel unit = longPressedGO.GetComponent<UnitPanel>();
							if(null != unit && unit.unit != null)
							{
								// ユニット詳細画面に推移する際にインスタンスIDから情報を探す手段が無いため
								MMUnitDetail.SetUnitData(unit.unit);
								// ユニット詳細画面へ
								parentUI.SendMessage("UnitDetail");
								// Mode 102 waits for the close request and the end of server
								// traffic before closing.
								m_Mode = 102;
								mb_ReturnUnitDetail = true;
							}
						}
						// ボタンリセット
						ResetButton();
					}
					else
					{
						ResetButton();
					}
				}
				// 戻る
				else if (closeRequest)
				{
					// パーティが変更されていたら確認ダイアログ
					if(	!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) &&
							!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL) &&
							IsChangedParty())
					{
						// Going back with a changed party first sends the formation, and mode 102
						// closes after the send ends. The checks skip this while the party list or
						// unit detail is the current scene.
						StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );
						m_Mode = 102;
					}
					else
					{
						// With no change, the selector animates out and the menu closes right
						// away.
						m_MultiPartySelector.PageOUT();
						Close(true);
					}
				}
				// リーダー変更イベント
				else if(m_MultiPartySelector.IsPartyChange())
				{
					// Totals and skills are refreshed from the selector's new party, and mode 700
					// waits for the switch to end.
					UpdateStatus();
					m_Mode = 700;
				}
				// リミットスキル詳細へ
				else if( m_IsClickLSDetail )
				{
					// Uses the selector's party list, so m_DetailUnitNo must be a valid index into
					// it; mode 11000 clears the request when the dialog closes.
					List<ClientData.UnitParty> partys = m_MultiPartySelector.GetUnitParty();
					m_dialog = DialogLimitSkillDetail.Open(partys[m_DetailUnitNo].unit.limitSkill);
					m_Mode = 11000;
				}
				// ダイアログを出していないか
				else if (!MainMenu.Instance.UpdateLoginReset())
				{
					// The quest list reset runs only when no login reset dialog is active.
					MainMenu.Instance.UpdateQuestListReset();
				}
				break;
			case 101:
				// ユニットの機能を選択している状態
				// 交換ボタンが押された
				if( MainMenu.Instance.m_DialogUnitMenu.isClick )
				{
					// The select button on the unit menu either changes the unit or, for a helper,
					// leaves through the back path.
					if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav" )
					{
						// 変更しようとしている人がリーダーならばメッセージを出してばっくれる
						if(MainMenu.Instance.m_DialogUnitMenu.m_UnitPanels.unit.IsLeader() && !m_LeaderChange)
						{
							// A locked leader gets a message, and the three unit menu buttons are
							// disabled until mode 600 sees OK.
							Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
							m_dialog = Dialog.Open1B("DLG_LEADER_NOT_CHANGE", "BTN_OK", false);
							MainMenu.Instance.m_DialogUnitMenu.Reset();

							// 他のボタンをクリックされてイベントを発生させないようにする
							MainMenu.Instance.m_DialogUnitMenu.m_SelectButtonScale.enabled = false;
							MainMenu.Instance.m_DialogUnitMenu.m_DetailButtonScale.enabled = false;
							MainMenu.Instance.m_DialogUnitMenu.m_CloseButtonScale.enabled = false;
							// Mode 600 returns to 101 with the unit menu buttons enabled again.
							m_Mode = 600;
							break;
						}

						// 使者の場合は情報を送信する
						if(MainMenu.Instance.m_DialogUnitMenu.m_UnitPanels.unit.isHelper)
						{
							// 編成状況をＤＢに送る
							if(MainMenu.Instance.ClickMenuTitle_Back())
							{
								// The formation is sent only if the party changed; either way mode
								// 102 waits for the close.
								if(IsChangedParty())
									StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );

								m_Mode = 102;
							}
						}
						else
						{
							// ユニット選択
							ClientData.SortUnit(ClientData.m_UnitSortKind);
							// Swapping a non-helper unit opens the party list in replace mode,
							// since mb_SelectEmptyMember is false.
							MMUnitPartyList.QUEST_CONFIRM_MODE = false;
							MMUnitPartyList.QUEST_CONFIRM_MODE_6 = true;
							MMUnitPartyList.mb_SelectEmptyMember = false;
							MMUnitPartyList.mb_ChoiceLeader = m_LeaderChange;
							MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST, false);
							// The party list takes over, and this menu returns to mode 100.
							m_Mode = 100;
						}
					}
					// 詳細ボタンが押された
					else if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail" )
					{
						// ユニット詳細
						MMUnitDetail.SetUnitData(m_SelectedPanel.unit);
						// Detail is shown for m_SelectedPanel, and mb_ReturnUnitDetail keeps the
						// snapshot when Setting runs again.
						parentUI.SendMessage("UnitDetail");
						mb_ReturnUnitDetail = true;
						m_Mode = 102;
					}
					// 閉じる
					else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
					{
						// ポジションを戻す
						m_Mode = 100;
						// Close just returns to mode 100; the unit menu itself is closed below.
						Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
					}

					// 状態選択ダイアログは閉じる
					if(m_Mode != 101)
					{
						// Any action that left mode 101 also closes and resets the unit menu.
						MainMenu.Instance.m_DialogUnitMenu.Close();
						MainMenu.Instance.m_DialogUnitMenu.Reset();
					}
				}
				// 戻る
				else if (closeRequest)
				{
					// Same back handling as mode 100, so a pending change is sent before closing.
					if( 
						!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) &&
						!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL) &&
						IsChangedParty())
					{
						StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );
						m_Mode = 102;
					}
					else
					{
						m_MultiPartySelector.PageOUT();
						Close(true);
					}
				}
				// Buttons are reset every frame in mode 101, so a tap is handled only once.
				ResetButton();
				break;

			case 102:
				// サーバー送信待ち
				if(closeRequest && ComManager.IsEnd())
				{
					// Closes only while closeRequest is still set and the formation send has
					// ended.
					m_MultiPartySelector.PageOUT();
					Close(true);
				}
				break;
			case 200:
				// クエスト選択成功
				{
					// The chosen quest is copied into ClientData before the campaign attribute is
					// looked up.
					ClientData.m_SelectedQuest = MainMenu.m_SelectedQuest;
	
					UtilQuest.QuestActiveCheckUpdate(true);		
					int attribute = UtilQuest.GetQuestAttribute(MainMenu.m_SelectedQuest.id);
					
					// All bonus flags are cleared first so at most one is set. For example,
					// attribute 3 sets only m_DoubleExp, and a value outside 1–5 leaves every flag
					// false.
					ClientData.m_StaminaHalf = false;
					ClientData.m_DoubleMoney = false;
					ClientData.m_DoubleExp = false;
					ClientData.m_DoubleSoul = false;
					ClientData.m_DoubleDrop = false;
	
					// キャンペーン属性
					switch (attribute)
					{
					case 1:
						ClientData.m_StaminaHalf = true;
						break;
					case 2:
						ClientData.m_DoubleMoney = true;
						break;
					case 3:
						ClientData.m_DoubleExp = true;
						break;
					case 4:
						ClientData.m_DoubleSoul = true;
						break;
					case 5:
						ClientData.m_DoubleDrop = true;
						break;
					}
					// 以下はクエストを選択した場合のみ
					ClientData.QuestHierarchyClear();
					// The saved hierarchy count is cleared together with the client progress so
					// the quest starts from its first stage.
					SaveDataManager.ClearQuestHierarchyCount();
					// ステージ情報取得
					Singleton<ComManager>.Instance.GetLevelDataMaster(MainMenu.m_SelectedQuest.id, false);
					// Mode 201 waits for the level data request started just above.
					m_Mode++;
				}
				break;
			case 201:
				// クエスト進行情報受信待ち
				if(ComManager.IsEnd())
				{
					// マップイベントならば挑戦回数を加算する
					if (ClientData.m_QuestGroupType == ClientData.eQuestGroup.MAPEVENT_MASTER)
						ClientData.MapEventCountUp(ClientData.m_MapEventID);

					// 戦闘パーティ作成
					ClientData.CreateBattleParty();
					// 選択しているクエスト情報を取得
					ClientData.SetupChooseQuest();
					// ヘッダー表示
					MainMenu.Instance.DisplayHeader();
					// Map event count, battle party, chosen quest setup and header are updated
					// once the level data has arrived.
					m_Mode++;
				}
				break;
			case 202:
				// クエスト進行情報受信待ち
				if(ComManager.IsEnd())
				{
					// APIの処理が正常に終了した場合のみ移行する
					if(ComManager.GetReturnCode() == NetDefine.ReturnCode.SUCCESS)
					{
						// 今度はフェードアウトが完了しないといけない
						Singleton<ResidentManager>.Instance.FadeOut( GlobalDefines.FadeTime_ToQuest, false );
						// The fade starts only on SUCCESS; mode 300 waits for it before sending
						// the formation.
						m_Mode = 300;
					}
					else
					{
						// On a failed return code the dialog is shown, and mode 203 goes back to
						// the area menu.
						m_dialog = Dialog.Open1B("DLG_QNA", "BTN_OK", true);
						m_Mode = 203;
					}
				}
				break;
			case 203:
				// Any button on the failure dialog switches to the area menu and waits for this
				// menu to close.
				if( m_dialog.button != Dialog.BUTTON_TYPE.NONE )
				{
					MainMenu.Instance.AreaMenuSwitch();
					WaitClose();
				}
				break;

			case 400:
				if (m_dialog.button != Dialog.BUTTON_TYPE.NONE)
				{
					// Forces back navigation once the dialog is answered, then waits for the
					// close.
					MainMenu.m_ForceBack = true;
					WaitClose();
				}
				break;

			case 500:
				// イベントヘルパーの選択によるメッセージを見届けたらクリックを回復させる

				if (m_dialog.dmode == Dialog.DIALOG_MODE.BUTTON0)
				{
					// Re-enables the start buttons only if mode 3 had disabled them, then resumes
					// input.
					if(!m_BtnGoQuestTrans.collider.enabled)
					{
						m_BtnGoQuestTrans.collider.enabled = true;
						m_BtnChallengeTrans.collider.enabled = true;
					}

					menuActive = true;
					m_Mode = 100;

					ResetButton();
				}
				break;

			case 600:
				// リーダー変更不可ダイアログの入力待ち

				if(m_dialog.dmode == Dialog.DIALOG_MODE.BUTTON0)
				{
					// Clears the dialog, returns to the unit menu and re-enables its three
					// buttons.
					m_dialog = null;
					m_Mode = 101;
					MainMenu.Instance.m_DialogUnitMenu.Reset();

					// ボタンを戻す
					MainMenu.Instance.m_DialogUnitMenu.m_SelectButtonScale.enabled = true;
					MainMenu.Instance.m_DialogUnitMenu.m_DetailButtonScale.enabled = true;
					MainMenu.Instance.m_DialogUnitMenu.m_CloseButtonScale.enabled = true;
				}
				break;

			case 700:
				// リーダー変更イベントが終わるまで待機
				if(m_MultiPartySelector.IsPartyChange())
				{
					// Waits until the selector still reports the change, then marks it ended and
					// resumes input.
					m_MultiPartySelector.ChangeEnd();
					m_Mode = 100;
				}
				break;

			case 800:
				// 待機
				break;


			case 11000:
				// リミットスキル詳細
				if( m_dialog == null || m_dialog.button != Dialog.BUTTON_TYPE.NONE )
				{
					// Also resumes when the dialog is null, so a failed open does not leave the
					// screen stuck in this mode.
					m_dialog = null;
					m_IsClickLSDetail = false;
					m_Mode = 100;
				}
				break;
			}

			// ページ送りアニメ完了チェック
			if(m_OutAnimationObject != null && !m_OutAnimationObject.animation.isPlaying)
			{
				// Once the out animation stops, the old page is hidden and the page at
				// m_NowInfomationPage is activated and plays UI_in.
				m_OutAnimationObject.SetActiveRecursively(false);
				m_OutAnimationObject = null;

				// 次を入れる
				m_InAnimationObject = m_InfomationPages [m_NowInfomationPage];
				m_InAnimationObject.SetActiveRecursively(true);
				m_InAnimationObject.animation.Play("UI_in");
				
				// A page with drag contents becomes the panel that Reset rewinds.
				UIDragPanelContents contents = m_InAnimationObject.GetComponent<UIDragPanelContents>();
				
				if( contents != null )
				{
					m_ActiveDraggablePanel = contents.draggablePanel;
				}

				//リミットスキルのページ終了時にスクロールボタンの表示を更新する
				m_SkillPage_Limit.UpdateButtonActive( m_UnitPanels.Length );
				
				// The challenge page hides the medal sprite of every challenge not yet cleared for
				// this quest.
				if(m_InAnimationObject.name == "Challenge"){
					if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0)){
						m_ClearSprite_Bronz.gameObject.SetActive(false);
					}

					if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1)){
						m_ClearSprite_Silver.gameObject.SetActive(false);
					}

					if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2)){
						m_ClearSprite_Gold.gameObject.SetActive(false);
					}
				}
			}
			
			if(m_InAnimationObject != null && !m_InAnimationObject.animation.isPlaying)
			{
				// The in animation has ended, so page buttons are accepted again.
				m_InAnimationObject = null;
				
				// Only mode 800 returns to input here, so page changes do not override any other
				// mode.
				if(m_Mode == 800)
					m_Mode = 100;
			}
		}
	}

	/// <summary>
	/// Fills every visible element of the screen from ClientData and the selected quest, then
	/// snapshots the party unless returning from unit detail.
	/// </summary>
	public void Setting()
	{
		// ヘルパーメンバーを入れる
		ClientData.CreateUnitPartyFromUnitList(MainMenu.m_HelperData);

		// Labels are found by object name among all children, and names that do not match are left
		// unchanged.
		UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labels.Length; i++)
		{
			if(labels[i].name == "Label_questName")
				labels[i].text = ClientData.GetQuestAreaName(MainMenu.m_SelectedQuest.parent_area_id);
			else if(labels[i].name == "Label_areaName")
				labels[i].text = MainMenu.m_SelectedQuest.name;
			else if(labels[i].name == "Label_friendKind")
			{
				// helperDataがnullである場合はヘルパー情報をリセットする
				if(MainMenu.m_HelperData == null)
					labels[i].text = string.Empty;
				else if(MainMenu.m_HelperData.friend)
					labels[i].text = GameText.Get("MML_FRIEND");
				else
					labels[i].text = GameText.Get("MML_HELPER");
			}
		}

		// ユニットパーティが作られていればパネルに代入
		if(ClientData.m_UnitParty != null)
		{
			// skill and desc are reused by reference for each Get call; every call overwrites both
			// before they are read.
			string skill = null;
			string desc = null;

			int soul = 0;
			int i;
			// Slot i of ClientData.m_UnitParty fills panel i, so the party list needs at least
			// m_UnitPanels.Length entries.
			for(i = 0; i < m_UnitPanels.Length; i++)
			{
				if(ClientData.m_UnitParty[i] != null)
				{
					m_UnitPanels[i].Setup(ClientData.m_UnitParty[i].unit
											, -1
											, false
											, false
											, false
											, UnitPanel.FUNC.DETAIL);

					// Registers the tap and long-press handlers on this object, with the slot
					// index as the id.
					m_UnitPanels[i].ReadyButton(i, "Unit", this.gameObject, "UnitLong", this.gameObject);
					m_UnitPanels[i].ShowPartyPos(true);

					// パーティスキルセット
					m_UnitPanels[i].unit.GetPartySkillNameDesc(ref skill, ref desc);
					m_PartySkill[i].text = skill;
					m_PartySkillDesc[i].text = desc;

					// アクティブスキルセット
					m_UnitPanels[i].unit.GetActiveSkillNameDesc(ref skill, ref desc);
					m_ActiveSkill[i].text = skill;
					m_ActiveSkillDesc[i].text = desc;

					// A soul cost of 0 shows a blank; otherwise the SKILL_SOUL text and the cost
					// appear in parentheses, for example 12 becomes "(" + text + "12)".
					soul = m_UnitPanels[i].unit.GetActiveSkillSoul();
					if (soul == 0)
					{
						m_ActiveSkillSoul[i].text = " ";
					}
					else
					{
						m_ActiveSkillSoul[i].text = "(" + GameText.Get("SKILL_SOUL") + soul.ToString() + ")";
					}
					// The last panel is flagged as the helper and hides its party position marker.
					if (i == m_UnitPanels.Length - 1)
					{
						m_UnitPanels[i].unit.isHelper = true;
						m_UnitPanels[i].ShowPartyPos(false);
					}

					// パネルスキルセット
					m_UnitPanels[i].unit.GetPanelSkillNameDesc(ref skill, ref desc);
					m_PanelSkill[i].text = skill;
					m_PanelSkillDesc[i].text = desc;
					
					// リミットスキルセット
					m_UnitPanels[i].unit.GetLimitSkillNameDesc(ref skill, ref desc);
					// Limit skill text goes through m_SkillPage_Limit, which also owns that slot's
					// detail button.
					m_SkillPage_Limit.SetSkillText(i,skill,desc);
				}
				else
				{
					// Empty slots are blanked with a space and their limit skill button is hidden.
					m_UnitPanels[i].Setup((MasterDataRTD.UnitData)null, -1, false, false, false, UnitPanel.FUNC.DETAIL);
					m_UnitPanels[i].ShowPartyPos(false);
					
					// 見えなくしたいのでブランク
					m_PartySkill[i].text = " ";
					m_PartySkillDesc[i].text = " ";
					m_ActiveSkill[i].text = " ";
					m_ActiveSkillDesc[i].text = " ";
					m_ActiveSkillSoul[i].text = " ";
					m_PanelSkill[i].text = " ";
					m_PanelSkillDesc[i].text = " ";
					m_SkillPage_Limit.SetSkillText(i," "," ");
					m_SkillPage_Limit.HideButton(i);
				}
			}

			// Totals are computed over 6 slots, matching the six panels.
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref ClientData.m_UnitParty, 6);
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref ClientData.m_UnitParty, 6);
			
			int[] total = ClientData.GetPartyClassAttack(ClientData.m_UnitParty, 6);
			m_LabelTotalStrSword.text= string.Empty + total[0];
			m_LabelTotalSpear.text= string.Empty + total[1];
			m_LabelTotalStrBow.text= string.Empty + total[2];
			m_LabelTotalWand.text= string.Empty + total[3];
			
		}
		// A challenge id of 0 shows COMING_SOON instead of a master lookup.
		if(MainMenu.m_SelectedQuest.challenge_id_0 != 0){
			m_LabelChallengeBronz.text = ClientData.GetChallengeMaster(MainMenu.m_SelectedQuest.challenge_id_0).text;
		}else{
			m_LabelChallengeBronz.text = GameText.Get("COMING_SOON");
		}

		if(MainMenu.m_SelectedQuest.challenge_id_1 != 0){
			m_LabelChallengeSilver.text = ClientData.GetChallengeMaster(MainMenu.m_SelectedQuest.challenge_id_1).text;
		}else{
			m_LabelChallengeSilver.text = GameText.Get("COMING_SOON");
		}

		if(MainMenu.m_SelectedQuest.challenge_id_2 != 0){
			m_LabelChallengeGold.text = ClientData.GetChallengeMaster(MainMenu.m_SelectedQuest.challenge_id_2).text;
		}else{
			m_LabelChallengeGold.text = GameText.Get("COMING_SOON");
		}

		// The page title and active page come from m_NowInfomationPage as it stands, so a page
		// chosen on an earlier visit is kept.
		m_PageLabel.text = GameText.Get(m_PageLabelNames[m_NowInfomationPage]);

		// ObjectIn/Outの処理

		if(m_InfomationPages != null)
		{
			// Only the current page is activated, and its drag panel is remembered; every other
			// page is deactivated.
			for(int i = 0; i < m_InfomationPages.Length; i++)
			{
				if(i == m_NowInfomationPage)
				{
					m_InfomationPages[i].SetActiveRecursively(true);
					if(m_InfomationPages[i].name == "Challenge"){
						if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0)){
							m_ClearSprite_Bronz.gameObject.SetActive(false);
						}

						if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1)){
							m_ClearSprite_Silver.gameObject.SetActive(false);
						}

						if(!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2)){
							m_ClearSprite_Gold.gameObject.SetActive(false);
						}
					}
					UIDragPanelContents contents = m_InfomationPages[i].GetComponent<UIDragPanelContents>();
					
					if( contents != null )
					{
						m_ActiveDraggablePanel = contents.draggablePanel;
					}
				}
				else
				{
					m_InfomationPages[i].SetActiveRecursively(false);
				}
			}
		}

		// Skipped after unit detail so IsChangedParty still compares against the party from before
		// that visit.
		if(!mb_ReturnUnitDetail)
			StockOriginalMember();

		// Cleared so that the next regular Setting call takes a new snapshot.
		mb_ReturnUnitDetail = false;
	}

	/// <summary>
	/// 所属内が編成されたかチェック
	/// </summary>
	/// <returns></returns>
	public bool IsChangedParty()
	{
		// Compares slots 0–4 with the snapshot and returns true at the first slot whose unit id
		// differs or when the active party number changed. For example, if the snapshot holds A in
		// slot 2 and panel 2 now holds X, the result is true. Slots with no unit are not compared,
		// so with all five panels empty the result is false.
		for(int i = 0; i < m_Original.Length; ++i)
		{
			if(m_UnitPanels[i] != null && m_UnitPanels[i].unit != null)
				if(m_UnitPanels[i].unit.instance_id != m_Original[i] || ClientData.m_PartyInfo.ActivePartyNum() != m_PartyNum)
					return true;
		}
		return false;
	}

	/// <summary>
	/// パーティデータのバックアップを取る
	/// </summary>
	private void StockOriginalMember()
	{
		// Takes instance ids from ClientData.m_UnitParty; slots with no entry or no unit are
		// stored as 0.
		for(int i = 0; i < m_Original.Length; ++i)
		{
			if(ClientData.m_UnitParty[i] != null && ClientData.m_UnitParty[i].unit != null)
				m_Original[i] = ClientData.m_UnitParty[i].unit.instance_id;
			else
				m_Original[i] = 0;
		}
		// The active party number is stored together with the ids so that switching parties also
		// counts as a change.
		m_PartyNum = ClientData.m_PartyInfo.ActivePartyNum();
	}

	/// <summary>
	/// Places unit in slot m_SelectNo. If that slot was filled and unit already sits at active
	/// index 0–4, the old unit moves to that index. For example, A in slot 1 and B taken from index
	/// 3 leaves B in panel 1 and A in panel 3. An index outside 0–4 means no swap.
	/// </summary>
	public void SetPartyMember(MasterDataRTD.UnitData unit)
	{
		if(null != m_UnitPanels[m_SelectNo].unit)
		{
			// 交換を行うので、もともと座っていた部分もUnitInfoの情報を取得して、最新の情報にしておく
			MasterDataRTD.UnitData unitData = m_UnitPanels[m_SelectNo].unit;
			ulong newInstanceID = unit.instance_id;
			int foundIndex = ClientData.m_PartyInfo.GetActivePartyMemberID(newInstanceID);

			if(0 <= foundIndex && foundIndex < 5)
			{
				m_UnitPanels[foundIndex].Setup(unitData, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);
			}
		}

		// データを入れる
		m_UnitPanels[m_SelectNo].Setup(unit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);
		// Party info is written after the panels, and UpdateUnitParty then rebuilds
		// ClientData.m_UnitParty from it.
		ClientData.m_PartyInfo.SetActivePartyMember(m_SelectNo, unit.instance_id);
		ClientData.UpdateUnitParty();
	}

	private void UpdateStatus()
	{
		// Does nothing when the selector has no party list; otherwise totals, animations and
		// skills follow the selected party.
		List<ClientData.UnitParty> partys = m_MultiPartySelector.GetUnitParty();
		if(null != partys)
		{
			// パーティダメージ計算
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref partys, 6);
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref partys, 6);
			
			int[] total = ClientData.GetPartyClassAttack(partys, 6);
			m_LabelTotalStrSword.text= string.Empty + total[0];
			m_LabelTotalSpear.text= string.Empty + total[1];
			m_LabelTotalStrBow.text= string.Empty + total[2];
			m_LabelTotalWand.text= string.Empty + total[3];

			// アニメーション
			m_LabelTotalHP.transform.parent.animation.Play();

			// The challenge page, index 5, does not play the party switch animation.
			if(m_NowInfomationPage != 5)
				m_InfomationPages[m_NowInfomationPage].animation.Play("party_select_in");

			UpdateSkill();

			UIBase.PlaySE_SELECT();
		}
	}

	private void UpdateSkill()
	{
		List<ClientData.UnitParty> partys = m_MultiPartySelector.GetUnitParty();
		if(null != partys)
		{
			// 表示文字列更新
			for(int i = 0; i < m_UnitPanels.Length; i++)
			{
				// A missing party entry or unit blanks the slot and hides its limit skill button,
				// the same way Setting handles empty slots.
				if(partys[i] == null || partys[i].unit == null)
				{
					m_PartySkill[i].text = " ";
					m_PartySkillDesc[i].text = " ";
					m_ActiveSkill[i].text = " ";
					m_ActiveSkillDesc[i].text = " ";
					m_ActiveSkillSoul[i].text = " ";
					m_PanelSkill[i].text = " ";
					m_PanelSkillDesc[i].text = " ";
					m_SkillPage_Limit.SetSkillText(i," "," ");
					m_SkillPage_Limit.HideButton(i);
				}
				else if (m_PartySkill[i] != null)
				{
					string skill = null;
					string desc = null;

					// パーティスキルセット
					partys[i].unit.GetPartySkillNameDesc(ref skill, ref desc);
					m_PartySkill[i].text = skill;
					m_PartySkillDesc[i].text = desc;

					// アクティブスキルセット
					partys[i].unit.GetActiveSkillNameDesc(ref skill, ref desc);
					m_ActiveSkill[i].text = skill;
					m_ActiveSkillDesc[i].text = desc;


					// Same soul formatting as Setting: 0 gives a blank, otherwise the cost appears
					// in parentheses.
					int soul = partys[i].unit.GetActiveSkillSoul();
					if (soul == 0)
					{
						m_ActiveSkillSoul[i].text = " ";
					}
					else
					{
						m_ActiveSkillSoul[i].text = "(" + GameText.Get("SKILL_SOUL") + soul.ToString() + ")";
					}

					// パネルスキルセット
					partys[i].unit.GetPanelSkillNameDesc(ref skill, ref desc);
					m_PanelSkill[i].text = skill;
					m_PanelSkillDesc[i].text = desc;

					// リミットスキル
					partys[i].unit.GetLimitSkillNameDesc(ref skill, ref desc);
					m_SkillPage_Limit.SetSkillText(i,skill,desc);
				}
			}
		}
	}

	//! リミットスキル詳細ダイアログを開く
	private void OpenLimitSkillDetail1(){	OpenLimitSkillDetail(0); }
	/// <summary>
	/// Along with OpenLimitSkillDetail1 above, these parameterless wrappers fix slot indices 0–5
	/// for the six limit skill buttons.
	/// </summary>
	private void OpenLimitSkillDetail2(){	OpenLimitSkillDetail(1); }
	private void OpenLimitSkillDetail3(){	OpenLimitSkillDetail(2); }
	private void OpenLimitSkillDetail4(){	OpenLimitSkillDetail(3); }
	private void OpenLimitSkillDetail5(){	OpenLimitSkillDetail(4); }
	private void OpenLimitSkillDetail6(){	OpenLimitSkillDetail(5); }

	//! リミットスキル詳細ダイアログを開く
	private void OpenLimitSkillDetail( int unitNo )
	{
		// Only records the request and plays a sound; mode 100 opens the dialog on a later frame,
		// and mode 11000 clears the flag.
		m_DetailUnitNo = unitNo;
		m_IsClickLSDetail = true;
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
	}
}
