/*
 * Runs the world map menu as a state machine over m_Mode using the named constants. INITIALIZE
 * picks a world if none is set, sets up the map with OnFieldIcon as its icon handler, and decides
 * whether the world-change button applies. OPEN_MAP chooses zoom, icon and cloud effects from the
 * screen the player came from. WAIT_ANIMATION waits for them, then starts tutorial guidance or a
 * pending quest-clear talk. The icon handlers and OnWorldChange act only in WAIT_INPUT: they start
 * an effect and set the next mode, and Update completes the transition once the effects end.
 */
using UnityEngine;

/// <summary>
/// ワールドマップ
/// </summary>
public class MMWorldMap : UIMenuCtrl
{
	//=========================================================================
	// 定数
	//=========================================================================
	private const int INITIALIZE 		= 0;
	/// <summary>
	/// The values from INITIALIZE through WAIT_INPUT are consecutive, because Update advances from
	/// one to the next with m_Mode++; TUTORIAL_MESSAGE stands apart at 20.
	/// </summary>
	private const int OPEN_MAP   		= 1;
	private const int WAIT_ANIMATION	= 2;
	private const int WAIT_INPUT		= 3;
	private const int WAIT_QUESTCLEARTALK= 4;
	private const int TO_FIELDMAP		= 5;
	private const int TO_EVENTLIST		= 6;
	private const int TO_MENU			= 7;
	private const int TO_NEXTWORLD		= 8;
	private const int END        		= 9;
	
	private const int TUTORIAL_MESSAGE	= 20;
	
	
	//ワールドマップを切り替え時ボタン用スプライト参照
	[SerializeField]
	private UISprite m_WorldButtonSprite;
	//ボタン入力切り替え用コリジョン参照
	[SerializeField]
	private UnityEngine.Collider m_WorldButtonCollision;
	//シーンを切り替え用クラウド参照
	[SerializeField]
	private UIScreenCloud m_ScreenCloud;
	
	//ワールドを変更するかどうか
	private bool m_IsChangeWorld = false;
	//ワールド切り替えが有効かどうか
	private bool m_EnableWorldButton = false;
	
	//強制更新を行うかどうか
	private bool m_ForceUpdate = false;
	
	//動作を保留するダイアログ
	Dialog m_Dialog;
	
	//=========================================================================
	// パラメータ
	//=========================================================================
	
	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		
		// この画面のデータ
		m_MyMode        = UIMainMenu.MENU_MODE.WORLD_MAP;
		m_BackMode      = UIMainMenu.MENU_MODE.WORLD_MAP;
		m_TitleKey      = "MT_WORLD_MAP";
		m_UnderMessageKey      = "MS_WORLD_MAP";
		m_HelpKey       = "MH_WORLD_MAP";
		
