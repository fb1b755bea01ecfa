/*
 * Shows the player's units as a paged grid so one can be given as a present to the friend selected
 * in MMFriendList. Update runs a mode state machine that builds the grid, opens the menu,
 * registers the page buttons and then waits for taps. A tap on an eligible unit opens a confirm
 * dialog, and OK sends the present, removes the unit from the local data and goes back a menu.
 * SetUnitList builds the panels on entry, SetUnitPageList rebuilds them when a page button is
 * pressed, and ResetUnitList rewrites existing panels in place. All three read
 * ClientData.m_PlayerUnitsSort and share m_List, m_NowPage and the inherited m_UnitListGroup and
 * m_UnitListPage.
 */
using UnityEngine;
using System.Collections.Generic;

public class MMFriendListSelPresent : UIMenuCtrl
{
	//ユニットのDragPanel取得用
	public UIDraggablePanel m_DragPanel;
	//ユニットのGrid取得用
	public UIGrid m_Grid;
	//ユニットのオリジナルボタンのTransform取得用
	public Transform m_OriginalButton;
	//ユニットのアイコンの配列
	private List<UnitPanel> m_List;
	//選択中のスロットのUnitPanel
	private UnitPanel m_SelectUnit;
	//ダイアログ
	private Dialog m_dialog;

	//ユニット数表示用ラベル
	public UILabel m_InfoBar_unitNum;

	/// <summary>
	/// Supplies the draggable panel, grid, original button and page controls that SetUnitList
	/// copies into the fields above.
	/// </summary>
	public MMUnitList m_UnitList;
	// "送る"プレゼント機能なので、ページングの必要はないはずだが、
	//MMUnitList がページングを前提に作られているので合わせておく
	private int m_NowPage;

	protected override void Start()
	{
		base.Start();
	}

	//初期化
	public override void Reset()
	{
		base.Reset();

		m_MyMode         = UIMainMenu.MENU_MODE.FRIEND_LIST_SELECT_PRESENT;
		m_BackMode       = UIMainMenu.MENU_MODE.FRIEND_LIST;
		m_TitleKey       = "MT_FRIEND_LIST_SELP";
		m_UnderMessageKey= "MS_FRIEND_LIST_SELP";
		m_HelpKey        = "MH_FRIEND_LIST_SELP";

		//オリジナルボタン以外を削除
		if( m_List != null && 0 < m_List.Count )
		{
			// Clones are destroyed but the original button is kept, because every rebuild reuses
			// it as the first panel.
			for( int i=0; i<m_List.Count; i++ )
			{
				if( m_OriginalButton != m_List[i].transform )
				{
					Destroy( m_List[i].transform.gameObject );
				}
			}
			//新規リストにする
			m_List.Clear();
		}

		// Clears the page button callbacks so they cannot reach this menu until case 2 of Update
		// registers them again.
		m_UnitList.SetPagingCallback(null, null, null, false);
	}

