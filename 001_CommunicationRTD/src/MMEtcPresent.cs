/*
 * Runs the present box as a per-frame state machine driven by m_Mode. It fetches the present list
 * from the server unless ClientData already holds the newest one, waits for unit icons, and then
 * builds one PresentPanel per entry of ClientData.m_Presents: the first panel is m_OriginalButton
 * itself and the rest are clones of it. Tapping a panel's Button_cnf opens a receive dialog,
 * checks the matching holding cap, and sends the claim by serial number. On success the present is
 * removed from the cache and the panels are rebound in place through ResetPresentList. An empty
 * list takes a separate path that shows a no-present dialog and goes back, and a RESTART error
 * redownloads the master data before fetching again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// プレゼント
public class MMEtcPresent : UIMenuCtrl
{
	// プレゼントリストに対する前提条件.
	public UIDraggablePanel	m_DragPanel;
	public UIGrid	m_Grid;
	public Transform	m_OriginalButton;

	// リスト.
	private List<PresentPanel> m_List = null;
	/// <summary>
	/// Panel whose present is being claimed. It is set in mode 100, read by modes 500 to 503, and
	/// cleared by ResetPresentList.
	/// </summary>
	public PresentPanel m_Selected;

	/// <summary>
	/// Dialog being waited on. Modes 501, 502, 1002 and 2000 read it, so each path into them
	/// assigns it first.
	/// </summary>
	private Dialog m_dialog = null;

	/// <summary>
	/// Besides setting this menu's mode, back target and text keys, this destroys every cloned
	/// panel while keeping m_OriginalButton, so the next build starts again from the single
	/// template panel.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_PRESENT;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey = "MT_ETC_PRESENT";
		m_UnderMessageKey = "MS_ETC_PRESENT";
		m_HelpKey = "MH_ETC_PRESENT";


		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				// The template is also the first panel; destroying it would leave nothing to
				// clone.
				if (m_OriginalButton != m_List[i].transform)
				{
					Destroy(m_List[i].transform.gameObject);
				}
			}

			m_List.Clear();
			Util.GcCollect();
		}

		m_DragPanel.ResetMomentum();
	}



	// プレゼントリストのデータをクリアする.
	void DeletePresentCache(PresentPanel pp)
	{
		// The entry leaves the shared cache first because ResetPresentList sizes and fills the
		// panels from ClientData.m_Presents.
		ClientData.m_Presents.Remove(pp.present);
		ResetPresentList();
		m_Grid.repositionNow = true;
	}

	// Update
	protected void Update()
	{
		// The state machine only advances on frames where BaseUpdate returns true.
		if (BaseUpdate() == false)
			return;

		switch (m_Mode)
		{
		//----------------------------------
		// プレゼント一覧を取得する
		//----------------------------------
		case 0:
			if (ClientData.IsNewestPresents())
			{
				// すでに最新のデータを受け取っている場合はすっ飛ばして大丈夫
				m_Mode = 2;
			}
			else
			{
				m_Mode++;
			}
			break;

		case 1:
			// The request runs as a coroutine; mode 2 polls ComManager.IsEnd instead of waiting
			// here.
			StartCoroutine(ComManager.Instance.GetPresents());
			m_Mode++;
			break;

		case 2:
			if (ComManager.IsEnd())
			{
				// エラーメッセージ処理が入った場合は終了
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					MMCommons.StartRedownloadMasterDB(this);
					// Mode 30000 waits for the master data redownload to finish, then returns to
					// mode 1 to fetch the presents again.
					m_Mode = 30000;
				}
				else
					m_Mode++;
			}
			break;

		//----------------------------------
		// メニューを開く
		//----------------------------------
		case 3:
			if (ClientData.m_Presents == null || ClientData.m_Presents.Count == 0)
			{
				// 0件表示された場合は0件メッセージをだして、決定で抜けるだけの処理へ
				m_OriginalButton.gameObject.SetActiveRecursively(false);
				// Tabs and the help key are dropped because this path only shows the no-present
				// dialog; mode 1000 then waits for other menus to finish closing before opening.
				MainMenu.Instance.SetTabActive(false);
				m_HelpKey = null;
				m_Mode = 1000;
				break;
			}
			else
			{
				m_Mode++;
			}
			break;

		case 4:
			// アイコンを取りに行く
			IconAssetBundleManager.Instance.SetRequestUnitIconByPresents();
			m_Mode++;
			break;

		case 5:
			if (IconAssetBundleManager.Instance.IsLoading() == false)
			{
				// Panels are built only once the icons requested in mode 4 have finished loading.
				CreatePresentMenu();
				Open();
				m_Mode = 6;
			}
			break;
		
		case 6:
			// Input is enabled and the list mode entered only after openRequest has been cleared.
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;

		//----------------------------------
		
		//
		// プレゼント受け取り
		//
		case 500:
			// A send_user_id of 0 marks a present from the game. Its dialog shows the present's
			// own message when there is one, else a per-type template filled with present_param_0.
			// A nonzero sender gets a template naming the sender and the unit.
			if (m_Selected.present.send_user_id == 0)
			{
				// ゲーム側からのプレゼント
				switch (m_Selected.present.present_type)
				{
					// Gold
					case 1:
						if (m_Selected.present.message != null && m_Selected.present.message != string.Empty)
						{
							m_dialog = Dialog.Open2B_Direct(m_Selected.present.message, "BTN_RECV", "BTN_CLOSE", true);
						}
						else
						{
							string msg = string.Format(GameText.Get("DLG_PRESENT_UN1"), m_Selected.present.present_param_0);
							m_dialog = Dialog.Open2B_Direct(msg, "BTN_RECV", "BTN_CLOSE", true);
						}
						break;

					// Fp
					case 2:
						if (m_Selected.present.message != null && m_Selected.present.message != string.Empty)
						{
							m_dialog = Dialog.Open2B_Direct(m_Selected.present.message, "BTN_RECV", "BTN_CLOSE", true);
						}
						else
						{
							string msg = string.Format(GameText.Get("DLG_PRESENT_UN3"), m_Selected.present.present_param_0);
							m_dialog = Dialog.Open2B_Direct(msg, "BTN_RECV", "BTN_CLOSE", true);
						}
						break;

					// Stone
					case 3:
					// Types 3 and 5 share the Stone text here and the same cap check in mode 502.
					case 5:
						if (m_Selected.present.message != null && m_Selected.present.message != string.Empty)
						{
							m_dialog = Dialog.Open2B_Direct(m_Selected.present.message, "BTN_RECV", "BTN_CLOSE", true);
						}
						else
						{
							string msg = string.Format(GameText.Get("DLG_PRESENT_UN2"), m_Selected.present.present_param_0);
							m_dialog = Dialog.Open2B_Direct(msg, "BTN_RECV", "BTN_CLOSE", true);
						}
						break;

					// ユニット
					case 4:
						if (m_Selected.present.message != null && m_Selected.present.message != string.Empty)
						{
							m_dialog = Dialog.Open2B_Direct(m_Selected.present.message, "BTN_RECV", "BTN_CLOSE", true);
						}
						else
						{
							string msg = string.Format(GameText.Get("DLG_PRESENT_UN4"), m_Selected.present.present_param_0);
							m_dialog = Dialog.Open2B_Direct(msg, "BTN_RECV", "BTN_CLOSE", true);
						}
						break;
				}
			}
			else
			{
				// ユーザー間からのプレゼント
				string msg = string.Format(GameText.Get("DLG_PRESENT_UNIT"), m_Selected.present.send_user_name, m_Selected.unit.master.name);
				m_dialog = Dialog.Open2B_Direct(msg, "BTN_RECV", "BTN_CLOSE", true);
			}

			m_Mode++;
			break;

		case 501:
			// 選択された
			if (m_dialog.button == DlgButton.Ok)
			{
				// Ok goes on to the cap check; Cancel returns to the list without sending
				// anything.
				m_Mode++;
			}
			else if (m_dialog.button == DlgButton.Cancel)
			{
				m_Mode = 100;
			}
			break;

		case 502:
			// ダイアログ消されるの待ち
			if (!m_dialog.animation.isPlaying)
			{
				// ここでギリギリ所持チェック
				switch (m_Selected.present.present_type)
				{
				// Gold
				case 1:
					// The check is on the total after adding, so with 9999990 gold a present of 9
					// passes (9999999) and one of 10 is refused.
					if (ClientData.m_ComPlayerData.game_money + m_Selected.present.present_param_0 > 9999999)
					{
						// 所持金上限を超える
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open1B("DLG_PRESENT_GOLD_NG", "BTN_OK", true);
						// Mode 2000 shows the refusal and returns to the list without contacting
						// the server.
						m_Mode = 2000;
					}
					break;

				// Fp
				case 2:
					// Friend points are refused when the sum would exceed 10000.
					if (ClientData.m_ComPlayerData.friend_point + m_Selected.present.present_param_0 > 10000)
					{
						// FP上限を超える
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open1B("DLG_PRESENT_FP_NG", "BTN_OK", true);
						m_Mode = 2000;
					}
					break;

				// Stone
				case 3:
				case 5:
					// Stone is checked against total_paid_point with a cap of 999.
					if (ClientData.m_ComPlayerData.total_paid_point + m_Selected.present.present_param_0 > 999)
					{
						// HC上限を超える
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open1B("DLG_PRESENT_STONE_NG", "BTN_OK", true);
						m_Mode = 2000;
					}
					break;

				// ユニット
				case 4:
					// A unit present needs one free slot: with 100 units held and max_unit 100 it
					// is refused.
					if((ClientData.m_PlayerUnits.Count + 1) > ClientData.m_ComPlayerData.max_unit)
					{
						// 所持ユニット上限を超える
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open1B("DLG_PRESENT_UNIT_NG", "BTN_OK", true);
						m_Mode = 2000;
					}
					break;
				}

				// Only a present that passed its cap check reaches the server, sent as a
				// one-element array of its serial number.
				if (m_Mode != 2000)
				{
					// 受け取りメソッドを呼ぶ
					ulong[] wk = new ulong[] { m_Selected.present.serial_number };
					StartCoroutine(ComManager.Instance.OpenPresent(wk));
					m_Mode++;
				}
			}
			break;

		case 503:
			// 受け取りメソッドの終了待ち
			if (ComManager.IsEnd())
			{
				// The cache is updated only after the request ends, and only when the present was
				// granted. A present left selected after a claim stays pressable, so
				// ResetPresentList clears the selection.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
					DeletePresentCache(m_Selected);

				// プレイヤーステータスの表示を書き直す
				MainMenu.Instance.DisplayPlayerInfo();

				// Receiving the last present leaves through MenuBack instead of showing an empty
				// list. After a failed claim the cache is unchanged, so the list stays.
				if (ClientData.m_Presents == null || ClientData.m_Presents.Count == 0)
				{
					// 0件表示された場合は0件メッセージをだして、決定で抜けるだけの処理へ
					MainMenu.Instance.MenuBack();
					WaitClose();
				}
				else
					m_Mode = 100;
			}
			break;


		//------------------------------------
		// プレゼントが0件だった場合
		//------------------------------------
		case 1000:
			// Waits until no other menu is still closing before opening this one.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 1001:
			if (openRequest == false)
			{
				// メニューが開いた
				menuActive = true;
				m_dialog = Dialog.Open1B("DLG_NO_PRESENT",	"BTN_OK", true);
				m_Mode++;
			}
			break;

		case 1002:
			if (m_dialog.button != DlgButton.None)
			{
				// Any button on the no-present dialog leaves for the back menu.
				MainMenu.Instance.ChangeMenu(m_BackMode, true);
				WaitClose();
			}
			break;


		//----------------------------------
		// リスト操作
		//----------------------------------
		case 100:
			if (isClick == true)
			{
				// Only a tap on a panel's Button_cnf selects a present; the PresentPanel is
				// searched under the hit object's parent.
				if (lastHitObjName == "Button_cnf")
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					PresentPanel pp = lastHitParentGO.GetComponentInChildren<PresentPanel>();
					if (null != pp)
					{
						m_Selected = pp;
						m_Mode = 500;
					}
				}

				// The tap is consumed whether or not a present was selected.
				ResetButton();
			}
			else
			if (isLongPress == true)
			{
				// Long presses are dropped while the dialog collider is enabled.
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}

				if (null != longPressButton)
				{
					UnitPanel up = longPressedGO.GetComponent<UnitPanel>();
					// A long press opens unit detail only for a unit with a nonzero user_id; other
					// panels ignore it.
					if (null != up && up.unit != null && up.unit.user_id != 0)
					{
						MMUnitDetail.SetUnitData(up.unit);
						MainMenu.Instance.UnitDetail();
						WaitClose();
					}
				}
				ResetButton();
			}
			else
			if (closeRequest == true)
			{
				Close(true);
			}
			break;

		case 2000:
			// パーティ上限を越える等の処理から抜ける
			if (m_dialog.button != DlgButton.None)
			{
				// The refused present stays in the list and can be tried again later.
				m_Mode = 100;
			}
			break;

		case 30000:
			if (MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
			{
				m_Mode = 1;
			}
			break;
		}
	}

	//----------------------------------
	// プレゼント対象のみ入ったデータからUIを作る
	//----------------------------------
	public void CreatePresentMenu()
	{
		// With no presents only an empty list is made, so later calls that use m_List still find
		// one.
		if (ClientData.m_Presents == null || ClientData.m_Presents.Count == 0)
		{
			m_List = new System.Collections.Generic.List<PresentPanel>(200);
			return;
		}

		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new System.Collections.Generic.List<PresentPanel>(200);
		}

		Transform clone = null;

		for(int i = 0;i < ClientData.m_Presents.Count;i++)
		{
			// Each clone is put under the template's parent with zero position and unit scale, so
			// the grid can lay it out when repositionNow is set.
			if (m_List.Count == 0)
			{
				// 最初の１回目
				clone = m_OriginalButton.transform;
			}
			else
			{
				// コピー
				clone = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				clone.parent = m_OriginalButton.parent;
				clone.localPosition = Vector3.zero;
				clone.localScale = Vector3.one;
			}

			// 名前をつける
			clone.name = string.Format("{0:000}", m_List.Count);

			// パネルに絵を貼る
			PresentPanel pp = clone.GetComponent<PresentPanel>();

			// サムネ絵は中でなんとかしてもらう
			pp.Setup(ClientData.m_Presents[i]);

			// EV_003(長押しのみ詳細のためパスを渡す)
			// 長押し用の情報を追記
			pp.unitPanel.ReadyButton(i, null, null, "UnitLong", this.gameObject);

			m_List.Add(pp);
		}

		// リストを並び替える
		m_Grid.repositionNow = true;

		// 所持プレゼント数を更新する
		MainMenu.Instance.DisplayPlayerInfo();
	}

	//----------------------------------
	// プレゼントリストのデータを組み直す
	//----------------------------------
	public void ResetPresentList()
	{
		// データが１つもなければ、１つの時はParent側で表示するので、そのまま放置
		if (ClientData.m_Presents == null || ClientData.m_Presents.Count == 0)
		{
			// On an empty cache only the list is cleared; the panel objects are not destroyed
			// here.
			m_List.Clear();
			return;
		}

		// 数を調整
		while (m_List.Count > 1 && m_List.Count > ClientData.m_Presents.Count)
		{
			// Trailing panels are destroyed until the count matches the cache, but the last panel
			// is never removed. For example, with 5 panels and 4 presents the fifth is destroyed
			// and the other four are refilled.
			PresentPanel pp = m_List[m_List.Count-1];
			m_List.Remove(pp);
			Destroy(pp.gameObject);
		}

		// データを更新する
		Transform clone = null;
		for(int i = 0;i < ClientData.m_Presents.Count;i++)
		{
			// Each remaining panel is rebound to the cache entry at its index and renamed, so
			// claiming from the middle shifts later presents up one panel.
			clone = m_List[i].transform;

			// 名前をつける
			clone.name = string.Format("{0:000}", i);

			// パネルに絵を貼る
			m_List[i].Setup(ClientData.m_Presents[i]);

			// EV_003(長押しのみ詳細のためパスを渡す)
			// 長押し用の情報を追記
			m_List[i].unitPanel.ReadyButton(i, null, null, "UnitLong", this.gameObject);
		}

		// リストを並び替える
		m_Grid.repositionNow = true;

		// 最後に受け取ったパネルアイコンが押せるままになる為、選択状態をクリアする
		if (m_Selected != null) {
			m_Selected = null;
			ResetButton();
		}
	}
}
