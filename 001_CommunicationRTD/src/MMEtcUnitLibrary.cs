/*
 * Shows the unit library one page at a time. Every master unit with a nonzero g_id becomes an
 * entry; units whose unlock bit is off get level data 0 unless m_Force is set. Entries are sorted
 * with ClientData.Compare_zukan and split into pages of GlobalDefines.UnitList_UsePagingCount.
 * SetUnitList builds all entries and the current page; ClickPageBack and ClickPageNext wrap the
 * page and start an out animation, after which modes 110 to 122 rebuild the page through
 * SetUnitPageList and play it back in. The unit sort kind is saved on entry and restored on close.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// ユニット図鑑
public class MMEtcUnitLibrary : UIMenuCtrl
{
	// ユニット図鑑強制的に表示する
	public static bool m_Force = false;

	// ユニットリストに対する前提条件.
	public UIDraggablePanel	m_DragPanel;
	public UIGrid	m_Grid;
	public Transform	m_OriginalButton;
	public UILabel m_InfoBar_unitNum;		// 図鑑登録数の表示

	// ユニットリスト.
	List<MasterDataRTD.UnitData> m_Units;
	/// <summary>
	/// m_Units holds every library entry in sorted order. m_List holds only the current page's
	/// panels, the first of which is m_OriginalButton itself.
	/// </summary>
	List<UnitPanel> m_List;

	/// <summary>
	/// Saved in mode 0 and written back on close, so leaving the library restores the player's unit
	/// sort.
	/// </summary>
	ClientData.E_SORT m_orgUnitSortKind;

	[SerializeField]
	private UILabel m_NowPage;
	[SerializeField]
	private UILabel m_MaxPage;
	/// <summary>
	/// Page count, rounded up: 45 entries with 20 per page give 3.
	/// </summary>
	private int m_LibraryMax = 0;
	/// <summary>
	/// Zero-based current page; it is shown plus one and kept between openings of this component.
	/// </summary>
	private int m_NowPageCount = 0;

	[SerializeField]
	private GameObject m_PagingAnimRoot = null;
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey = "MT_ETC_ZUKAN";
		m_UnderMessageKey = "MS_ETC_ZUKAN";
		m_HelpKey = "MH_ETC_ZUKAN";

		// Destroys the clones, keeps the template, and drops both lists so SetUnitList allocates
		// them again.
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				if (m_OriginalButton != m_List[i].transform)
				{
					Destroy(m_List[i].transform.gameObject);
				}
			}

			m_List.Clear();
			m_List = null;

			m_Units = null;

			Util.GcCollect();
		}

		m_DragPanel.ResetMomentum();
	}

	// Update
	protected void Update()
	{
		if (BaseUpdate() == false)
			return;

		UnitPanel up;

		switch (m_Mode)
		{
		case 0:
			m_orgUnitSortKind = ClientData.m_UnitSortKind;
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				m_Mode++;
			}
			break;

		// アイコンをロードする
		case 1:
			IconAssetBundleManager.Instance.SetRequestUnitIconByUnitLibrary();
			m_Mode++;
			break;

		case 2:
			if (IconAssetBundleManager.Instance.IsLoading() == false)
			{
				SetUnitList();
				Open();
				m_Mode++;
			}
			break;

		case 3:
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;

		case 110:
			// Back paging rebuilds the page once the out animation started in ClickPageBack ends,
			// then plays UI_reverse_in. Modes 120 to 122 do the same forward with UI_in.
			if (!m_PagingAnimRoot.animation.isPlaying)
			{
				SetUnitPageList();
				m_Mode++;
			}
			break;

		case 111:
			m_PagingAnimRoot.animation.Play("UI_reverse_in");
			m_Mode++;
			break;

		case 112:
			if (!m_PagingAnimRoot.animation.isPlaying)
			{
				m_Mode = 100;
			}
			break;

		case 120:
			if (!m_PagingAnimRoot.animation.isPlaying)
			{
				SetUnitPageList();
				m_Mode++;
			}
			break;

		case 121:
			m_PagingAnimRoot.animation.Play("UI_in");
			m_Mode++;
			break;

		case 122:
			if (!m_PagingAnimRoot.animation.isPlaying)
			{
				m_Mode = 100;
			}
			break;

		//-----------------------------------
		//
		//	ここからはノーマルリストと同じ
		//
		//-----------------------------------
		case 100:
			if (isClick == true)
			{
				up = lastHitGO.GetComponent<UnitPanel>();

				// Noneはタッチしない。
				if (null != up && up.unit.unit_id > 0)
				{
					// Entries whose unit_id is 0 ignore taps. The others store the unit for
					// detail, clear its new flag and ask the parent UI for UnitDetail.
					MMUnitDetail.SetZukanUnitData(up.unit);
					up.ClearNewFlag();

					// 次のメニューへ
					parentUI.SendMessage("UnitDetail");
				}
				ResetButton();
			}
			else
			if (isLongPress == true)
			{
				// ダイアログが操作不能でこのコールバックが呼ばれたなら処理棄却
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}

				if (null != longPressButton)
				{
					up = longPressedGO.GetComponent<UnitPanel>();
					// A long press does the same as a tap.
					if (null != up && up.unit.unit_id > 0)
					{
						MMUnitDetail.SetZukanUnitData(up.unit);
						up.ClearNewFlag();

						// 次のメニューへ
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
			}
			else
			if (closeRequest == true)
			{
				ClientData.m_UnitSortKind = m_orgUnitSortKind;
				Close(true);
			}
			break;
		}
	}

	void SetUnitList()
	{
		// ソートボタン一時的に除外
		MainMenu.Instance.SetActiveSort(false);
		
		// The list group and page are shared statics. Coming from another group resets the scroll
		// and starts at page 0; a changed page resets the scroll and records this page.
		if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.LIBRARY) {
			m_DragPanel.ResetPosition();
			m_NowPageCount = 0;
		} else if (UIMenuCtrl.m_UnitListPage != m_NowPageCount) {
			m_DragPanel.ResetPosition();
			UIMenuCtrl.m_UnitListPage = m_NowPageCount;
		}
		
		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.LIBRARY;
		
		if (m_List != null)
		{
			// Both lists are reused when they exist, but m_Units is refilled from scratch on each
			// call.
			m_Units.Clear();
			m_List.Clear();
		}
		else
		{
			m_Units = new List<MasterDataRTD.UnitData>(ClientData.m_UnitMaster.Length);
			m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
		}

		// 所持ユニットのリストを作る
		for (int i = 0; i < ClientData.m_UnitMaster.Length; i++)
		{
			// Entries with g_id 0 are skipped here and in the total count below.
			if (ClientData.m_UnitMaster[i].g_id == 0)
				continue;

			MasterDataRTD.UnitData work_data = new MasterDataRTD.UnitData();
			
			if (!SaveDataManager.m_UnitUnlockFlag.GetBit(ClientData.m_UnitMaster[i].flag_no) && m_Force == false)
			{
				// 未取得ユニットは表示上職業をNoneにしてしまって、アイコンも表示できるようにする
				work_data.SetLevelData(0, 1);
				work_data.master = ClientData.m_UnitMaster[i];
			}
			else
			{
				work_data.SetLevelData(ClientData.m_UnitMaster[i].id, 1);
			}

			m_Units.Add(work_data);
		}
		
		m_LibraryMax = m_Units.Count / GlobalDefines.UnitList_UsePagingCount;
		if (m_Units.Count % GlobalDefines.UnitList_UsePagingCount > 0)
			m_LibraryMax += 1;
		
		m_NowPage.text = (m_NowPageCount + 1).ToString();
		m_MaxPage.text = m_LibraryMax.ToString();
		
		m_Units.Sort(ClientData.Compare_zukan);

		Transform clone = null;
		UnitPanel up = null;

		// Page slice: with 20 per page, page 2 covers indices 40 to 59 and stops early at the end
		// of m_Units.
		int s = m_NowPageCount * GlobalDefines.UnitList_UsePagingCount;
		int e = s + GlobalDefines.UnitList_UsePagingCount;
		int objIndex = 0;
		
		for (int i = s; i < e; i++)
		{
			if (i >= m_Units.Count) { break; }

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

			// パネルに絵を貼る
			up = clone.GetComponentInChildren<UnitPanel>();
			up.SetupZukan(m_Units[i], m_Units[i].master.g_id);
			// objIndex restarts at 0 on each page, so the button index is the position within the
			// page.
			up.ReadyButton(objIndex, "Unit", this.gameObject, "UnitLong", this.gameObject);
			objIndex++;

			// 名前をつける
			clone.name = string.Format("{0:000}", m_List.Count);
			m_List.Add(up);
		}

		// カードの並び無いを更新する。
		m_Grid.repositionNow = true;
		
		// 図鑑総数を表示
		int totalCount = 0;
		int iCountMax = 0;
		// ゲーム内全てのキャラ数をカウント
		for (int i = 0; i < ClientData.m_UnitMaster.Length; i++)
		{
			// id 0
			if (ClientData.m_UnitMaster[i].g_id == 0)
				continue;
			
			iCountMax++;
			if(m_Force)totalCount++;
		}
		// Without m_Force the registered count comes from the login data instead of the entries
		// counted above.
		if(!m_Force)
		{
			//図鑑総合数取得
			totalCount = ClientData.m_PlayerLogin.GetTotalOpenCollectCount(true);
		}
		
		// Shown as registered/total, for example 12/150.
		m_InfoBar_unitNum.text = "" + totalCount + "/" + iCountMax;
	}

	void SetUnitPageList()
	{
		// コピーしたオブジェクトを削除する
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				if (m_OriginalButton != m_List[i].transform)
				{
					Destroy(m_List[i].transform.gameObject);
					// Destroy only takes effect at the end of the frame, so the clone is also
					// detached from the grid's parent at once.
					m_List[i].transform.parent = null;
				}
			}

			m_List.Clear();
			Util.GcCollect();
		}
		
		MainMenu.Instance.SetActiveSort(false);
		
		m_NowPage.text = (m_NowPageCount + 1).ToString();
		m_MaxPage.text = m_LibraryMax.ToString();
		
		// The scroll returns to the top of the new page.
		m_DragPanel.ResetPosition();
		
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<UnitPanel>();
		}

		Transform clone = null;
		UnitPanel up = null;

		int s = m_NowPageCount * GlobalDefines.UnitList_UsePagingCount;
		int e = s + GlobalDefines.UnitList_UsePagingCount;
		int objIndex = 0;
		
		for (int i = s; i < e; i++)
		{
			if (i >= m_Units.Count) { break; }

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

			// パネルに絵を貼る
			up = clone.GetComponentInChildren<UnitPanel>();
			up.SetupZukan(m_Units[i], m_Units[i].master.g_id);
			up.ReadyButton(objIndex, "Unit", this.gameObject, "UnitLong", this.gameObject);
			objIndex++;

			// 名前をつける
			clone.name = string.Format("{0:000}", m_List.Count);
			m_List.Add(up);
		}

		// カードの並び無いを更新する。
		m_Grid.repositionNow = true;
	}
	
	public void ClickPageBack()
	{
		// Paging is ignored unless the list is idle and no page animation is playing, so presses
		// cannot stack.
		if (m_Mode != 100 || m_PagingAnimRoot.animation.isPlaying)
			return;
		
		m_NowPageCount--;
		// Going back from page 0 wraps to the last page, m_LibraryMax - 1.
		if (m_NowPageCount < 0) { m_NowPageCount = m_LibraryMax - 1; }
		UIMenuCtrl.m_UnitListPage = m_NowPageCount;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

		m_PagingAnimRoot.animation.Play("UI_reverse_out");
		m_Mode = 110;
	}
	
	public void ClickPageNext()
	{
		if (m_Mode != 100 || m_PagingAnimRoot.animation.isPlaying)
			return;

		m_NowPageCount++;
		// Going past the last page wraps to page 0.
		if (m_NowPageCount >= m_LibraryMax) { m_NowPageCount = 0; }
		UIMenuCtrl.m_UnitListPage = m_NowPageCount;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

		m_PagingAnimRoot.animation.Play("UI_out");
		m_Mode = 120;
	}
}
