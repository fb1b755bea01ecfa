/*
 * Drives a unit list that can show one of two layouts, a plain scrolling list or a paged list, and
 * keeps a matching set of panel, grid, template button, cursor circle and position fields for each
 * layout. UsePagingList chooses the layout, and every GetActive* method returns the member of the
 * chosen set, so switch the layout before reading panels or grids. A page click sets m_Seq to 10
 * or 20. Update then waits for the paging animation to stop, sends the stored callback message,
 * and can play an in-animation. LateUpdate keeps the selection circle on its target and pulses its
 * alpha, and the sort section turns a pressed button's name into the sort kind kept in ClientData.
 */
using System;
using UnityEngine;

using GlobalDefine;

/// <summary>
/// メインメニュー ユニットリスト
/// </summary>
public class MMUnitList : UIMenuCtrl
{
	//--------------------------------------------------------------
	[SerializeField]
	private GameObject m_Default;
	[SerializeField]
	private UIDraggablePanel m_DefaultDraggablePanel = null;	/// ドラッグパネル
	[SerializeField]
	private UIGrid m_DefaultGrid = null;							/// リストのグリッド
	[SerializeField]
	private Transform m_DefaultOriginalButton;					/// リストに表示させるオリジナルボタン
	[SerializeField]
	private GameObject m_DefaultIconCircle;						// アイコン選択サークル
	[SerializeField]
	private UISprite[] m_DefaultIconCircleParts;					// アイコン選択サークルの各画像部分
	[SerializeField]
	private Transform m_DefaultOriginalAcceButton;				/// リストに表示させるアクセ用オリジナルボタン
	/// <summary>
	/// m_DefaultPanelCenter and m_DefaultDragPanelPosition are the targets that
	/// SetDraggablePanelPosAndRange moves the default panel's clip and transform to.
	/// </summary>
	[SerializeField]
	private Vector2 m_DefaultPanelCenter = Vector2.zero;			// ドラッグパネルのクリップ（カート）の中心
	[SerializeField]
	private Vector3 m_DefaultDragPanelPosition = Vector3.zero;	// ドラッグパネルのpositionの中心

	/// <summary>
	/// Root of the paged layout. UsePagingList activates it and deactivates m_Default, or the
	/// reverse, so only one layout is shown at a time.
	/// </summary>
	[SerializeField]
	private GameObject m_Paging;
	[SerializeField]
	private UIDraggablePanel m_PagingDraggablePanel = null;	/// ドラッグパネル
	[SerializeField]
	private UIGrid m_PagingGrid = null;							/// リストのグリッド
	[SerializeField]
	private Transform m_PagingOriginalButton;					/// リストに表示させるオリジナルボタン
	[SerializeField]
	private GameObject m_PagingIconCircle;						// アイコン選択サークル
	[SerializeField]
	private UISprite[] m_PagingIconCircleParts;					// アイコン選択サークルの各画像部分
	[SerializeField]
	private Transform m_PagingOriginalAcceButton;				/// リストに表示させるアクセ用オリジナルボタン
	[SerializeField]
	private Vector2 m_PagingPanelCenter = Vector2.zero;			// ドラッグパネルのクリップ（カート）の中心
	[SerializeField]
	private Vector3 m_PagingDragPanelPosition = Vector3.zero;	// ドラッグパネルのpositionの中心

	/// <summary>
	/// Chooses which template button is shown in the list: the unit one or the accessory one.
	/// UseOriginalButton activates the choice and GetActiveOriginalButton returns it.
	/// </summary>
	public enum USE_ORIGINAL_BUTTON
	{
		ORIGINAL_BUTTON_UNIT,
		ORIGINAL_BUTTON_ACCE,
	};
	/// <summary>
	/// Kept so that Reset can apply the same choice again.
	/// </summary>
	private USE_ORIGINAL_BUTTON m_UseButtonFlag = USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT;	// ボタンに表示するテキストのフラグ
	[SerializeField]
	private BoxCollider m_ListCollider = null;