	//更新
	protected void Update()
	{
		if( !BaseUpdate() )
		{
			return;
		}

		switch( m_Mode )
		{
		case 0:
			// Waits until no other menu is still closing before the grid is built.
			if( UIMenuCtrl.m_CloseMenuCount <= 0 )
			{
				//クエスト確認から戻ってきた時はソート種類切り替えも行う
				if( MMUnitPartyList.QUEST_CONFIRM_MODE_6 )
				{
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					ClientData.UnitSortCurType();
				}
				//ユニット一覧作成
				SetUnitList();

				m_Mode++;
			}
			break;

		case 1:
			Open();
			m_Mode++;
			break;

		case 2:
			if( !openRequest )
			{
				menuActive = true;
				m_Mode = 100;

				// Page buttons are wired only when SetUnitList turned paging on, which happens
				// when there are more units than one page holds.
				if( m_UnitList.GetUsePaging() )
				{
					m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
				}
			}
			break;

		case 200:
			{
				// The text combines the friend chosen in MMFriendList with the name of the unit
				// tapped in mode 100.
				string msg = string.Format(GameText.Get("DLG_PRESENT"), MMFriendList.Instance.m_SelectPanel.friendData.user_name, m_SelectUnit.unit.master.name);
				m_dialog = Dialog.Open2B_Direct(msg, "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
			}
			break;
		case 201:
			// The dialog result is polled every frame, and the mode stays here while no button has
			// been pressed.
			if( m_dialog.button == DlgButton.Ok )
			{
				// プレゼント確定
				StartCoroutine(Singleton<ComManager>.Instance.SendPresent(MMFriendList.Instance.m_SelectPanel.friendData.user_id, m_SelectUnit.unit.instance_id));
				// Mode 250 waits for the request to end before the unit is removed from the local
				// data.
				m_Mode = 250;
			}
			else if( m_dialog.button == DlgButton.Cancel )
			{
				//キャンセルした
				m_Mode = 100;
				ResetButton();
			}
			else if( closeRequest )
			{
				m_dialog.Close();
				WaitClose();
			}
			break;
		case 250:
			if (ComManager.IsEnd())
			{
				DeleteUnitCache(m_SelectUnit);
				m_Mode = 251;
			}
			break;
		case 251:
			MainMenu.Instance.MenuBack();
			WaitClose();
			break;
		//--- メニュー表示中 ---
		case 100:
			// An animating list moves to mode 1000, but the input below is still handled in this
			// frame.
			if( m_UnitList.NowAnimation() )
			{
				m_Mode = 1000;
			}
			// A sort change made elsewhere raises MainMenu.m_UnitSortSw, so the panels are
			// rewritten in place in the new order and any pending input is dropped.
			if( MainMenu.m_UnitSortSw )
			{
				MainMenu.m_UnitSortSw = false;
				ResetUnitList();
				ResetButton();
			}
			else if( isClick )
			{
				//ユニット選択
				UnitPanel up = lastHitGO.GetComponent<UnitPanel>();
				// A unit is eligible only if its master has present equal to 1, it is outside the
				// main party, it is not a favourite and its total bonus is 0; any other tap only
				// resets the button.
				if( null != up && 1 == up.unit.master.present && IsSellMember(up.unit.instance_id) && !up.favoriteFlag && 0 == up.unit.GetTotalBonus())
				{
					UIBase.PlaySE_SELECT();
					m_SelectUnit = up;
					m_Mode = 200;
				}
				ResetButton();
			}
			else if( isLongPress )
			{
				// While the shared dialog collider is active, a long press is ignored so the
				// detail view does not open under a dialog.
				if( Singleton<ResidentManager>.Instance.m_DialogCollider.enabled )
				{
					ResetButton();
					break;
				}
				//長押しでユニットの詳細表示
				if( null != longPressButton )
				{
					UnitPanel up;
					up = longPressedGO.GetComponent<UnitPanel>();
					if( null != up )
					{
						MMUnitDetail.SetUnitData( up.unit );
						parentUI.SendMessage( "UnitDetail" );
					}
				}
				ResetButton();
			}
			else if( closeRequest )
			{
				Close(true);
			}
			break;
		case 1000:
			// Input is discarded until the list animation stops, and then normal handling in mode
			// 100 resumes.
			if( !m_UnitList.NowAnimation() )
			{
				m_Mode = 100;
				ResetButton();
			}
			//閉じる処理
			if( closeRequest )
			{
				Close(true);
			}
			break;
		}
	}

	//ユニットリストから削除
	private void DeleteUnitCache( UnitPanel up )
	{
		// The id comes from m_SelectUnit, which is the panel confirmed in the dialog; afterwards
		// the panels are rewritten and the grid is repositioned.
		ClientData.DeleteUnit( m_SelectUnit.unit.instance_id , true );
		ResetUnitList();
		m_Grid.repositionNow = true;
	}

	//リストに表示するユニット一覧作成
	private void SetUnitList()
	{
		//オリジナルボタンをオンにしておく
		// ユニットからプレゼントを送るだけなので、そもそも、ページングは不要だが、
		// MMUnitListに合わせてページング付きにしておく
		int pageTotal = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// The page count rounds up: 45 units with a page size of 20 give 45 / 20 = 2 with a
		// remainder of 5, so there are 3 pages.
		if( 0 != ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount )
		{
			pageTotal++;
		}
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);	// 0:オリジナルボタンを表示 / 1:オリジナルボタンを表示（ページングあり）
		//ページングを行うかどうか
		if( GlobalDefines.UnitList_UsePagingCount < ClientData.m_PlayerUnitsSort.Count)
		{
			//ページングを行う
			m_UnitList.UsePagingList(true);
		}
		else
		{
			//ページングを行わない
			m_UnitList.UsePagingList(false);
			m_NowPage = 0;
		}
		m_SubMenuCtrl.SetActive(true);

		// These references are replaced by the ones currently active in m_UnitList, so the values
		// set in the inspector are not used after this point.
		m_DragPanel         = m_UnitList.GetActiveDraggablePanel();
		m_Grid              = m_UnitList.GetActiveGrid();
		m_OriginalButton    = m_UnitList.GetActiveOriginalButton();

		//本画面が初表示時、ページ位置を一番左へ設定する
		if (m_UnitListGroup != ULGroup.PRESENT)
		{
			m_DragPanel.ResetPosition();
			m_NowPage = 0;
		}
		//ユニット詳細表示などから戻ってきた時、直前のページ位置を保持する
		else 
		{
			if (m_UnitListPage != m_NowPage)
				m_NowPage = m_UnitListPage;
		}
		m_UnitListGroup = ULGroup.PRESENT;

		//所有ユニット数が推移してページ位置が範囲外になった時、ページ位置を再設定する
		if (m_NowPage >= pageTotal)
		{
			m_NowPage = pageTotal - 1;
			m_DragPanel.ResetPosition();
		}
		//ページ表示
		m_UnitList.SetPageNumber(m_NowPage+1, pageTotal);
		//ページ位置をキープする
		m_UnitListPage = m_NowPage;


		//既にあったら更新して終わり
		if( null != m_List && 0 < m_List.Count )
		{
			ResetUnitList();
			return;
		}
		else
		{
			//新規リストにする
			m_List = new List<UnitPanel>();
		}

		bool effect = false;
		bool favorite = false;
		int bonus = 0;
		Transform trans = null;
		UnitPanel up = null;
		int limit = ClientData.m_PlayerUnitsSort.Count;
		// Only the current page is built: page index 1 with a page size of 20 covers indexes 20 to
		// 39 and stops early at the end of the list.
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int post = 0;

		//たくさん持っていても沢山ボタンを作らない
		for( int j = start; j < end; j++ )
		{
			if (limit <= j) break;

			//メインメンバーか判定
			bool isMain = ClientData.m_PartyInfo.IsSameMainMember( ClientData.m_PlayerUnitsSort[j].instance_id );

			//オリジナルボタンの場合は、足りなかったらインスタンスする
			if( 0 != m_List.Count )
			{
				trans = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				trans.parent = m_OriginalButton.parent;
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
			}
			else
			{
				trans = m_OriginalButton;
			}

			favorite = (ClientData.m_PlayerUnitsSort[j].favorite == 1);
			bonus = ClientData.m_PlayerUnitsSort[j].GetTotalBonus();
			//ケースによってエフェクトを出す
			if( isMain ||							//メインメンバー
			    0 == ClientData.m_PlayerUnitsSort[j].master.present ||		//プレゼント不可
			    favorite ||							//お気に入り
				0 != bonus)							//合成ボーナスあり
			{
				effect = true;
			}
			else
			{
				effect = false;
			}

			//表示させる
			up = trans.GetComponentInChildren<UnitPanel>();
			//FUNC.FAVORITEのままでもタッチして詳細とかを表示させられるようにする
			up.Setup(ClientData.m_PlayerUnitsSort[j], -1, effect, false, favorite, UnitPanel.FUNC.DETAIL, true);

			if (isMain)
			{
				up.ShowUse(true, false);
			}
			else if (ClientData.m_PartyInfo.GetActivePartyMemberID(up.unit.instance_id) > 3)
			{
				up.ShowPartyPos(false);
				up.ShowUse(false, false);
			}


			//タップしたよイベントに追加
			up.ReadyButton(post, "Unit", gameObject, "UnitLong", gameObject);
			post++;

			//名前を修正
			trans.name = string.Format("{0:000}", m_List.Count);
			m_List.Add(up);
		}

		//設定
		m_InfoBar_unitNum.text = string.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;
		//位置設定
		m_Grid.repositionNow = true;
	}

