/*
 * Holds two layouts of a list, a scrolling default one and a back/next paging one, and switches
 * between them. Switching swaps the active objects, resizes the touch collider and retargets
 * dragging. Callers get the active drag panel, grid and template button through getters, so they
 * build into whichever layout is live. Page turns run as a small sequence on m_Seq. A page button
 * plays an outgoing animation and sets state 10 or 20; Update waits for that animation, sends the
 * registered message to the target given to SetPagingCallback, then plays the incoming animation.
 * On an iPhone 5 display the list areas are made 176 units taller, with the extra height added at
 * the bottom.
 */
using UnityEngine;

/*
 * アクセサリメニュー面
 */
public class MMUnitAccessoryList : UIMenuCtrl
{
//-----------------------------------------------------------------------------
// private :
//-----------------------------------------------------------------------------
	Vector3 m_DefaultCenter = new Vector3(0f, 20f, 0.0f);
	/// <summary>
	/// Collider shape per layout: the paging layout is shorter (454 against 530) and its center
	/// sits lower (-17 against 20).
	/// </summary>
	Vector3 m_DefaultSize = new Vector3(640f, 530f, 0.0f);
	
	Vector3 m_PagingCenter = new Vector3(0f, -17f, 0.0f);
	Vector3 m_PagingSize = new Vector3(640f, 454f, 0.0f);

//-----------------------------------------------------------------------------
// property:
//-----------------------------------------------------------------------------
	// 大枠方式リスト定義
	[SerializeField] GameObject m_Default = null;
	[SerializeField] UIDraggablePanel m_DefaultDraggablePanel = null;	// ドラッグパネル (Default)
	[SerializeField] UIGrid m_DefaultGrid = null;				// グリッドコンポーネント (Default)
	[SerializeField] Transform	m_DefaultOriginalButton = null;	// オリジナルボタン (Default)
	
	// バックネクスト方式リスト定義
	[SerializeField] GameObject m_Paging = null;
	[SerializeField] UIDraggablePanel m_PagingDraggablePanel = null;	// ドラッグパネル (Paging)
	[SerializeField] UIGrid m_PagingGrid = null;				// グリッドコンポーネント (Paging)
	[SerializeField] Transform	m_PagingOriginalButton = null;	// オリジナルボタン (Paging)

	[SerializeField] BoxCollider m_ListCollider = null;			// ボタンから伝播
	[SerializeField] UILabel m_NowPage = null;
	[SerializeField] UILabel m_MaxPage = null;

	// ページング用
	bool m_isPagingList;
	GameObject m_TouchCallbackObj;		// タッチ時に送るメッセージの送り先
	string m_backMessage;				// 戻るボタンを選択した時のメッセージ
	string m_nextMessage;				// 次へボタンを選択した時のメッセージ

	// ページアニメーション用
	[SerializeField] GameObject m_PagingAnimRoot = null;	// ページアニメルート
	/// <summary>
	/// When false, a page turn sends its message and returns straight to state 0 without incoming
	/// animation; NowAnimation then always reports false.
	/// </summary>
	bool m_UseAnimation;					// アニメーションを使うか

	[SerializeField] private UIScrollBar m_PagingScrollBar;	// スクロールバー(Add 2013-10-16 iPhone5対応)
	[SerializeField] private UIPanel m_PagingScrollPanel;	// リストのパネルコンポーネント(Add 2013-10-16 iPhone5対応)

//-----------------------------------------------------------------------------
// methods :
//-----------------------------------------------------------------------------
	/*
	 * MonoBehaviour関数
	 */
	protected override void Start()
	{
		// Starts in the default layout with no callback target. The one-off iPhone 5 resize of the
		// paging objects happens here, so it is applied only once.
		base.Start();

		m_isPagingList = false;
		m_TouchCallbackObj = null;

		//iPhone5, iPhone5cの場合の処理
		if (SystemUtility.is_iPhone5_Display())
		{
			SettingPagingObj();
		}
	}