	/// <summary>
	/// UsePagingList copies these onto m_ListCollider. On the taller display it adds 176 to the
	/// height and lowers the center by 88, half of that, so the top edge stays put: the height goes
	/// from 530 to 706, the center from 20 to -68, and the top stays at 285 (20+265 = -68+353).
	/// </summary>
	private Vector3 m_DefaultCenter = new Vector3(  0.0f, 20.0f, 0.0f );
	private Vector3 m_DefaultSize   = new Vector3(640.0f, 530.0f, 0.0f );
	
	/// <summary>
	/// The same rule applies to the paged layout: the height goes from 478 to 654, the center from
	/// -5 to -93, and the top edge stays at 234.
	/// </summary>
	private Vector3 m_PagingCenter = new Vector3(  0.0f, -5.0f, 0.0f );
	private Vector3 m_PagingSize   = new Vector3(640.0f, 478.0f, 0.0f );
	

	//--------------------------------------------------------------
	// UIText
	[SerializeField]
	private UILabel m_NowPage;
	
	[SerializeField]
	private UILabel m_MaxPage;
	
	//--------------------------------------------------------------
	// 
	private bool m_isPagingList = false;
	
	/// <summary>
	/// Set by SetPagingCallback. After a page click, Update sends the back or next message to this
	/// object with SendMessage.
	/// </summary>
	private GameObject m_TouchCallbackObj = null;
	private string m_backMessage = null;
	private string m_nextMessage = null;
	
	[SerializeField]
	private GameObject m_PagingAnimRoot;
	
	/// <summary>
	/// When true, page turns play an out-animation before the callback and an in-animation after
	/// it.
	/// </summary>
	private bool m_UseAnimation = false;
	
	[SerializeField]
	private UIScrollBar m_PagingScrollBar;
	
	[SerializeField]
	private UIPanel m_PagingScrollPanel;

	private Transform m_SelectObject;			// カーソルの対象
	private bool m_CircleAnim;					// カーソルのアニメーション有無
	/// <summary>
	/// Kept between 0.15 and 1.0 by CursorUpdate. It is applied to every sprite of the active
	/// circle.
	/// </summary>
	private float m_IconAlpha;					// カーソルのアルファ値
	/// <summary>
	/// Its sign flips at each alpha bound, so the circle fades out and back in.
	/// </summary>
	public float m_SpriteAnimeSpeed;			// カーソルの点滅速度
	/// <summary>
	/// Running total of the heights added by ChangeScrollAreaHeight. ResetScrollAreaHeight undoes
	/// it, and SetDraggablePanelPosAndRange lowers the clip center by half of it.
	/// </summary>
	private float m_ScrollHeightShift;			// スクロール領域の高さの変化量
	
	protected override void Start()
	{
		base.Start();
		m_isPagingList = false;
		m_TouchCallbackObj = null;

		// On the taller display the paged scroll panel, its bar and this object's collider are
		// stretched by 176 once, here.
		if( SystemUtility.is_iPhone5_Display() == true )
		{
			SettingPagingObj();	
		}
		
		m_ScrollHeightShift = 0.0f;
	}
	
	// 再初期化
	public override void Reset()
	{
		base.Reset();
		
		// The height changes are undone before UsePagingList sets the collider's base size, so the
		// undo does not change that size again.
		ResetScrollAreaHeight();
		// UsePagingList and UseOriginalButton only change objects while this object is active, so
		// the stored choices are applied again here.
		UsePagingList( m_isPagingList );
		UseOriginalButton( m_UseButtonFlag );
		
		// Clears any drag motion left over on both panels, so the list does not keep scrolling
		// after being reopened.
		m_DefaultDraggablePanel.ResetMomentum();
		m_PagingDraggablePanel.ResetMomentum();
		
		m_SelectObject = null;
		
		m_CircleAnim = false;
		
		// The sort dialog is closed and hidden and the sort button is re-enabled, so a reopened
		// list starts without the dialog.
		m_DialogSortType.Close();
		m_DialogSortType.gameObject.SetActive( false );
		SetSortButtonEnable( true );
		UpdateSortBtnLabel();
	}
	