	//指定ページ配置をリストに表示するユニット一覧作成
	private void SetUnitPageList()
	{
		//削除
		if( null != m_List && 0 < m_List.Count )
		{
			// Clones are detached as well as destroyed, so they leave the grid's children at once,
			// because Unity defers Destroy until after the current frame's update.
			for( int i=0; i<m_List.Count; i++ )
			{
				if( m_OriginalButton != m_List[i].transform )
				{
					Destroy( m_List[i].transform.gameObject );
					m_List[i].transform.parent = null;
				}
			}
			//新規リストにする
			m_List.Clear();

			Util.GcCollect();
		}

		// Scrolls back to the start so the new page is shown from its first unit.
		m_DragPanel.ResetPosition();



		//既にあったリストをリセット
		if( null != m_List )
		{
			m_List.Clear();
		}
		else
		{
			//新規リストにする
			m_List = new List<UnitPanel>();
		}

		bool effect = false;
		bool favorite = false;
		int bonus = 0;
		Transform trans = null;
		UnitPanel up = null;
		int limit = ClientData.m_PlayerUnitsSort.Count;
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int post = 0;

		//たくさん持っていても沢山ボタンを作らない
		for( int j = start; j < end; j++ )
		{
			if (limit <= j) break;

			//メインメンバーか判定
			bool isMain = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[j].instance_id);

			//オリジナルボタンの場合は、足りなかったらインスタンスする
			if( 0 != m_List.Count )
			{
				trans = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				trans.parent = m_OriginalButton.parent;
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
			}
			else
			{
				trans = m_OriginalButton;
			}

			favorite = (ClientData.m_PlayerUnitsSort[j].favorite == 1);
			bonus = ClientData.m_PlayerUnitsSort[j].GetTotalBonus();
			//ケースによってエフェクトを出す
			if( isMain ||							//メインメンバー
			    0 == ClientData.m_PlayerUnitsSort[j].master.present ||		//プレゼント不可
			    favorite ||							//お気に入り
				0 != bonus)							//合成ボーナスあり
			{
				effect = true;
			}
			else
			{
				effect = false;
			}

			//表示させる
			up = trans.GetComponentInChildren<UnitPanel>();
			//FUNC.FAVORITEのままでもタッチして詳細とかを表示させられるようにする
			up.Setup(ClientData.m_PlayerUnitsSort[j], -1, effect, false, favorite, UnitPanel.FUNC.DETAIL, true);

			if (isMain)
			{
				up.ShowUse(true, false);
			}
			else if (ClientData.m_PartyInfo.GetActivePartyMemberID(up.unit.instance_id) > 2)
			{
				up.ShowPartyPos(false);
				up.ShowUse(false, false);
			}


			//タップしたよイベントに追加
			up.ReadyButton(post, "Unit", gameObject, "UnitLong", gameObject);
			post++;

			//名前を修正
			trans.name = string.Format("{0:000}", m_List.Count);
			m_List.Add(up);
		}