		//SE用フラグ
		m_EnableChangeMenuSE = false;
	}
	
	//ローカルリセット
	private void LocalReset()
	{
		//クエストワールドが未設定の場合はアクティブリストから最初のワールドで設定する
		if ( ClientData.m_QuestWorldID == 0 &&
            UtilQuest.m_ActiveWorldList != null && UtilQuest.m_ActiveWorldList.Count > 0 )
		{
			// A world ID of 0 counts as unset and falls back to the first active world.
			ClientData.m_QuestWorldID = UtilQuest.m_ActiveWorldList[0].master.id;
		}
		
		//現在のワールドデータからタイトルを更新する
		MasterDataRTD.QuestWorldMaster worldMaster = ClientData.GetQuestWorldMaster( ClientData.m_QuestWorldID );
		if ( worldMaster != null )
		{
			// The menu title becomes the current world's name when its master is found.
			m_ForceTitle = worldMaster.name;
		}
		
		//前回と同じエリアを向かうリストかどうか
		ClientData.m_useLastEventList = false;
	}
	
	//=========================================================================
	// 更新処理
	//=========================================================================
	
	private void Update()
	{
		if (!BaseUpdate()) return;
		
		switch (m_Mode)
		{
		case INITIALIZE:
			
			//ローカルリセット
			LocalReset();
			
			//開始と同時にワールド情報を設定する
			UIWorldMap.Setup( ClientData.m_QuestWorldID, OnFieldIcon, m_ForceUpdate );
			// The force flag from RequestIconUpdate is used by one setup only.
			m_ForceUpdate = false;
			
			//ボタン情報を更新する
			m_EnableWorldButton = ( UtilQuest.m_ActiveWorldList != null && UtilQuest.m_ActiveWorldList.Count > 1 );
			// The button applies only with more than one active world; the sprite name depends on
			// the world's map texture.
			if ( m_EnableWorldButton == true )
			{
				m_WorldButtonSprite.spriteName = "world_change_02";
				MasterDataRTD.QuestWorldMaster worldMaster = ClientData.GetQuestWorldMaster( ClientData.m_QuestWorldID );
				if ( worldMaster != null && worldMaster.map_texture.Equals( "wm_w_bg_pvr" ) )
				{
					m_WorldButtonSprite.spriteName = "world_change";
				}
			}
			//有効フラグはあとで変更する
			m_WorldButtonSprite.enabled = false;
			// The button stays hidden and unclickable until WAIT_ANIMATION finishes.
			m_WorldButtonCollision.enabled = false;
			
			//処理を進める前に下の画面に他の表示がないかだけ調べる
			m_Mode++;
			break;
			
		case OPEN_MAP:
			// Opening waits until the previous menu has finished closing.
			if(m_CloseMenuCount==(0))
			{
				Open();
				UIWorldMap.SetVisible(true);
				
				//リセットパターンを判定する
				bool flash_flag = false;
				bool icon_flag  = false;
				bool icon_alpha_flag = false;
				bool cloud_fade = false;
				// A world change and a return from the field map both replay the icons and clear
				// the cloud; a return from the field map also zooms out. A return from the event
				// list only restores icon alpha.
				if ( m_IsChangeWorld == true )
				{
					//マップをワールド切り替え時は、光とアイコンのリセットを行う
					icon_flag = true;
					cloud_fade = true;
					
					//ワールドを切り替えた場合はルートは地図外に出して非表示にした状態にしています
					m_IsChangeWorld = false;
				}
				else if ( MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.FIELD_MAP )
				{
					//マップ画面からの復帰では、光を見えるように戻して現在選択中のフィールドマップの位置でズームイン(ズームアウトへ変更)を行う
					flash_flag = true;
					icon_flag = true;
					cloud_fade = true;
				}
				else if ( MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_AREA_EVENT )
				{
					//イベント一覧からの復帰では、ワールドアイコンを非表示に切り替え
					icon_alpha_flag = true;
				}
				else
				{
					//クエストからの復帰では、アイコンのリセットを行う
					icon_flag = true;
					//フィールドアイコン表示が終わっている場合は、フェードアウトを行う。
					//(クエストクリア後などに復帰時にフェードが見えてしまうため)
					if ( m_ScreenCloud.GetFadeState() == UIScreenCloud.eState.FADE_IN_END )
					{
						cloud_fade = true;
					}
				}
				
				//リセット演出を行う
				if ( flash_flag == true )
				{
					UnityEngine.Vector3 pos = new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f );
					MasterDataRTD.QuestFieldMaster fieldMaster = ClientData.GetQuestFieldMaster( ClientData.m_QuestFieldID );
					if ( fieldMaster != null )
					{
						// Zooms out from the selected field's icon, converted to map coordinates;
						// without a field master it zooms out from the origin.
						pos = new UnityEngine.Vector3( fieldMaster.icon_pos_x, fieldMaster.icon_pos_y, 0.0f );
						UIWorldMap.ConvertWorldMapPos( ref pos );
					}
					UIWorldMap.PlayZoomOut( pos );
				}
				else
				{
					UIWorldMap.ResetZoom();
				}
				if ( icon_flag == true )
				{
					UIWorldMap.PlayIconIn();
				}
				if ( icon_alpha_flag == true )
				{
					UIWorldMap.PlayIconAlpha( true );
				}
				if ( cloud_fade == true )
				{
					//雲を移動
					m_ScreenCloud.PlayFadeOut();
				}
				
				//イベントアイコンの設定を行う
				UIEventFieldIcon.SetFunction(OnEventFieldIcon);
				
				//チュートリアル未完了時はアイコン操作を無効にする
				if ( ClientData.IsTutorialCompleat() == true )
				{
					UIEventFieldIcon.SetCollision(true);
				}
				else
				{
					// Until the tutorial is complete, the event icons, tabs and back button stay
					// disabled.
					UIEventFieldIcon.SetCollision(false);
					MainMenu.Instance.SetTabActive(false);
					MainMenu.BackEnable(false);
				}
				//next.
				m_Mode++;
			}break;
			
		//リセット演出中
		case WAIT_ANIMATION:
			// Needs both the map animation and the cloud fade to be finished.
			if ( !UIWorldMap.IsPlaying() && m_ScreenCloud.IsFadeEnd() )
			{
				m_Mode = WAIT_INPUT;
				menuActive = true;
				
				//チュートリアル中はガイドを表示する
				if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST && MainMenu.Instance.m_FirstFieldIconTrans != null  )
				{
					// The tutorial path jumps to TUTORIAL_MESSAGE before the world button is
					// enabled and before any clear talk starts.
					m_Dialog = Dialog.OpenGuid("TUTO_QUEST_INST_04", "BTN_OK", true);
					
					MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_MAP_WORLD, MainMenu.Instance.m_FirstFieldIconTrans );
					MainMenu.Instance.m_TutoArrowObj.gameObject.transform.localScale = Vector3.one;

					m_Mode = TUTORIAL_MESSAGE;
					break;
				}
				
				//ワールド切り替え可能の時は、ボタンを有効化する
				if ( m_EnableWorldButton == true )
				{
					m_WorldButtonSprite.enabled = true;
					m_WorldButtonCollision.enabled = true;
				}
				
				//クリア会話が残っている場合はここで処理を開始する
				if ( 0 < ClientData.m_QuestClearTalkID )
				{
					UITalkManager talkManager = Singleton<UITalkManager>.Instance;
					if ( null != talkManager )
					{
						talkManager.Play( ClientData.m_QuestClearTalkID, false );
						m_Mode = WAIT_QUESTCLEARTALK;
					}
					// Cleared even when no talk manager exists, so the talk is not tried again.
					ClientData.m_QuestClearTalkID = 0;	//再生したフラグを下げる
				}
			}
			break;
		case WAIT_INPUT:
			//戻る操作（クラウドがなくなって戻るができるようになってから）
			if ( closeRequest )
			{
				//戻るボタン
				UIBase.PlaySE_SELECT();
				// A close request is handled before the login and quest-list resets.
				m_Mode = TO_MENU;
			}
			else if ( MainMenu.Instance.UpdateLoginReset() == true )
			{
				//ログインリセット中ならここで動作停止、閉じて終了する
				UIEventFieldIcon.SetCollision(false);
				UIEventFieldIcon.SetFunction(null);
				Close( true );
				m_Mode = END;
			}
			else if ( MainMenu.Instance.UpdateQuestListReset() == true )
			{
				//クエストリスト再読み時は再リクエスト
				UIEventFieldIcon.SetCollision(false);
				UIEventFieldIcon.SetFunction(null);
				// Re-entering INITIALIZE rebuilds the map from the reloaded quest list.
				m_Mode = INITIALIZE;
			}
			break;
			
		//クエストクリア会話終了待ち
		case WAIT_QUESTCLEARTALK:
		{
			UITalkManager talkManager = Singleton<UITalkManager>.Instance;
			// A missing talk manager counts as a finished talk.
			if ( null == talkManager || talkManager.IsEnd() )
			{
				ResetButton();
				m_Mode = WAIT_INPUT;
			}
		}break;
			
		//フィールドマップへ遷移
		case TO_FIELDMAP:
			// Waits for the zoom-in and cloud fade-in started by OnFieldIcon.
			if ( !UIWorldMap.IsPlaying() && m_ScreenCloud.IsFadeEnd() )
			{
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FIELD_MAP, false);
				UIWorldMap.SetVisible(false);
				UIEventFieldIcon.SetCollision(false);
				UIEventFieldIcon.SetFunction(null);
				Close( true );
				m_Mode = END;
			}
			break;
		//イベントクエスト画面へ遷移
		case TO_EVENTLIST:
			// Unlike the field map, the event list opens at once without waiting for any effect.
			MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Event;
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_AREA_EVENT, false);
			UIEventFieldIcon.SetCollision(false);
			UIEventFieldIcon.SetFunction(null);
			Close( true );
			m_Mode = END;
			break;
		//メニューへ遷移
		case TO_MENU:
			UIWorldMap.SetVisible(false);
			UIEventFieldIcon.SetCollision(false);
			UIEventFieldIcon.SetFunction(null);
			Close( true );
			m_Mode = END;
			break;
		//ワールドを切り替える
		case TO_NEXTWORLD:
			if ( m_ScreenCloud.IsFadeEnd() )
			{
				// Once the cloud covers the screen, the map is rebuilt; m_IsChangeWorld makes
				// OPEN_MAP replay the icons and clear the cloud.
				m_Mode = INITIALIZE;
			}
			break;
			
		case TUTORIAL_MESSAGE:
			
			// When the first guide closes, the second opens and input begins; on this path the
			// world button stays disabled.
			if ( m_Dialog.dmode == Dialog.DIALOG_MODE.NONE )
			{
				m_Dialog = Dialog.OpenGuid("TUTO_QUEST_INST_05", "BTN_OK", true);
				m_Mode = WAIT_INPUT;
			}
			break;
		}
	}
	
	
	/// <summary>
	/// ワールドマップの更新を要求する
	/// </summary>
	public void RequestIconUpdate()
	{
		// Used at the next INITIALIZE, then cleared.
		m_ForceUpdate = true;
	}
	
	public bool OnFieldIcon( GameObject touchObject, WorldMap.eIconEventType type, uint id )
	{
		// Returning false refuses taps made outside WAIT_INPUT, such as during effects.
		if( m_Mode != WAIT_INPUT )
		{
			return false;
		}
		
		//ズームイン命令
		UIWorldMap.PlayZoomIn( touchObject.transform.localPosition );
		
		//画面雲を設定
		m_ScreenCloud.PlayFadeIn();
		
		//押したアイコンのフィールドIDを設定する
		ClientData.m_QuestFieldID = id;
		
		// Blocks menu input while the zoom-in runs; the stored field ID selects the field that the
		// field map screen opens.
		menuActive = false;
		
		UIBase.PlaySE_SELECT();
		m_Mode = TO_FIELDMAP;
		
		//正しく操作を受け入れた
		return true;
	}
	
	public bool OnEventFieldIcon( GameObject touchObject, WorldMap.eIconEventType type, uint id )
	{
		if( m_Mode != WAIT_INPUT )
		{
			return false;
		}
		
		//アルファを変更
		UIWorldMap.PlayIconAlpha( false );
		
		// TO_EVENTLIST changes screen on the next update.
		m_Mode = TO_EVENTLIST;
		UIBase.PlaySE_SELECT();
		
		//正しく操作を受け入れた
		return true;
	}
	
	/// <summary>
	/// ワールドを切り替える
	/// </summary>
	public void OnWorldChange()
	{
		if( m_Mode != WAIT_INPUT )
		{
			return;
		}
		
		uint targetWorldID = ClientData.m_QuestWorldID;
		uint nextWorldID = targetWorldID;
		// Picks the first active world whose ID differs from the current one: with worlds [A, B,
		// C], A goes to B, while B and C go to A.
		foreach ( UtilQuest.WorldMasterParam worldParam in UtilQuest.m_ActiveWorldList )
		{
			if ( targetWorldID != worldParam.master.id )
			{
				nextWorldID = worldParam.master.id;
				break;
			}
		}
		// With no other world the ID stays the same and nothing changes, but the select sound
		// still plays.
		if ( nextWorldID != targetWorldID )
		{
			//シーン切り替えを行う
			m_ScreenCloud.PlayFadeIn();
			
			//クエストワールドIDを切り替える
			ClientData.m_QuestWorldID = nextWorldID;
			m_IsChangeWorld = true;
			
			//ボタン入力は無効にする
			menuActive = false;
			
			m_Mode = TO_NEXTWORLD;
		}
		
		UIBase.PlaySE_SELECT();
	}
}