	//--------------------------------------------------------------
	// 制御
	protected void Update()
	{
		if (BaseUpdate() == false){
			return;
		}
		
		// The page-turn sequence below only runs for the paged list.
		if( m_isPagingList == false ){
			return;
		}
		
		switch( m_Seq ){
			case 0:
				break;
			
			// Waits until the out-animation started in ClickPageBack ends, so the callback runs
			// after it. Without animation nothing is playing and the message is sent on the first
			// frame.
			case 10:	// 前ページへボタン押下
				if( m_PagingAnimRoot.animation.isPlaying == false )
				{
					if(m_TouchCallbackObj != null &&
					   m_backMessage != null         )
					{
						m_TouchCallbackObj.SendMessage(m_backMessage);
					}
					
					// With animation the next frame plays the in-animation (step 11). Without it
					// the sequence returns to idle at once.
					if(m_UseAnimation == true){
						m_Seq++;
					}
					else
					{
						m_Seq = 0;
					}
				}
					
				break;
			
			case 11:	// 前ページへ再生
				m_PagingAnimRoot.animation.Play( "UI_reverse_in" );
				// After the new page arrives, the scroll bar is shown only if the content is
				// taller than the view.
				CheckActive_ScrollBar();
				m_Seq = 0;
				break;
			
			
			case 20:	// 次ページへボタン押下
				if( m_PagingAnimRoot.animation.isPlaying == false )
				{
					if(m_TouchCallbackObj != null &&
					   m_nextMessage         != null     )
					{
						m_TouchCallbackObj.SendMessage(m_nextMessage);
					}

					if(m_UseAnimation == true){
						m_Seq++;
					}
					else
					{
						m_Seq = 0;
					}
				}
				break;
			
			case 21:	// 次ページへ再生
				m_PagingAnimRoot.animation.Play( "UI_in" );
				CheckActive_ScrollBar();
				m_Seq = 0;
				break;
		}
	}
	
	/// <summary>
	/// Runs after the Update calls of the frame, so the circle uses the target's position after
	/// this frame's movement.
	/// </summary>
	protected override void LateUpdate()
	{
		CursorUpdate();
	}

	public override void ParentClose()
	{
		base.ParentClose();

		// The sort button stops taking clicks while the parent menu closes.
		SetSortButtonEnable( false );
	}

	/// <summary>
	/// Only the UIButtonMessage component is toggled, so the button stays visible but stops sending
	/// its message. It does nothing if the button or the component is absent.
	/// </summary>
	public void SetSortButtonEnable( bool enable )
	{
		if (m_SortButton != null)
		{
			UIButtonMessage button = m_SortButton.GetComponent<UIButtonMessage>();
			if (button != null)
			{
				button.enabled = enable;
			}
		}
	}
	