	/*
	 * リセット処理
	 */
	public override void Reset ()
	{
		// Re-applies the current layout, which restores the collider and drag target, and stops
		// any leftover scroll momentum on both panels.
		base.Reset();

		// パネル位置のリセットをしておく
		UsePagingList(m_isPagingList);
		m_DefaultDraggablePanel.ResetMomentum();
		m_PagingDraggablePanel.ResetMomentum();
	}
	/*
	 * 更新期間.
	 */
	protected void Update()
	{
		if (BaseUpdate() == false)
		{
			return;
		}
		
		// ページング処理
		if (m_isPagingList == false){ return; }

		// States 10 and 20 are set only by ClickPageBack and ClickPageNext; the message is sent
		// only after the outgoing animation has stopped.
		switch (m_Seq)
		{
		case 10:	//戻る処理
			if (m_PagingAnimRoot.animation.isPlaying == false)
			{
				if (m_TouchCallbackObj != null
				&& m_backMessage != null)
				{
					m_TouchCallbackObj.SendMessage(m_backMessage);
				}
				
				if (m_UseAnimation == true)
				{
					m_Seq++;
				}
				else
				{
					m_Seq = 0;
				}
			}
			break;
		case 11:	// 戻る処理アニメーション
			// Plays the incoming animation and re-checks whether the scroll bar is needed.
			// Returning to state 0 lets the page buttons work again.
			m_PagingAnimRoot.animation.Play ("UI_reverse_in");
			CheckActive_ScrollBar();
			m_Seq = 0;
			break;
			
		case 20:	//次へ処理
			if (m_PagingAnimRoot.animation.isPlaying == false)
			{
				if (m_TouchCallbackObj != null
				&& m_nextMessage != null)
				{
					m_TouchCallbackObj.SendMessage(m_nextMessage);
				}
				
				if (m_UseAnimation == true)
				{
					m_Seq++;
				}
				else
				{
					m_Seq = 0;
				}
			}
			break;
		case 21:	// 次へ処理アニメーション
			m_PagingAnimRoot.animation.Play ("UI_in");
			CheckActive_ScrollBar();
			m_Seq = 0;
			break;
		}
	}

//-----------------------------------------------------------------------------
// Access Methods
//-----------------------------------------------------------------------------
	/*
	 * リストをディフォルト配置かバック/ネクスト方式か
	 */
	public void UsePagingList(bool use)
	{
		// The flag is stored even while this object is inactive, but objects and collider change
		// only while it is active; Reset applies them again later.
		m_isPagingList = use;
		
		if (gameObject.activeSelf)
		{
			if (use == true)
			{
				m_Default.SetActiveRecursively(false);
				m_Paging.SetActiveRecursively(true);

				m_ListCollider.center = m_PagingCenter;
				m_ListCollider.size = m_PagingSize;

				//iPhone5, iPhone5cの場合の処理
				if (SystemUtility.is_iPhone5_Display())
				{
					// iPhone 5: the center moves down 88 and the height grows 176. For paging,
					// center y -17 becomes -105 and height 454 becomes 630, so the top edge stays
					// put and only the bottom extends.
					Vector3 setCenter = m_PagingCenter;
					setCenter.y -= 88.0f;
					m_ListCollider.center = setCenter;
					Vector3 setSize = m_PagingSize;
					setSize.y += 176.0f;
					m_ListCollider.size = setSize;
				}
			}
			else
			{
				m_Default.SetActiveRecursively(true);
				m_Paging.SetActiveRecursively(false);

				m_ListCollider.center = m_DefaultCenter;
				m_ListCollider.size = m_DefaultSize;

				//iPhone5, iPhone5cの場合の処理
				if (SystemUtility.is_iPhone5_Display())
				{
					Vector3 setCenter = m_DefaultCenter;
					setCenter.y -= 88.0f;
					m_ListCollider.center = setCenter;
					Vector3 setSize = m_DefaultSize;
					setSize.y += 176.0f;
					m_ListCollider.size = setSize;
				}
			}
			
			// ドラッグさせる対象のパネル差し替え
			UIDragPanelContents dragContents = gameObject.GetComponent<UIDragPanelContents>();
			if (dragContents != null)
			{
				dragContents.draggablePanel = GetActiveDraggablePanel();
			}
		}
	}
	/*
	 * アクティブリストを得る
	 */
	public UIDraggablePanel GetActiveDraggablePanel()
	{
		if (m_isPagingList)
		{
			return m_PagingDraggablePanel;
		}
		return m_DefaultDraggablePanel;
	}
	public UIGrid GetActiveGrid()
	{
		if (m_isPagingList)
		{
			return m_PagingGrid;
		}
		return m_DefaultGrid;
	}
	public Transform GetActiveOriginalButton()
	{
		if (m_isPagingList)
		{
			return m_PagingOriginalButton;
		}
		return m_DefaultOriginalButton;
	}
	/*
	 * ページ描画
	 */
	public void SetPageNumber(int nowPage, int maxPage)
	{
		// Unity objects test false when unassigned, so a missing label is skipped.
		if (m_NowPage)
		{
			m_NowPage.text = nowPage.ToString();
		}
		if (m_MaxPage)
		{
			m_MaxPage.text = maxPage.ToString();
		}
	}

