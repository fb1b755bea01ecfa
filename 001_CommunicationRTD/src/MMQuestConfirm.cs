/*
 * Drives the quest confirmation screen. Update runs a per-frame state machine on m_Mode: it waits
 * for icon loading, fills every label through Setting, opens the menu, then sits in mode 100
 * handling taps, long presses, party page swipes and close requests. The go button walks modes 200
 * to 305, which set bonus flags from the quest attribute, fetch level data, build the battle
 * party, fade out, send the formation and new-flags, and finally switch to the game scene. The
 * party shown on entry is snapshotted into the static m_Original and m_PartyNum, so a close
 * request can tell whether the formation changed and must be sent first. Info pages swap through
 * an out/in animation pair, and mode 800 blocks input until the incoming page finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MMQuestConfirm : UIMenuCtrl
{
	/// <summary>
	/// Per-slot skill labels, indexed by the same slot number as m_UnitPanels; Setting and
	/// UpdateSkill index them up to m_UnitPanels.Length, so each array must be at least that long.
	/// </summary>
	public UILabel[] m_PartySkill;
	public UILabel[] m_PartySkillDesc;
	public UILabel[] m_ActiveSkill;
	public UILabel[] m_ActiveSkillDesc;
	public UILabel[] m_ActiveSkillSoul;
	public UILabel m_LabelTotalHP;
	public UILabel m_LabelTotalRecover;
	public UILabel m_LabelTotalStrSword;
	public UILabel m_LabelTotalStrBow;
	public UILabel m_LabelTotalSpear;
	public UILabel m_LabelTotalWand;
	public UILabel m_LabelChallengeBronz;
	public UILabel m_LabelChallengeSilver;
	public UILabel m_LabelChallengeGold;
	public UISprite m_ClearSprite_Bronz;
	public UISprite m_ClearSprite_Silver;
	public UISprite m_ClearSprite_Gold;
	/// <summary>
	/// Info pages cycled by the sort button; m_NowInfomationPage indexes this array and
	/// m_PageLabelNames in parallel.
	/// </summary>
	public GameObject[] m_InfomationPages;
	/// <summary>
	/// Index of the visible info page; it wraps to 0 past the last page and is set to 5 directly by
	/// the challenge button.
	/// </summary>
	private int m_NowInfomationPage;
	/// <summary>
	/// Non-null while a page is playing its in animation; the sort and challenge buttons are
	/// ignored while this or m_OutAnimationObject is set.
	/// </summary>
	public GameObject m_InAnimationObject;
	/// <summary>
	/// Non-null while the previous page plays "UI_out"; when it stops, the tail of Update swaps in
	/// the page at m_NowInfomationPage.
	/// </summary>
	public GameObject m_OutAnimationObject;
	/// <summary>
	/// Text keys for the page title, one per entry of m_InfomationPages.
	/// </summary>
	public string[] m_PageLabelNames;
	public UILabel m_PageLabel;

	/// <summary>
	/// One panel per party slot; Setting flags the unit in the last panel as the helper.
	/// </summary>
	public UnitPanel[] m_UnitPanels;
	[SerializeField]
		private	Transform[]	m_Trans_UnitIcons;
	/// <summary>
	/// Slot 0 to 3 of the last tapped unit icon; SetPartyMember writes the chosen unit into this
	/// slot.
	/// </summary>
	private int m_SelectNo;
	/// <summary>
	/// The dialog the current mode is waiting on; modes 500, 600 and 11000 clear it once it has
	/// been answered.
	/// </summary>
	private Dialog m_dialog = null;
	/// <summary>
	/// Set in mode 0 to false when the selected quest includes open type 14; while false the party
	/// change UI is hidden, the page selector stays disabled and the leader cannot be swapped out.
	/// </summary>
	private bool m_LeaderChange = true;

	[SerializeField]
		private	Transform	m_SortBtnTrans;
	[SerializeField]
		private	Transform	m_BgTrans;
	[SerializeField]
		private	Transform	m_BtnGoQuestTrans;
	[SerializeField]
		private	Transform	m_BtnChallengeTrans;
	public GameObject[] m_PartyChangeUI;
	public UILabel[] m_PanelSkill;
	public UILabel[] m_PanelSkillDesc;

	[SerializeField]
		private	UIFlickPanel	m_MultiPartySelector;
	/// <summary>
	/// Active party number captured together with m_Original, so switching to another stored party
	/// also counts as a change.
	/// </summary>
	private int m_PartyNum;

	[SerializeField]
		private	Transform	m_Trans_Arrow_Root;
	[SerializeField]
		private	Transform	m_Trans_PageUI_Root;
	[SerializeField]
		private	Transform	m_Trans_Label_Party;
	[SerializeField]
		private	Transform	m_Trans_Label_Number;

	/// <summary>
	/// Panel whose unit menu is open; the detail button reads its unit.
	/// </summary>
	private UnitPanel	m_SelectedPanel;
	/// <summary>
	/// While true, Setting skips re-snapshotting, so the party from before the detail screen stays
	/// the comparison baseline; Setting clears it on every call.
	/// </summary>
	private bool		mb_ReturnUnitDetail;	// ユニット詳細から戻って来た
	/// <summary>
	/// True when the selected quest has a positive h_id; slot 3 then only shows a message, and back
	/// returns to the top menu.
	/// </summary>
	private bool		m_IsEventHelper;
	private float		m_WaitTime;
	public MMQuestConfirmParts.SkillPage_Limit	m_SkillPage_Limit;
	/// <summary>
	/// Set by the OpenLimitSkillDetail handlers and consumed in mode 100, which opens the dialog
	/// for slot m_DetailUnitNo.
	/// </summary>
	private bool		m_IsClickLSDetail;
	private int			m_DetailUnitNo;
	public UISprite		m_Banner;

	/// <summary>
	/// Static, so the snapshot survives this menu being destroyed and rebuilt; it holds three
	/// slots, and 0 marks an empty slot.
	/// </summary>
	private static ulong[] m_Original = new ulong[ 3 ]; // 元パーティ

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
	/// </summary>
	public static MMQuestConfirm Instance = null;

	//------------------------------------------------------------
	//
	//------------------------------------------------------------
	private	void Awake()
	{
		Instance = this;
	}

	//------------------------------------------------------------
	//------------------------------------------------------------
	private	void OnDestroy()
	{
		// Releases the limited-skill page before dropping the static reference.
		m_SkillPage_Limit.Release();
		Instance = null;
	}


	//------------------------------------------------------------
	//------------------------------------------------------------
	protected override void Start ()
	{
		base.Start();

		// 縦長機種対応
		if( SystemUtility.is_iPhone5_Display() == true )
		{
			SystemUtility.MovePos_Y( transform, -88.0f );

			SystemUtility.SetPos_Y( m_BtnGoQuestTrans, -302.0f );
			SystemUtility.SetPos_Y( m_BtnChallengeTrans, -302.0f );
			SystemUtility.SetPos_Y( m_SortBtnTrans, 417.28f );

			for( int i = 0;i < m_Trans_UnitIcons.Length;i++ )
			{
				SystemUtility.SetPos_Y( m_Trans_UnitIcons[i], 27.0f );
			}
			SystemUtility.SetScal_Y( m_BgTrans, 525.0f );

			SystemUtility.SetPos_Y( m_Trans_Arrow_Root, 235.0f );
			SystemUtility.SetPos_Y( m_Trans_PageUI_Root, 142.0f );
			SystemUtility.SetPos_Y( m_Trans_Label_Party, 137.46f );
			SystemUtility.SetPos_Y( m_Trans_Label_Number, 141.46f );

			BoxCollider	bc = gameObject.GetComponent<BoxCollider>();
			if( bc != null )
			{
				Vector3	bv = bc.center;
				bv.y = 260.0f;
				bc.center = bv;
			}

			SystemUtility.MovePos_Y( m_Banner.gameObject.transform, 88.0f );

		}
	}


	//------------------------------------------------------------
	//------------------------------------------------------------
	public override void Reset ()
	{
		base.Reset();
		// Back mode defaults to helper selection; mode 0 switches it to the top menu for
		// event-helper quests.
		m_MyMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM;
		m_BackMode = UIMainMenu.MENU_MODE.SELECT_HELPER;
		m_TitleKey = "MT_QUEST_CONFIRM";
		m_UnderMessageKey = "MS_QUEST_CONFIRM";
		m_HelpKey = "MH_QUEST_CONFIRM";	

		MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color		= Color.white;
		MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color	= Color.white;

		// Resets the page selector and clears the selected panel and the limited-skill request, so
		// a reopened menu starts with no pending input.
		m_MultiPartySelector.Init();
		m_SelectedPanel = null;

		m_IsClickLSDetail	= false;
		m_DetailUnitNo		= 0;

		// ダイアログクローズ
		m_dialog = null;
	}

	//------------------------------------------------------------
	//------------------------------------------------------------
	protected void Update ()
	{
		if( BaseUpdate() == false ) return;
		
		// パーティ編成可能か
		if( m_Mode == 100 && m_LeaderChange == true )
		{
			m_MultiPartySelector.enabled = true;
		}
		else
		{
			m_MultiPartySelector.enabled = false;
		}

		switch( m_Mode ){
		// ------------------------------------------------------------
		case 0:
			{
				// When returning from the party list with this flag set, the flag is consumed and
				// the previous unit sort is restored.
				if( MMUnitPartyList.QUEST_CONFIRM_MODE_6 == true )
				{
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					MMUnitPartyList.mb_SelectEmptyMember	= false;			// 空き絵枠をタップ　→　選択黒マスク
					ClientData.UnitSortCurType( );		// 前回のソートを再現
				}

				// リーダー変更不可のクエストかどうか
				m_LeaderChange = !MainMenu.m_SelectedQuest.GetOpenTypeInclude( 14 );
				if( m_LeaderChange == false && m_PartyChangeUI != null )
				{
					for( int i = 0; i < m_PartyChangeUI.Length; ++i )
					{
						m_PartyChangeUI[i].SetActiveRecursively( false );
					}
				}
				
				// イベントヘルパー？
				m_IsEventHelper = ( MainMenu.m_SelectedQuest != null && (0 < MainMenu.m_SelectedQuest.h_id));
				m_BackMode = m_IsEventHelper ? UIMainMenu.MENU_MODE.RE_TOP : UIMainMenu.MENU_MODE.SELECT_HELPER;

				// Queues unit and accessory icons for the party and helpers; mode 1 waits for the
				// loading to finish before Setting reads them.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPartyAndHelpers();
				Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPartyAndHelpers();
				m_Mode++;
				break;
			}

		// ------------------------------------------------------------
		case 1:
			{
				if( !Singleton<IconAssetBundleManager>.Instance.IsLoading() )
				{
					Setting();
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 2:
			{
				// Waits until no other menu is still closing before opening this one.
				if( UIMenuCtrl.m_CloseMenuCount == 0 )
				{
					m_MultiPartySelector.PageIN();

					MMQuest.QuestGroupParam v_group_param = MMQuest.GetQuestGroupParam();
					m_Banner.spriteName = v_group_param.banner_bg_texture;
					UIUtil.SetQuestBannerAtlas( ref m_Banner );

					Open();
					// During the tutorial the tabs are disabled, and back is also disabled unless
					// it leads to helper selection.
					if ( !ClientData.IsTutorialCompleat() )
					{
						MainMenu.Instance.SetTabActive( false );
						if( m_BackMode != UIMainMenu.MENU_MODE.SELECT_HELPER )
						{
							MainMenu.BackEnable( false );
						}
					}
					MainMenu.Instance.mb_ChangeEnable = true;

					m_SkillPage_Limit.UpdateButtonActive( m_UnitPanels.Length );

					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 3:
			{
				// openRequest false means the open transition has finished, so input can be
				// enabled.
				if( openRequest == false )
				{
					m_MultiPartySelector.FunctionActive();

					// Arriving at an event-helper quest straight from quest selection shows the
					// helper message once before input is accepted.
					if( m_IsEventHelper && MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_QUEST)
					{
						UIBase.PlaySE_SELECT();
						m_dialog = Dialog.Open1B( "DLG_EVENT_HELPER_MESSAGE", "BTN_OK", true );
						m_Mode = 500;
					}
					else
					{
						menuActive = true;
						m_Mode = 100;
					}
				}
				break;
			}
		// ------------------------------------------------------------
		// goto quest
		case 200:
			{
				// Mode 200 starts the departure sequence triggered by the "Button" tap in mode
				// 100.
				ClientData.m_SelectedQuest = MainMenu.m_SelectedQuest;

				// 報酬クエストだったら・・・
				UtilQuest.QuestActiveCheckUpdate( true );
				// Each attribute from 1 to 5 turns on exactly one bonus flag after all five are
				// cleared; for example attribute 3 leaves only m_DoubleExp true, and any other
				// value leaves every flag false.
				int a_QuestAttr = UtilQuest.GetQuestAttribute( MainMenu.m_SelectedQuest.id );

				ClientData.m_StaminaHalf	= false;
				ClientData.m_DoubleMoney	= false;
				ClientData.m_DoubleExp		= false;
				ClientData.m_DoubleSoul		= false;
				ClientData.m_DoubleDrop		= false;
				
				switch( a_QuestAttr )
				{
					case 1:	ClientData.m_StaminaHalf	= true;	break;
					case 2:	ClientData.m_DoubleMoney	= true;	break;
					case 3:	ClientData.m_DoubleExp		= true;	break;
					case 4:	ClientData.m_DoubleSoul		= true;	break;
					case 5:	ClientData.m_DoubleDrop		= true;	break;
				}

				// ここでクエスト階層のIndexを0に戻しておく
				ClientData.QuestHierarchyClear();
				// クエスト階層カウントをデフォルト値に戻す
				SaveDataManager.ClearQuestHierarchyCount();
				// クエストレベルデータ取得
				Singleton<ComManager>.Instance.GetLevelDataMaster( MainMenu.m_SelectedQuest.id, false );
				m_Mode++;
				break;
			}
		// ------------------------------------------------------------
		case 201:
			{
					// Waits for the level data request before counting the map event and building
					// the battle party.
					if( ComManager.IsEnd() )
					{
						if( ClientData.m_QuestGroupType == ClientData.eQuestGroup.MAPEVENT_MASTER ){
						ClientData.MapEventCountUp(ClientData.m_MapEventID);
					}	
					// ここでメンバーをまとめる
					ClientData.CreateBattleParty();
					// 選択エリア、選択クエストの情報をQuestTableの中に入れる
					ClientData.SetupChooseQuest();
					MainMenu.Instance.DisplayHeader();
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 202:
			{
				// Checks the return code of the finished communication: RCODE_0 starts the fade to
				// the quest, and anything else shows DLG_QNA and, in mode 203, returns to the area
				// menu.
				if( ComManager.IsEnd() )
				{
					if( ComManager.GetReturnCode() == ComManager.ENUM_RETURN_CODE.RCODE_0 )
					{
						// Instance.fadeObject に対する設定処理が１フレーム必要
						Singleton<ResidentManager>.Instance.FadeOut( GlobalDefines.FadeTime_ToQuest, false );
						m_Mode = 300;
					}
					else
					{
						m_dialog = Dialog.Open1B( "DLG_QNA", "BTN_OK", true );
						m_Mode = 203;
					}
				}
				break;
			}
		// ------------------------------------------------------------
		case 203:
			{
				// Any button on the error dialog leaves for the area menu.
				if ( m_dialog.button != Dialog.eButton.NONE )
				{
					MainMenu.Instance.AreaMenuSwitch();
					WaitClose();
				}
				break;
			}	
		// ------------------------------------------------------------
		// イベントヘルパー入力確認フェーズ
		case 500:
			{
				// Mode 500 returns to idle once the helper message reaches PASSING, or at once if
				// no dialog is open.
				if( m_dialog != null )
				{
					// 確認ダイアログ終了
					if ( m_dialog.dmode == Dialog.eDMODE.PASSING )
					{
						m_dialog = null;
						menuActive = true;
						m_Mode = 100;
						ResetButton();
					}
				}
				else
				{
					menuActive = true;
					m_Mode = 100;
				}
				break;
			}
		// ------------------------------------------------------------
		case 600:
			{
				// Shown after refusing a leader swap: once the dialog passes, the unit menu
				// buttons are re-enabled and control returns to mode 101 with the unit menu still
				// open.
				if( m_dialog.dmode == Dialog.eDMODE.PASSING )
				{
					m_dialog = null;
					m_Mode = 101;
					MainMenu.Instance.m_DialogUnitMenu.Reset();
					MainMenu.Instance.m_DialogUnitMenu.m_SelectButtonScale.enabled	= true;
					MainMenu.Instance.m_DialogUnitMenu.m_DetailButtonScale.enabled	= true;
					MainMenu.Instance.m_DialogUnitMenu.m_CloseButtonScale.enabled	= true;
				}
				break;
			}
		// ------------------------------------------------------------
		case 700:
			{
				// Waits for the selector to report the page change, then lets it finish before
				// returning to idle.
				if( m_MultiPartySelector.IsPartyChange() == true )
				{
					m_MultiPartySelector.ChangeEnd();
					m_Mode = 100;
				}
				break;
			}

		// リミテッドスキル詳細ダイアログの終了待ち
		case 11000:
			{
				// A missing dialog or any pressed button ends the limited-skill detail, and the
				// click flag is cleared so it does not reopen.
				if( m_dialog == null || ( m_dialog.button != Dialog.eButton.NONE ) )
				{
					m_dialog = null;
					m_IsClickLSDetail = false;
					m_Mode = 100;
				}
				break;
			}
		// ------------------------------------------------------------
		case 100:
			{
				// ユニットが選択されているか
				if( isClick )
				{
					// ページ転送処理が終わる前はクリック無効
					if( m_MultiPartySelector.enableInput == true )
					{
						// A tap on a unit panel maps the icon name to a slot; an unknown name
						// falls back to slot 0.
						UnitPanel unitPanel = lastHitGO.GetComponent<UnitPanel>();
						if( null != unitPanel )
						{
							switch( lastHitObjName )
							{
							case "unitIcon_01":	m_SelectNo = 0;	break;
							case "unitIcon_02":	m_SelectNo = 1;	break;
							case "unitIcon_03":	m_SelectNo = 2;	break;
							case "unitIcon_04":	m_SelectNo = 3;	break;
							default:			m_SelectNo = 0; break;
							}
							
							// 4番目はヘルパのはず
							if( m_IsEventHelper && m_SelectNo == 3 )
							{
								UIBase.PlaySE_SELECT();
								m_dialog = Dialog.Open1B( "DLG_EVENT_HELPER_MESSAGE", "BTN_OK", true );
								m_Mode = 500;
							}
							else
							{
								// Opens the unit menu with the change button grayed out when the
								// unit is the leader of a leader-locked quest; mode 101 then
								// handles the menu buttons.
								ClientData.SortUnit( ClientData.m_UnitSortKind );
								MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
								MainMenu.Instance.m_DialogUnitMenu.Open( unitPanel.unit );
								MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get( "DIALOG_CHANGE" );
								// リーダー変更不可＋リーダーなら拒否
								if( !m_LeaderChange && unitPanel.unit.IsLeader() )
								{
									MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color		= Color.gray;
									MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color		= Color.gray;
								}
								else
								{
									MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color		= Color.white;
									MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color	= Color.white;
								}
								m_SelectedPanel = unitPanel;
								m_Mode = 101;
							}
						}
						else if( lastHitObjName == "Button" )
						{
							UIBase.PlaySE_OK();
							m_Mode = 200;
						}
						// The sort button advances the page cyclically; with six pages, index 5
						// wraps to 0. The old page plays "UI_out", and mode 800 holds input until
						// the new page's in animation ends.
						if( lastHitObjName == "Button_sort" && m_OutAnimationObject == null && m_InAnimationObject == null )
						{
							int index = m_NowInfomationPage;
							m_NowInfomationPage++;
							if( m_InfomationPages.Length <= m_NowInfomationPage )
							{
								m_NowInfomationPage = 0;
							}
							m_PageLabel.text = GameText.Get( m_PageLabelNames[ m_NowInfomationPage ] );
							
							//前に再生しているアニメーションがあったら元の状態に戻して新たに再生する
							if ( m_OutAnimationObject != null )
							{
								m_OutAnimationObject.SetActiveRecursively( false );
								m_OutAnimationObject = null;
							}

							if ( m_InfomationPages != null )
							{
								for( int i = 0; i < m_InfomationPages.Length; ++i )
								{
									if( i == index )
									{
										m_InfomationPages[i].animation.Play( "UI_out" );
										m_OutAnimationObject = m_InfomationPages[i];
									}
								}
							}
							UIBase.PlaySE_SELECT();
							m_Mode = 800;
						}
						// The challenge button jumps to page 5 unless it is already shown; the
						// select sound plays in both cases, and the mode changes only when the
						// page actually changes.
						if( lastHitObjName == "Button_challenge" && m_OutAnimationObject == null && m_InAnimationObject == null )
						{
							if( m_NowInfomationPage != 5 )
							{
								int index = m_NowInfomationPage;
								m_NowInfomationPage = 5;
								m_PageLabel.text = GameText.Get( m_PageLabelNames[ m_NowInfomationPage ] );
							
								//前に再生しているアニメーションがあったら元の状態に戻して新たに再生する
								if ( m_OutAnimationObject != null )
								{
									m_OutAnimationObject.SetActiveRecursively( false );
									m_OutAnimationObject = null;
								}

								if ( m_InfomationPages != null )
								{
									for( int i = 0; i < m_InfomationPages.Length; ++i )
									{
										if( i == index )
										{
											m_InfomationPages[i].animation.Play( "UI_out" );
											m_OutAnimationObject = m_InfomationPages[i];
										}
									}
								}
								m_Mode = 800;
							}
							UIBase.PlaySE_SELECT();
						}
						// Clears the consumed click so it is not handled again next frame.
						ResetButton();
					}
					else
					{
						ResetButton();
					}
				}
				// ユニットが長押しされているか
				else if( isLongPress )
				{
					// ページ転送処理が終わる前はクリック無効
					if( m_MultiPartySelector.enableInput == true )
					{
						// A long press is ignored while a dialog collider is active; otherwise it
						// opens the unit detail for the pressed panel and waits in mode 102.
						if( ( Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true ) )
						{
							ResetButton();
						}
						else
						{
							if( null != longPressButton )
							{
								UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>();
								if( null != unitPanel )
								{
									MMUnitDetail.SetUnitData( unitPanel.unit );
									parentUI.SendMessage( "UnitDetail" );
									mb_ReturnUnitDetail = true;
								}
							}
							ResetButton();
							m_Mode = 102;
						}
					}
					else
					{
						ResetButton();
					}
				}
				// 閉じるボタン押下か
				else if( closeRequest )
				{
					// Unless the menu is leaving for the party list or unit detail, a changed
					// formation is sent first, and the close is completed from mode 102 after the
					// send ends.
					if( !MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_PARTY_LIST ) && 
						!MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_DETAIL ) )
					{
						if ( IsChangedParty() == true )
						{
							StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );
							m_Mode = 102;	// パーティ送信を待ってから
							break;
						}
					}

					// スライダー終了
					m_MultiPartySelector.PageOUT();
					Close(true);
				}
				// プレイヤー自身の選択
				else if( m_MultiPartySelector.IsPartyChange() == true )
				{
					UpdateStatus();
					m_Mode = 700;
				}
				// スキル詳細表示
				else if( m_IsClickLSDetail == true )
				{
					// Reads the unit from the selector's current party, so the detail matches the
					// page being shown.
					List<ClientData.UnitParty>	a_party = m_MultiPartySelector.GetUnitParty();
					m_dialog = DialogLimitSkillDetail.Open( a_party[ m_DetailUnitNo ].unit.limitSkill );
					m_Mode = 11000;
				}
				// TOPログイン確認チェック
				else if( MainMenu.Instance.UpdateLoginReset() == false )
				{
					// 戻り時のクエストリフレッシュ
					MainMenu.Instance.UpdateQuestListReset();
				}
				break;
			}
		// ------------------------------------------------------------
		case 101:
			{
				// Unit menu open: the change, detail and close buttons are handled here.
				if( MainMenu.Instance.m_DialogUnitMenu.isClick )
				{
					if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav" )
					{
						// リーダー&リーダー変更不可の場合処理を止める
						if ( ( MainMenu.Instance.m_DialogUnitMenu.m_UnitPanels.unit.IsLeader() == true ) &&
							( m_LeaderChange == false ) )
						{
							Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
							m_dialog = Dialog.Open1B( "DLG_LEADER_NOT_CHANGE", "BTN_OK", false );
							MainMenu.Instance.m_DialogUnitMenu.Reset();
							MainMenu.Instance.m_DialogUnitMenu.m_SelectButtonScale.enabled	= false;
							MainMenu.Instance.m_DialogUnitMenu.m_DetailButtonScale.enabled	= false;
							MainMenu.Instance.m_DialogUnitMenu.m_CloseButtonScale.enabled	= false;
							m_Mode = 600;
							break;
						}

						// ヘルパーならヘルパーリストへ行く
						if ( MainMenu.Instance.m_DialogUnitMenu.m_UnitPanels.unit.isHelper == true )
						{
							// クエストヘルパーのとき
							if( MainMenu.Instance.ClickMenuTitle_Back() == true )
							{
								if ( IsChangedParty() )
								{
									StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
								}
								m_Mode = 102;
							}
						}
						else
						{
							// パーティに入れる
							ClientData.SortUnit( ClientData.m_UnitSortKind );
							MMUnitPartyList.QUEST_CONFIRM_MODE		= true;
							MMUnitPartyList.QUEST_CONFIRM_MODE_6	= false;
							MMUnitPartyList.mb_SelectEmptyMember		= false;			// 空き絵枠をタップ　→　選択黒マスク
							MMUnitPartyList.mb_ChoiceLeader			= m_LeaderChange;
							MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.UNIT_PARTY_LIST, false );
							m_Mode = 100;
						}
					}
					// ユニット詳細へ
					else if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail" )
					{
						MMUnitDetail.SetUnitData( m_SelectedPanel.unit );
						parentUI.SendMessage( "UnitDetail" );
						mb_ReturnUnitDetail = true;
						m_Mode = 102;
					}
					else if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close" )
					{
						m_Mode = 100;
						Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
					}
					// The unit menu is closed and reset whenever a button moved the mode away from
					// 101.
					if( m_Mode != 101 )
					{
						MainMenu.Instance.m_DialogUnitMenu.Close();
						MainMenu.Instance.m_DialogUnitMenu.Reset();
					}
				}
				// 閉じるボタン押下か
				else if( closeRequest )
				{
					if( !MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_PARTY_LIST ) && 
						!MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_DETAIL ) &&
						IsChangedParty() == true )
					{
						StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );
						m_Mode = 102;	// パーティ送信を待ってから
					}
					else
					{
						// スライダー終了
						m_MultiPartySelector.PageOUT();
						Close(true);
					}
				}
				ResetButton();
				break;
			}
		// ------------------------------------------------------------
		// パーティ送信の待機
		case 102:
			{
				// Waits for both a close request and the end of any formation send before closing,
				// so the menu is not closed while the send is still running.
				if( closeRequest && ComManager.IsEnd() )
				{
					m_MultiPartySelector.PageOUT();
					Close(true);
				}
				break;
			}
		// ------------------------------------------------------------
		// 閉じて次画面へイベント
		case 300:
			{
				// After the fade-out, sends the unit formation; modes 301 to 304 each wait for the
				// previous communication to end before starting the next.
				if ( Singleton<ResidentManager>.Instance.isEffectEnd )
				{
					// ユニット配列
					StartCoroutine( Singleton<ComManager>.Instance.FormUnits() );
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 301:
			{
				if ( ComManager.IsEnd() )
				{
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 302:
			{
				if ( ComManager.IsEnd() )
				{
					// エリアNew削除
					if ( ClientData.m_IsEditAreaNewFlag )
					{
						StartCoroutine( Singleton<ComManager>.Instance.SendAreaNewFlag() );
						ClientData.m_IsEditAreaNewFlag = false;
					}
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 303:
			{
				if ( ComManager.IsEnd() )
				{
					// フィールドNew削除
					if ( ClientData.m_IsEditFieldNewFlag )
					{
						StartCoroutine( Singleton<ComManager>.Instance.SendFieldNewFlag() );
						ClientData.m_IsEditFieldNewFlag = false;
					}
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 304:
			{
				if ( ComManager.IsEnd() )
				{
					m_Mode++;
				}
				break;
			}
		// ------------------------------------------------------------
		case 305:
			{
				// After the fade effect has ended, marks the player as battling, restores player
				// data, clears the quest's new flag and the hierarchy, and switches to the game
				// scene.
				if ( Singleton<ResidentManager>.Instance.isEffectEnd )
				{
					// クエストバトルフラグ
					ClientData.m_Battling = true;

					// 覚えてたキャラデータに戻してあげる
					PlayerData.StartInit();

					// 新クエストフラグ書き換え
					ClientData.SetQuestNewFlag( MainMenu.m_SelectedQuest.flag_no, false );
					ClientData.QuestHierarchyClear();

					ClientData.m_LastGetEnemyInfo = null;

					SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.MAIN_GAME, false );
				}
				break;
			}
		// ------------------------------------------------------------
		case 400:
			{
				// Any button on this dialog forces a back navigation and closes the menu.
				if ( m_dialog.button != Dialog.eButton.NONE )
				{
					MainMenu.m_ForceBack = true;
					WaitClose();
				}
				break;
			}
		}

		// アニメーションが終わったら次のアニメーションに移行する
		if ( m_OutAnimationObject != null &&
			 m_OutAnimationObject.animation.isPlaying == false )
		{
			m_OutAnimationObject.SetActiveRecursively( false );
			m_OutAnimationObject = null;
			m_InAnimationObject = m_InfomationPages[ m_NowInfomationPage ];
			m_InAnimationObject.SetActiveRecursively( true );
			m_InAnimationObject.animation.Play( "UI_in" );
			m_SkillPage_Limit.UpdateButtonActive( m_UnitPanels.Length );

			//クリアフラグが立っているかどうかを見てスプライトを再描画するかどうか決める
			if ( m_InAnimationObject.name == "Challenge" )
			{
				if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0 ) == false )
				{
					m_ClearSprite_Bronz.gameObject.SetActive( false );
				}
				if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1 ) == false )
				{
					m_ClearSprite_Silver.gameObject.SetActive( false );
				}
				if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2 ) == false )
				{
					m_ClearSprite_Gold.gameObject.SetActive( false );
				}
			}
		}
		// Once the in animation ends, a page change started in mode 800 releases input back to
		// mode 100.
		if ( m_InAnimationObject != null &&
			 m_InAnimationObject.animation.isPlaying == false )
		{
			m_InAnimationObject = null;
			if ( m_Mode == 800 )
			{
				m_Mode = 100;
			}
		}
	}

	//==================================================1==========
	//
	//============================================================
	public void Setting()
	{
		// Rebuilds ClientData.m_UnitParty from the helper data before any slot is read, so the
		// panels show the current party plus the helper.
		ClientData.CreateUnitPartyFromUnitList( MainMenu.m_HelperData );

		// ラベルを設定する
		var label_array = transform.GetComponentsInChildren<UILabel>();
		for( int i = 0; i < label_array.Length; ++i )
		{
			// Label_questName receives the parent area's name and Label_areaName the quest's name.
			if( label_array[i].name == "Label_questName" )
			{
				label_array[i].text = ClientData.GetQuestAreaName( MainMenu.m_SelectedQuest.parent_area_id );
			}
			else if( label_array[i].name == "Label_areaName" )
			{
				label_array[i].text = MainMenu.m_SelectedQuest.name;
			}
			else if( label_array[i].name == "Label_friendKind" )
			{
				// The helper label is empty when there is no helper data, and otherwise shows
				// friend or helper depending on the friend flag.
				if( MainMenu.m_HelperData == null )
				{
					label_array[i].text = "";
				}
				else if( MainMenu.m_HelperData.friend == true )
				{
					label_array[i].text = GameText.Get( "MML_FRIEND" );
				}
				else
				{
					label_array[i].text = GameText.Get( "MML_HELPER" );
				}
			}
		}

		// ユニットパーティ情報
		if ( ClientData.m_UnitParty != null ) {
			// パーティ
			string outName = null, outText = null;
			for( int i = 0; i < m_UnitPanels.Length; ++i )
			{
				if ( null != ClientData.m_UnitParty[i] ) {
					// Filled slot: the panel routes tap and long-press messages named "Unit" and
					// "UnitLong" back to this object, and the skill names and descriptions fill
					// the labels of the same slot.
					m_UnitPanels[i].Setup( ClientData.m_UnitParty[i].unit, -1, false, false, false, UnitPanel.FUNC.DETAIL );
					m_UnitPanels[i].ReadyButton( i, "Unit", gameObject, "UnitLong", gameObject );
					m_UnitPanels[i].unit.GetPartySkillNameDesc( ref outName, ref outText );
					m_PartySkill[i].text = outName;
					m_PartySkillDesc[i].text = outText;
					m_UnitPanels[i].unit.GetActiveSkillNameDesc( ref outName, ref outText );
					m_ActiveSkill[i].text = outName;
					m_ActiveSkillDesc[i].text = outText;

					// 消費ソウル
					int a_sUse_soul = m_UnitPanels[i].unit.GetActiveSkillSoul();
					// A soul cost of 0 shows a blank; otherwise, for example, 12 becomes "(" plus
					// the SKILL_SOUL text plus "12)".
					if( a_sUse_soul == 0 )
					{
						m_ActiveSkillSoul[i].text = " ";
					}
					else
					{
						m_ActiveSkillSoul[i].text = "(" + GameText.Get( "SKILL_SOUL" ) + a_sUse_soul.ToString() + ")";
					}
				
					// 最後のパネルはヘルパ
					if( i == m_UnitPanels.Length - 1 )
					{
						m_UnitPanels[i].unit.isHelper = true;
					}

					// パネルスキル
					m_UnitPanels[i].unit.GetPanelSkillNameDesc( ref outName, ref outText );
					m_PanelSkill[i].text = outName;
					m_PanelSkillDesc[i].text = outText;

					// リミテッドスキル
					m_UnitPanels[i].unit.GetLimitSkillNameDesc( ref outName, ref outText );
					m_SkillPage_Limit.SetSkillText( i, outName, outText );
				}
				else {
					// An empty slot clears every label to a single space and hides its
					// limited-skill button.
					m_UnitPanels[i].Setup( null, -1, false, false, false, UnitPanel.FUNC.DETAIL );
					m_PartySkill[i].text = " ";
					m_PartySkillDesc[i].text = " ";
					m_ActiveSkill[i].text = " ";
					m_ActiveSkillDesc[i].text = " ";
					m_ActiveSkillSoul[i].text = " ";
					m_PanelSkill[i].text = " ";
					m_PanelSkillDesc[i].text = " ";
					m_SkillPage_Limit.SetSkillText( i, " ", " " );
					m_SkillPage_Limit.HideButton( i );
				}
			}

			// 総合HP・回復力
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP( ref ClientData.m_UnitParty, 4 );
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover( ref ClientData.m_UnitParty, 4 );
			// 攻撃力
			int[] StrList = ClientData.GetPartyClassAttack( ClientData.m_UnitParty, 4 );
			m_LabelTotalStrSword.text	= string.Empty + StrList[0];
			m_LabelTotalSpear.text		= string.Empty + StrList[1];
			m_LabelTotalStrBow.text		= string.Empty + StrList[2];
			m_LabelTotalWand.text		= string.Empty + StrList[3];
		}

		// チャレンジ詳細を取ってくる
		if ( MainMenu.m_SelectedQuest.challenge_id_0 != 0 )
		{
			m_LabelChallengeBronz.text = ClientData.GetChallengeMaster( MainMenu.m_SelectedQuest.challenge_id_0 ).text;
		}
		else
		{
			m_LabelChallengeBronz.text = GameText.Get( "COMING_SOON" );
		}
		if ( MainMenu.m_SelectedQuest.challenge_id_1 != 0 )
		{
			m_LabelChallengeSilver.text = ClientData.GetChallengeMaster( MainMenu.m_SelectedQuest.challenge_id_1 ).text;
		}
		else
		{
			m_LabelChallengeSilver.text = GameText.Get( "COMING_SOON" );
		}
		if ( MainMenu.m_SelectedQuest.challenge_id_2 != 0 )
		{
			m_LabelChallengeGold.text = ClientData.GetChallengeMaster( MainMenu.m_SelectedQuest.challenge_id_2 ).text;
		}
		else
		{
			m_LabelChallengeGold.text = GameText.Get( "COMING_SOON" );
		}

		// 説明ページ
		m_PageLabel.text = GameText.Get( m_PageLabelNames[ m_NowInfomationPage ] );
		// Only the current page is activated, with the same clear-sprite check as after a page
		// animation; every other page is deactivated.
		if ( m_InfomationPages != null )
		{
			for( int i = 0; i < m_InfomationPages.Length; ++i )
			{
				if( i == m_NowInfomationPage )
				{
					m_InfomationPages[i].SetActiveRecursively( true );
				
					//クリアフラグが立っているかどうかを見てスプライトを再描画するかどうか決める
					if ( m_InfomationPages[i].name == "Challenge" )
					{
						if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0 ) == false )
						{
							m_ClearSprite_Bronz.gameObject.SetActive( false );
						}
						if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1 ) == false )
						{
							m_ClearSprite_Silver.gameObject.SetActive( false );
						}
						if ( ClientData.m_PlayerLogin.GetQuesutChallengeFlag( MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2 ) == false )
						{
							m_ClearSprite_Gold.gameObject.SetActive( false );
						}
					}
				}
				else
				{
					m_InfomationPages[i].SetActiveRecursively( false );
				}
			}
		}

		// 編成ユニット、横持ち複数パーティ構成対応(スキルへの変換を必要としないのでここ)
		if( mb_ReturnUnitDetail == false )
		{
			// 表示メンバーを保存する
			StockOriginalMember();
		}
		mb_ReturnUnitDetail = false;
	}

	//------------------------------------------------------------
	// 選択されたユニットと、元のユニットを比較
	//------------------------------------------------------------
	public bool IsChangedParty()
	{
		// Compares the first three panels with the snapshot. For example, a snapshot of {a, b, c}
		// with slot 1 now holding d returns true. A panel without a unit is skipped, so the party
		// number check is reached only through a slot that has a unit.
		for( int i = 0;i < m_Original.Length;i++ )
		{
			if( m_UnitPanels[i] != null )
			{
				if( m_UnitPanels[i].unit != null )
				{
					if( m_UnitPanels[i].unit.instance_id != m_Original[i] || ClientData.m_PartyInfo.ActivePartyNum() != m_PartyNum )
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	//------------------------------------------------------
	// 編成前のユニットIDを保持する
	//------------------------------------------------------
	private void StockOriginalMember()
	{
		// Records each of the three slots' instance ids, using 0 for empty slots, and the active
		// party number, for later use by IsChangedParty.
		for( int i = 0;i < m_Original.Length;i++ )
		{
			if( ClientData.m_UnitParty[i] != null && ClientData.m_UnitParty[i].unit != null )
			{
				m_Original[i] = ClientData.m_UnitParty[i].unit.instance_id;
			}
			else
			{
				m_Original[i] = 0;
			}
		}

		m_PartyNum = ClientData.m_PartyInfo.ActivePartyNum();
	}

	//------------------------------------------------------------
	//------------------------------------------------------------
	public void SetPartyMember( MasterDataRTD.UnitData unit )
	{
		// 入っていたユニットを外す
		if( m_UnitPanels[ m_SelectNo ].unit != null )
		{
			MasterDataRTD.UnitData outUnit = m_UnitPanels[ m_SelectNo ].unit;
			ulong id = unit.instance_id;
			int panelNo = ClientData.m_PartyInfo.GetActivePartyMemberID( id );

			if( panelNo >= 0 && panelNo < 3 )
			{
				m_UnitPanels[ panelNo ].Setup( outUnit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG );
			}
		}

		// 中身を入れ替える
		m_UnitPanels[ m_SelectNo ].Setup( unit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG );
		// Records the new member in the active party and rebuilds the unit party list.
		ClientData.m_PartyInfo.SetActivePartyMember( m_SelectNo, unit.instance_id );
		ClientData.UpdateUnitParty();

	}
	//------------------------------------------------------
	//------------------------------------------------------
	private void ShowUnitParty()
	{
		string name = string.Empty;
		for( int i = 0; i < m_UnitPanels.Length; ++i )
		{
			if( null != m_UnitPanels[i] ) {
				name = m_UnitPanels[i].unit.master.name;
			}
			else {
				name = "None";
			}
		}
	}

	//------------------------------------------------------------
	//------------------------------------------------------------
	private void UpdateStatus()
	{
		// Recomputes the totals from ClientData.m_UnitParty, replays the stats and page animations
		// (the page animation is skipped on page 5), then refreshes the skills from the selector's
		// party.
		List<ClientData.UnitParty> tmpUnitpartyList = ClientData.m_UnitParty;
		if( null != tmpUnitpartyList ) {
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP( ref tmpUnitpartyList, 4 );
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover( ref tmpUnitpartyList, 4 );
			// 攻撃力
			int[] StrList = ClientData.GetPartyClassAttack( tmpUnitpartyList, 4 );
			m_LabelTotalStrSword.text	= string.Empty + StrList[0];
			m_LabelTotalSpear.text		= string.Empty + StrList[1];
			m_LabelTotalStrBow.text		= string.Empty + StrList[2];
			m_LabelTotalWand.text		= string.Empty + StrList[3];

			//アニメーションを再生する
			m_LabelTotalHP.transform.parent.animation.Play();
			if ( m_NowInfomationPage != 5 )
			{
				m_InfomationPages[ m_NowInfomationPage ].animation.Play( "party_select_in" );
			}
			UpdateSkill();

			// SEを再生する
			UIBase.PlaySE_SELECT();
		}
	}

	//------------------------------------------------------------
	// 編成ユニット、横持ち複数パーティ構成対応
	//------------------------------------------------------------
	private void UpdateSkill()
	{
		// Reads the selector's current party, so the skills follow the page being viewed; each
		// entry must exist for every panel index.
		List<ClientData.UnitParty> tmpUnitpartyList = m_MultiPartySelector.GetUnitParty();
		if( null != tmpUnitpartyList ) {
			for( int i = 0; i < m_UnitPanels.Length; ++i )
			{
				// null対応
				if( null == tmpUnitpartyList[i].unit )
				{
					m_PartySkill[i].text = " ";
					m_PartySkillDesc[i].text = " ";
					m_ActiveSkill[i].text = " ";
					m_ActiveSkillDesc[i].text = " ";
					m_ActiveSkillSoul[i].text = " ";
					m_PanelSkill[i].text = " ";
					m_PanelSkillDesc[i].text = " ";
					m_SkillPage_Limit.SetSkillText( i, " ", " " );
					m_SkillPage_Limit.HideButton( i );
				}
				else if( null != m_PartySkill[i] ) {
					string outName = null, outText = null;
					tmpUnitpartyList[i].unit.GetPartySkillNameDesc( ref outName, ref outText );
					m_PartySkill[i].text = outName;
					m_PartySkillDesc[i].text = outText;
					tmpUnitpartyList[i].unit.GetActiveSkillNameDesc( ref outName, ref outText );
					m_ActiveSkill[i].text = outName;
					m_ActiveSkillDesc[i].text = outText;

					// 消費ソウル
					int a_sUse_soul = tmpUnitpartyList[i].unit.GetActiveSkillSoul();
					if( a_sUse_soul == 0 )
					{
						m_ActiveSkillSoul[i].text = " ";
					}
					else
					{
						m_ActiveSkillSoul[i].text = "(" + GameText.Get( "SKILL_SOUL" ) + a_sUse_soul.ToString() + ")";
					}

					// パネルスキル
					tmpUnitpartyList[i].unit.GetPanelSkillNameDesc( ref outName, ref outText );
					m_PanelSkill[i].text = outName;
					m_PanelSkillDesc[i].text = outText;

					// リミテッドスキル
					tmpUnitpartyList[i].unit.GetLimitSkillNameDesc( ref outName, ref outText );
					m_SkillPage_Limit.SetSkillText( i, outName, outText );
				}
			}
		}
	}

	//------------------------------------------------------------
	//------------------------------------------------------------
	private void OpenLimitSkillDetail1(){
		// One handler per slot, mapping to indices 0 to 3; each only records the request, which
		// mode 100 turns into a dialog on the next idle frame.
		OpenLimitSkillDetail( 0 );
	}
	private void OpenLimitSkillDetail2(){
		OpenLimitSkillDetail( 1 );
	}
	private void OpenLimitSkillDetail3(){
		OpenLimitSkillDetail( 2 );
	}
	private void OpenLimitSkillDetail4(){
		OpenLimitSkillDetail( 3 );
	}
	private void OpenLimitSkillDetail( int unitNo ){
		m_DetailUnitNo		= unitNo;
		m_IsClickLSDetail	= true;
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
	}
}