	public void UsePagingList( bool use )
	{
		// The flag is always stored, even when the objects are not changed, so the GetActive*
		// methods and Reset follow it.
		m_isPagingList = use;
		
		if( true == this.gameObject.activeSelf )
		{
			if( use == true){
				m_Default.SetActiveRecursively( false );
				m_Paging.SetActiveRecursively( true );
				
				m_ListCollider.center = m_PagingCenter;
				m_ListCollider.size   = m_PagingSize;
				
				if( SystemUtility.is_iPhone5_Display() == true )
				{
					Vector3 Center = m_PagingCenter;
					Center.y -= 88.0f;
					m_ListCollider.center = Center;
					
					Vector3 Size = m_PagingSize;
					Size.y   += 176.0f;
					m_ListCollider.size   = Size;
				}
				
				// Hides the cursor circle of the layout being left. SetCursorTarget and
				// CursorUpdate then use the circle of the new layout.
				m_DefaultIconCircle.SetActive( false );
			}
			else{
				m_Default.SetActiveRecursively( true );
				m_Paging.SetActiveRecursively( false );
				
				m_ListCollider.center = m_DefaultCenter;
				m_ListCollider.size   = m_DefaultSize;
				
				if( SystemUtility.is_iPhone5_Display() == true )
				{
					Vector3 Center = m_DefaultCenter;
					Center.y -= 88.0f;
					m_ListCollider.center = Center;
					
					Vector3 Size = m_DefaultSize;
					Size.y   += 176.0f;
					m_ListCollider.size   = Size;
				}
				
				m_PagingIconCircle.SetActive( false );
			}
			
			// Points the UIDragPanelContents on this object at the newly active panel, so drags on
			// the list collider scroll the visible list.
			UIDragPanelContents panel = gameObject.GetComponent<UIDragPanelContents>();
			if( panel != null ){
				panel.draggablePanel = GetActiveDraggablePanel();
			}
		}
	}

	/// ボタンタイプ変異
	public void UseOriginalButton( USE_ORIGINAL_BUTTON UseButton )
	{
		m_UseButtonFlag = UseButton;

		if( true == gameObject.activeSelf)
		{
			if( m_isPagingList == true)
			{
				if( m_UseButtonFlag == USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT )
				{
					m_PagingOriginalButton.gameObject.SetActive(true);
					m_PagingOriginalAcceButton.gameObject.SetActive(false);
				}
				else
				{
					m_PagingOriginalButton.gameObject.SetActive(false);
					m_PagingOriginalAcceButton.gameObject.SetActive(true);
				}
				// Reposition lays the grid out again once only one template button is active.
				m_PagingGrid.Reposition();
			}else{
				if( m_UseButtonFlag == USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT )
				{
					m_DefaultOriginalButton.gameObject.SetActive(true);
					m_DefaultOriginalAcceButton.gameObject.SetActive(false);
				}
				else
				{
					m_DefaultOriginalButton.gameObject.SetActive(false);
					m_DefaultOriginalAcceButton.gameObject.SetActive(true);
				}
				m_DefaultGrid.Reposition();
			}
		}
	}
	
	// カーソルの位置、動き方の設定
	public void SetCursorTarget(Transform cursorTarget , bool Anime)
	{
		// Places the circle at once. CursorUpdate keeps it on the target each frame after that. A
		// null target hides the circle.
		GameObject IconCircle = GetActiveIconCircle();
		m_SelectObject = cursorTarget;
		
		m_CircleAnim = Anime;
		if(m_SelectObject != null)
		{
			if(IconCircle.activeSelf == false)
			{
				IconCircle.SetActive(true);
				
			}
			
			if(m_CircleAnim == true )
			{
				IconCircle.animation.Play("select_cursor");
			}
			
			Vector3 SelectPos = m_SelectObject.position;	
			// Keeps the circle's own z, so only x and y follow the target and its depth is kept.
			SelectPos.z = IconCircle.transform.position.z;
			
			IconCircle.transform.position = SelectPos;
			
		}
		else
		{
			if( IconCircle.activeSelf == true )
			{
				IconCircle.SetActive(false);
			}
		}
	}
	
	
	// カーソルの更新
	public void CursorUpdate()
	{
		GameObject IconCircle = GetActiveIconCircle();
		if( m_SelectObject != null)
		{
			if(IconCircle != null)
			{
				if(IconCircle.activeSelf == false)
				{
					IconCircle.SetActive(true);
					// The select animation replays only when the circle turns on, not on every
					// frame.
					if( m_CircleAnim == true)
					{
						IconCircle.animation.Play("select_cursor");
					}	
				}
				
				Vector3 SelectPos = m_SelectObject.position;	
				SelectPos.z = IconCircle.transform.position.z;
				
				IconCircle.transform.position = SelectPos;
			}
		}else
		{
			if( IconCircle.activeSelf == true)
			{
				IconCircle.SetActive(false);
			}
		}
		
		// 点滅
		if( IconCircle.activeSelf == true && m_CircleAnim == true )
		{
			UISprite[] CircleParts = GetActiveIconCircleParts();
			
			// For example, with speed 2 and alpha 1.0 the alpha falls to 0.15 in about 0.43 s. The
			// speed then becomes -2 and the alpha rises back to 1.0, where it flips again.
			// Starting from its default of 0, the first frame clamps the alpha to 0.15.
			m_IconAlpha -= Time.deltaTime * m_SpriteAnimeSpeed;
			
			if( m_IconAlpha < 0.15f)
			{
				m_IconAlpha = 0.15f;
				m_SpriteAnimeSpeed *= -1.0f;
			
			}else if( m_IconAlpha > 1.0f)
			{
				m_IconAlpha = 1.0f;
				m_SpriteAnimeSpeed *= -1.0f;
			}
			
			for(int i = 0; i < CircleParts.Length ;i++)
			{
				CircleParts[i].alpha = m_IconAlpha;
			}
			
		}

	}
	