	public void SetPagingCallback(GameObject TouchCallbackObj, string backMessage, string nextMessage, bool Anime)
	{
		// Passing a null target or null messages turns page buttons off, since ClickPageBack and
		// ClickPageNext require both.
		m_TouchCallbackObj = TouchCallbackObj;
		m_backMessage = backMessage;
		m_nextMessage = nextMessage;
		m_UseAnimation = Anime;
	}
	/*
	 * ページングですか
	 */
	public bool GetUsePaging()
	{
		return m_isPagingList;
	}
	/*
	 * アニメーション操作なしの判定
	 */
	public bool NowAnimation()
	{
		// True only in paging mode with animation enabled while a turn is running or the page
		// animation is still playing.
		if (m_isPagingList == true
		&& m_UseAnimation == true
		&& (m_Seq != 0 || m_PagingAnimRoot.animation.isPlaying == true))
		{
			return true;
		}
		return false;
	}

//-----------------------------------------------------------------------------
// UIコールバック関数
//-----------------------------------------------------------------------------
//ページング処理ボタンの入力通知................................................
	public void ClickPageBack()
	{
		// A press is ignored while a turn is running, an animation is playing, or no target or
		// message is registered.
		if (m_isPagingList == true
		&& m_Seq == 0
		&& m_PagingAnimRoot.animation.isPlaying == false
		&& m_TouchCallbackObj != null
		&& m_backMessage != null)
		{
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			
			if (m_UseAnimation == true)
			{
				m_PagingAnimRoot.animation.Play ("UI_reverse_out");
			}
			m_Seq = 10;
		}
	}
	
	public void ClickPageNext()
	{
		if (m_isPagingList == true
		&& m_Seq == 0
		&& m_PagingAnimRoot.animation.isPlaying == false
		&& m_TouchCallbackObj != null
		&& m_nextMessage != null)
		{
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			
			if (m_UseAnimation == true)
			{
				m_PagingAnimRoot.animation.Play ("UI_out");
			}
			m_Seq = 20;
		}
	}
	

	//iPhone5, iPhone5c対応に伴うページングオブジェクト調整処理
	private void SettingPagingObj()
	{
		//パネルコンポーネント/コライダーのサイズ調整
		if (m_PagingScrollPanel != null)
		{
			// NGUI clipRange holds center in x,y and size in z,w. Lowering the center 88 and
			// adding 176 to the height leaves the top edge unchanged (-88 + 88 = 0) and moves the
			// bottom down by 176; the collider gets the same change.
			Vector4 adjustClipRange = m_PagingScrollPanel.clipRange;
			adjustClipRange.y -= 88.0f;
			adjustClipRange.w += 176.0f;
			m_PagingScrollPanel.clipRange = adjustClipRange;

			BoxCollider adjustCollider = gameObject.GetComponent<BoxCollider>();
			Vector3 adjustCenter = adjustCollider.center;
			adjustCenter.y -= 88.0f;
			adjustCollider.center = adjustCenter;

			Vector3 adjustSize = adjustCollider.size;
			adjustSize.y += 176.0f;
			adjustCollider.size = adjustSize;
		}

		//スクロールバー(背景/前景)のサイズ調整
		if (m_PagingScrollBar != null)
		{
			Vector3 adjustSize = Vector3.zero;

			// Both scroll bar sprites are stretched by the same 176 units in height.
			adjustSize = m_PagingScrollBar.background.transform.localScale;
			adjustSize.y += 176.0f;
			m_PagingScrollBar.background.transform.localScale = adjustSize;
			
			adjustSize = m_PagingScrollBar.foreground.transform.localScale;
			adjustSize.y += 176.0f;
			m_PagingScrollBar.foreground.transform.localScale = adjustSize;
		}
	}

	//バーサイズが最大値の場合はActiveをOFFにして、それ以外はONにしておく
	private void CheckActive_ScrollBar()
	{
		// A bar size of 0.98 or more means the content almost fits the view, so the bar is hidden.
		if (m_PagingScrollBar.barSize >= 0.98f)
		{
			m_PagingScrollBar.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_PagingScrollBar.gameObject.SetActiveRecursively(true);
		}
	}
}