		//位置設定
		m_Grid.repositionNow = true;
	}

	//ユニット表示だけ更新する
	private void ResetUnitList()
	{
		//他はそのままで、内部の数字だけ変える
		if( null == ClientData.m_PlayerUnitsSort ||
			0 == ClientData.m_PlayerUnitsSort.Count )
		{
			//空にしてリターン
			m_List.Clear();
			// When there are no units, the list is emptied without destroying any panel objects.
			return;
		}

		//多い場合は削除
		UnitPanel up;
		// Trailing panels are removed while there are more panels than units, but at least one
		// panel always stays in the list.
		while( 1 < m_List.Count &&					//本体以外が存在する
			   m_List.Count > ClientData.m_PlayerUnitsSort.Count)	//ユニット数より多い
		{
			up = m_List[m_List.Count - 1];
			m_List.Remove( up );
			if( up.gameObject != m_OriginalButton )
			{
				Destroy( up.gameObject );
			}
		}

		//本体書き換え
		bool effect = false;
		bool favorite = false;
		int bonus = 0;
		int limit = ClientData.m_PlayerUnitsSort.Count;
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int post = 0;
		// Panels are rewritten in order from index 0 using the current page's units only, and the
		// number and positions of the panels do not change.
		for (int i = start; i < end; i++)
		{
			if (limit <= i) break;

			//メインメンバーか判定
			bool isMain = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);

			//ケースによってエフェクトを出す
			if( null != ClientData.m_PlayerUnitsSort[i] )
			{
				favorite    = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
				bonus       = ClientData.m_PlayerUnitsSort[i].GetTotalBonus();
				if( isMain ||											//メインメンバー
					0 == ClientData.m_PlayerUnitsSort[i].master.present ||	//プレゼント不可
					favorite ||											//お気に入り
					0 != bonus)											//合成ボーナスあり
				{
					effect = true;
				}
				else
				{
					effect = false;
				}

				//UIビルド
				m_List[post].Setup(ClientData.m_PlayerUnitsSort[i], -1, effect, false, favorite, UnitPanel.FUNC.DETAIL, true);

				if (isMain)
				{
					m_List[post].ShowUse(true, false);
				}
				else if (ClientData.m_PartyInfo.GetActivePartyMemberID(m_List[post].unit.instance_id) > 2)
				{
					m_List[post].ShowPartyPos(false);
					m_List[post].ShowUse(false, false);
				}

				post++;
			}
		}
	}

	//前ページへ
	private void ClickBackPage()
	{
		//通常リセット
		int pageTotal = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (0 != ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount)
		{
			pageTotal++;
		}
		//ページ位置を一つ前にする
		m_NowPage--;
		// Going back from the first page wraps to the last: with 3 pages, index 0 becomes 2.
		if( m_NowPage < 0 )
		{
			m_NowPage = pageTotal - 1;
		}
		//ページ表示
		m_UnitList.SetPageNumber(m_NowPage+1, pageTotal);
		//ページ位置をキープする
		m_UnitListPage = m_NowPage;

		// This method is reached by name through the callback registered in case 2 of Update, so
		// renaming it breaks paging.
		SetUnitPageList();
	}

	//次ページへ
	private void ClickNextPage()
	{
		//通常リセット
		int pageTotal = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (0 != ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount)
		{
			pageTotal++;
		}
		//ページ位置を一つ後ろにする
		m_NowPage++;
		// Going past the last page wraps to the first: with 3 pages, index 2 becomes 0.
		if( m_NowPage >= pageTotal )
		{
			m_NowPage = 0;
		}
		//ページ表示
		m_UnitList.SetPageNumber(m_NowPage+1, pageTotal);
		//ページ位置をキープする
		m_UnitListPage = m_NowPage;

		SetUnitPageList();
	}


	private bool IsSellMember(ulong instanceID)
	{
		// メインパーティメンバーはプレゼントできない
		return ! ClientData.m_PartyInfo.IsSameMainMember(instanceID);
	}


}