	/// <summary>
	/// Each GetActive* method picks the paged or default member by m_isPagingList, so its result
	/// changes after UsePagingList.
	/// </summary>
	public UIDraggablePanel GetActiveDraggablePanel()
	{
		if( m_isPagingList == true ){
			return m_PagingDraggablePanel;
		}else{
			return m_DefaultDraggablePanel;
		}
	}
	
	public UIGrid GetActiveGrid()
	{
		if( m_isPagingList == true ){
			return m_PagingGrid;
		}else{
			return m_DefaultGrid;
		}
	}
	
	public Transform GetActiveOriginalButton()
	{
		if( m_isPagingList == true ){
			
			// Returns the accessory template only when the flag is ACCE, and the unit template
			// otherwise.
			if( m_UseButtonFlag == USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_ACCE ){
				return m_PagingOriginalAcceButton;
			}else{
				return m_PagingOriginalButton;
			}
		}else{
			if( m_UseButtonFlag == USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_ACCE ){
				return m_DefaultOriginalAcceButton;
			}else{
				return m_DefaultOriginalButton;
			}
		}
	}
	
	public GameObject GetActiveIconCircle()
	{
		if( m_isPagingList == true ){
			return m_PagingIconCircle;
		}else{
			return m_DefaultIconCircle;
		}
	}
	
	public UISprite[] GetActiveIconCircleParts()
	{
		if( m_isPagingList == true ){
			return m_PagingIconCircleParts;
		}else{
			return m_DefaultIconCircleParts;
		}
	}
	
	public Vector2 GetActivePanelCenter()
	{
		if( m_isPagingList == true ){
			return m_PagingPanelCenter;
		}else{
			return m_DefaultPanelCenter;
		}
	}
	
	public Vector3 GetActiveDragPanelPosition()
	{
		if( m_isPagingList == true ){
			return m_PagingDragPanelPosition;
		}else{
			return m_DefaultDragPanelPosition;
		}
	}
	
	// ドラッグパネルの設定（位置、範囲）
	public void SetDraggablePanelPosAndRange()
	{
		UIDraggablePanel DragPanel = GetActiveDraggablePanel();
		Vector2 PanelCenter = GetActivePanelCenter();
		Vector3 DragPanelPos = GetActiveDragPanelPosition();
		
		UIPanel SetPanel = DragPanel.GetComponent<UIPanel>();
		Vector4 SetClipRange = SetPanel.clipRange;
		
		Vector4 ChangeValue = new Vector4(0,0,0,0);

		// The differences are added to the clip range, so its x becomes PanelCenter.x and its y
		// becomes PanelCenter.y minus half the scroll shift, while z and w (the size) stay the
		// same. For example, with a center y of 0 and a shift of 100, the clip y becomes -50, and
		// -138 on the taller display.
		ChangeValue.x = ( PanelCenter.x - SetClipRange.x );
		ChangeValue.y = ( PanelCenter.y - ( m_ScrollHeightShift * 0.5f ) - SetClipRange.y );

		SetClipRange += ChangeValue;
		
		if( SystemUtility.is_iPhone5_Display() == true )
		{
			SetClipRange.y -= 88.0f;
		}
		
		SetPanel.clipRange = SetClipRange;

		//ドラッグパネルの移動
		Vector3 ChangePos = Vector3.zero;
		
		ChangePos = DragPanelPos;
		
		// Moves the panel back to its stored position so the content lines up with the new clip.
		DragPanel.ResetTransformPosition( ChangePos );
	}
		
	
	public void SetPageNumber( int nowPage,     int maxPage ){
		
		// Unity's bool test on the labels skips a label that is not assigned.
		if( m_NowPage ){
			m_NowPage.text = nowPage.ToString();
		}
		
		if( m_MaxPage ){
			m_MaxPage.text = maxPage.ToString();
		}
	}
	
	/// <summary>
	/// Page clicks do nothing until a target and the message for that direction are set. A null
	/// message turns that direction off.
	/// </summary>
	public void SetPagingCallback(GameObject TouchCallbackObj, string backMessage, string nextMessage,  bool Anime)
	{
		m_TouchCallbackObj = TouchCallbackObj;
		m_backMessage = backMessage;
		m_nextMessage = nextMessage;
		
		m_UseAnimation = Anime;
	}
	
	// ページングリストを使うかどうか
	public bool GetUsePaging()
	{
		return m_isPagingList;
	}
	
	// ページング排斥制御
	public bool NowAnimation()
	{
		// Unlike isPagingAnime, this is true only for an animated paged list, with a step pending
		// or the animation playing.
		return ( m_isPagingList == true) && ( m_UseAnimation == true) &&
		       ( m_Seq != 0 || m_PagingAnimRoot.animation.isPlaying == true );
	}
	
	// 前ページコールバック
	public void ClickPageBack()
	{
		if( m_isPagingList == true)
		{
			// A click is accepted only when idle, that is with no step pending and nothing
			// playing, and only with a callback. The sound, the out-animation and step 10 then
			// follow, and Update does the rest.
			if( m_Seq == 0 ){
				if( m_PagingAnimRoot.animation.isPlaying == false )
				{
					if( m_TouchCallbackObj != null &&
						m_backMessage      != null     )
					{
						Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
						if(m_UseAnimation == true){
							m_PagingAnimRoot.animation.Play(  "UI_reverse_out");
						}
						m_Seq = 10;
					}
				}
			}
			
		}
	}
	
	// 次ページコールバック
	public void ClickPageNext()
	{
		if( m_isPagingList == true)
		{
			// Same rules as ClickPageBack, but it plays UI_out and hands over to step 20.
			if( m_Seq == 0 ){
				if( m_PagingAnimRoot.animation.isPlaying == false )
				{
					if( m_TouchCallbackObj != null &&
						m_nextMessage      != null     )
					{
						Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
						if(m_UseAnimation == true){
							m_PagingAnimRoot.animation.Play(  "UI_out");
						}
						m_Seq = 20;
					}
				}
			}
			
		}
	}
	
	private void SettingPagingObj()
	{
		// Same shift as the collider rule: the clip center moves down 88 and the height grows by
		// 176, keeping the top edge. The scroll bar's sprites grow by 176 in y to match.
		if( m_PagingScrollPanel != null )
		{
			Vector4 SetClipRange = m_PagingScrollPanel.clipRange;
			SetClipRange.y += -88.0f;
			SetClipRange.w += 176.0f;
			
			m_PagingScrollPanel.clipRange = SetClipRange;
			
			BoxCollider obj = this.gameObject.GetComponent<BoxCollider>() as BoxCollider;
			
			Vector3 ChangeCenter = obj.center;
			ChangeCenter.y -= 88.0f;
			obj.center = ChangeCenter;
			
			
			Vector3 ChangeSize   = obj.size;	
			ChangeSize.y   += 176.0f;
			obj.size = ChangeSize;
		}
		
		if( m_PagingScrollBar != null )
		{
			Vector3 ChangeScale = Vector3.zero;
			
			ChangeScale = m_PagingScrollBar.background.transform.localScale;
			ChangeScale.y += 176.0f;
			m_PagingScrollBar.background.transform.localScale = ChangeScale;
			
			ChangeScale = m_PagingScrollBar.foreground.transform.localScale;
			ChangeScale.y += 176.0f;
			m_PagingScrollBar.foreground.transform.localScale = ChangeScale;
			
		}
	}

	public void ChangeScrollAreaHeight( float AddHeight )
	{
		// Each scroll panel and bar that is present, and this object's collider, grow by
		// AddHeight, with the center moved down by half of it so the top stays put. A negative
		// value shrinks them. For example, 100 moves clip y by -50 and w by +100, and adds 100 to
		// m_ScrollHeightShift.
		if( m_PagingScrollPanel != null )
		{
			Vector4 SetClipRange = m_PagingScrollPanel.clipRange;
			SetClipRange.y += ( -AddHeight * 0.5f );
			SetClipRange.w += AddHeight;
			
			m_PagingScrollPanel.clipRange = SetClipRange;
		}
		
		if( m_PagingScrollBar != null )
		{
			Vector3 ChangeScale = Vector3.zero;
			
			ChangeScale = m_PagingScrollBar.background.transform.localScale;
			ChangeScale.y += AddHeight;
			m_PagingScrollBar.background.transform.localScale = ChangeScale;
			
			ChangeScale = m_PagingScrollBar.foreground.transform.localScale;
			ChangeScale.y += AddHeight;
			m_PagingScrollBar.foreground.transform.localScale = ChangeScale;
		}

		if( m_ScrollPanel != null )
		{
			Vector4 SetClipRange = m_ScrollPanel.clipRange;
			SetClipRange.y += ( -AddHeight * 0.5f );
			SetClipRange.w += AddHeight;
			
			m_ScrollPanel.clipRange = SetClipRange;
		}
		
		if( m_ScrollBar != null )
		{
			Vector3 ChangeScale = Vector3.zero;
			
			ChangeScale = m_ScrollBar.background.transform.localScale;
			ChangeScale.y += AddHeight;
			m_ScrollBar.background.transform.localScale = ChangeScale;
			
			ChangeScale = m_ScrollBar.foreground.transform.localScale;
			ChangeScale.y += AddHeight;
			m_ScrollBar.foreground.transform.localScale = ChangeScale;
		}
		
		BoxCollider obj = this.gameObject.GetComponent<BoxCollider>() as BoxCollider;
			
		Vector3 ChangeCenter = obj.center;
		ChangeCenter.y += ( -AddHeight * 0.5f );
		obj.center = ChangeCenter;
		
		
		Vector3 ChangeSize = obj.size;	
		ChangeSize.y += AddHeight;
		obj.size = ChangeSize;

		m_ScrollHeightShift += AddHeight;	
	}

	public void ResetScrollAreaHeight()
	{
		// Applies the negative of the total. For example, after calls with +100 and +40 it passes
		// -140, which restores the sizes and leaves the total at 0.
		ChangeScrollAreaHeight( -m_ScrollHeightShift );
		m_ScrollHeightShift = 0.0f;
	}

	private void CheckActive_ScrollBar()
	{
		// 0.98よりも大きい場合スクロールバーは不要(タイミングの問題で1ではなく0.98として判定する)
		if( m_PagingScrollBar.barSize >= 0.98f ){
			m_PagingScrollBar.gameObject.SetActiveRecursively( false );
		}else{
			m_PagingScrollBar.gameObject.SetActiveRecursively( true );
	   }
	}

	public bool isPagingAnime()
	{
		// True while a step is pending or the paging animation plays, whether or not the list is
		// in paged mode.
		bool isAnime = ! ( ( m_Seq == 0 ) && ( m_PagingAnimRoot.animation.isPlaying == false ) );
		return isAnime;
	}

	#region 並び替え
	[SerializeField]
	private Dialog m_DialogSortType;
	[SerializeField]
	private UISlicedSprite[] m_SpriteBtnSortType;
	/// <summary>
	/// Toggled by SetSortButtonEnable.
	/// </summary>
	[SerializeField]
	private GameObject m_SortButton;

	private void SortUnit( GameObject sendObject )
	{
		if ( sendObject != null )
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			string name = sendObject.name;
			ClientData.E_SORT kind;
			// The first fragment found in this order decides the kind. For example, "Btn_Level"
			// gives LEVEL. A name matching no fragment keeps the current kind, so nothing is
			// sorted again.
			if ( name.Contains("_Default") )
			{
				kind = ClientData.E_SORT.DEFAULT;
			}
			else if ( name.Contains("_Get") )
			{
				kind = ClientData.E_SORT.DATE;
			}
			else if ( name.Contains("_Physical") )
			{
				kind = ClientData.E_SORT.HP;
			}
			else if ( name.Contains("_Attack") )
			{
				kind = ClientData.E_SORT.STR;
			}
			else if ( name.Contains("_Recovery") )
			{
				kind = ClientData.E_SORT.HEAL;
			}
			else if ( name.Contains("_Weapon") )
			{
				kind = ClientData.E_SORT.CLASS;
			}
			else if ( name.Contains("_Level") )
			{
				kind = ClientData.E_SORT.LEVEL;
			}
			else if ( name.Contains("_Rare") )
			{
				kind = ClientData.E_SORT.RARE;
			}
			else
			{
				kind = ClientData.m_UnitSortKind;
			}

			// Only a changed kind sorts the units again, flags MainMenu and refreshes both sets of
			// sort buttons. The dialog closes either way.
			if ( ClientData.m_UnitSortKind != kind )
			{
				ClientData.m_UnitSortKind = kind;

				ClientData.UnitSortCurType();
				MainMenu.m_UnitSortSw = true;

				// キャラ選択の一覧のソートボタン更新
				MainMenu.Instance.UpdateBtnSort();
				UpdateSortBtnLabel();
			}

			m_DialogSortType.CloseRequest();

			// チュートリアルの進行状況に応じて操作を有効にする
			if ( ClientData.IsTutorialCompleat() )
			{
				// 選択ボタンを有効に
				MainMenu.Instance.SetTabActive(true);	
				// バックボタン有効
				MainMenu.BackEnable(true);	
			}
			else if ( MainMenu.curTutoFlow_New != GlobalDefines.E_TUTO_NEW_500.UNIT_EVO )
			{
				// In the tutorial, outside the UNIT_EVO step, the tabs stay off but back is
				// enabled again. In the UNIT_EVO step neither is re-enabled.
				MainMenu.Instance.SetTabActive(false);
				// バックボタン有効
				MainMenu.BackEnable(true);
				m_BackEnable = true;
			}
		}
	}

	private void UpdateSortBtnLabel()
	{
		// Button i is lit when the current kind's enum value is i, so the array order follows
		// E_SORT. Button 0 is also lit for ELEMENT.
		for ( int i = 0; i < m_SpriteBtnSortType.Length; i++ )
		{
			if ( i == (int)ClientData.m_UnitSortKind )
			{
				m_SpriteBtnSortType[i].spriteName = "comB_optionButton_00";
			}
			else if ( i == 0 && ClientData.m_UnitSortKind == ClientData.E_SORT.ELEMENT )
			{
				m_SpriteBtnSortType[i].spriteName = "comB_optionButton_00";
			}
			else
			{
				m_SpriteBtnSortType[i].spriteName = "comB_system_button";
			}
		}
	}

	#endregion 並び替え
}
