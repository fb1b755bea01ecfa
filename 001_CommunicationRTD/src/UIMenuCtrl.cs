/*
 * Drives one menu screen's open and close cycle. ChangeMenuMode marks every menu except the target
 * as closing. Close plays the "out" clip, and a coroutine hides the menu when the clip ends. Open
 * waits until no menu is still closing, then sets the shared title, back button, under message and
 * help button and plays "in". The static counters are shared by every instance, so one menu's open
 * waits on all other menus' closes. Nothing updates until the static m_Initialized is set, and
 * LateUpdate keeps scrolling in step with whether the list overflows.
 */
using UnityEngine;
using System.Collections;

public class UIMenuCtrl : UIBase {
	public enum ULGroup{
		NONE,
		UNION,//合体
		EVO,//進化
		SELL,//売却
		LIBRARY,//図鑑
		PRESENT,//プレゼント
		PARTY,//マイメニュー
		VIEW,//キャラ詳細
		SPCOMP,//SP合成
		ACCE_CONV,	// 装備錬金
		ACCE_EQUIP_BASE,	// 装備装着(装備者選択)
		ACCE_EQUIP,	// 装備装着(装備選択)
		ACCE_VIEW,	// 装備詳細
	}

	/// <summary>
	/// These static fields are shared by every menu instance rather than kept per menu.
	/// </summary>
	public static ULGroup m_UnitListGroup = 0;
	public static int m_UnitListPage = 0;
	/// <summary>
	/// m_CloseMenuCount rises in ChangeMenuMode when a menu is marked closing. It falls when that
	/// close finishes, through CheckCloseAnimation, the no-animation branch of Close, or
	/// SetActive(false). CheckOpenAnimation waits until it reaches zero.
	/// </summary>
	public static int m_CloseMenuCount = 0;
	public static int m_OpenMenuCount = 0;
	public static bool m_Initialized = false;
	public Transform m_AnimationObj = null;
	public Transform m_AnimationObjSub = null;
	
	public UIMenuCtrl m_SubMenuCtrl = null;

	[HideInInspector]public UIMainMenu.MENU_MODE m_MyMode = (UIMainMenu.MENU_MODE)0;
	/// <summary>
	/// m_BackMode is written to MainMenu on open unless it is BACK. The back button is shown only
	/// when m_BackEnable is set and m_BackMode differs from m_MyMode.
	/// </summary>
	public UIMainMenu.MENU_MODE m_BackMode = (UIMainMenu.MENU_MODE)0;
	public bool m_BackEnable = true;
	[HideInInspector]public string m_TitleKey = null;
	[HideInInspector]public string m_UnderMessageKey = null;
	/// <summary>
	/// The Force strings override the title and under-message keys for a single open only, since
	/// Close clears them.
	/// </summary>
	[HideInInspector]public string m_ForceTitle = null;
	[HideInInspector]public string m_ForceUnderMessage = null;
	/// <summary>
	/// This is set once an open has applied the help settings and cleared by Close.
	/// HelpButtonUpdate does nothing while it is false.
	/// </summary>
	[HideInInspector]public bool m_HelpButtonUpdate = false;
	[HideInInspector]public string m_HelpKey = null;
	[HideInInspector]public float m_HelpYPosAdd = 0;
	[HideInInspector]public float m_TitleArrowScaleMax = 1.0f;

	protected bool m_EnableChangeMenuSE = true;
	public bool EnableChangeMenuSE { get { return m_EnableChangeMenuSE; } }
	
	private UIBase[] m_UIBase = null;
	/// <summary>
	/// These two flags mark a close or open in progress. Clearing either one ends that sequence's
	/// animation wait loop early.
	/// </summary>
	public bool closeRequest = false;
	public bool openRequest = false;
	/// <summary>
	/// When waitClose is set, a pending closeRequest is carried out by the next BaseUpdate rather
	/// than at once.
	/// </summary>
	public bool waitClose;
	public bool menuActive;

	[SerializeField] protected UIScrollBar m_ScrollBar;
	[SerializeField] protected UIPanel m_ScrollPanel;
	[SerializeField] protected Transform m_ListInfo;
	[SerializeField] protected UIDraggablePanel m_DraggableList;
	
	/// <summary>
	/// Returns false to tell derived menus to skip their update: when the base update fails, before
	/// m_Initialized is set, or on the frame a deferred close is started.
	/// </summary>
	protected override bool BaseUpdate ()
	{
		if ( !base.BaseUpdate() ) 
		{
			return( false );
		}
		
		if( m_Initialized == false ) 
		{
			return( false );
		}
		
		if( waitClose == true && closeRequest == true )
		{
			Close();
			return( false );
		}
		
		HelpButtonUpdate();
		
		return ( true );
	}
	
	public void WaitClose()
	{
		waitClose = true;
	}
	
	protected override void Start() {
		menuActive = false;
		waitClose = false;
		base.Start();
		
		// GetComponentsInChildren also returns components on this GameObject itself, so this menu
		// is among the UIBase entries that get reset later.
		m_UIBase = this.gameObject.GetComponentsInChildren<UIBase>();
		
		// A menu without a button message gets one that forwards presses to InputManager's
		// PushButton.
		UIButtonMessage bt = GetComponent<UIButtonMessage>();
		if( bt == null ) {
			bt = gameObject.AddComponent<UIButtonMessage>();
			bt.target = Singleton<InputManager>.Instance.gameObject;
			bt.functionName = "PushButton";
		}
		
		// The "in" and "out" clips are added from MainMenu only when no Animation exists. A
		// prefab's own Animation must therefore already carry clips under those names, because
		// Close and CheckOpenAnimation play them.
		if( m_AnimationObj != null && m_AnimationObj.gameObject.animation == null ) {
			m_AnimationObj.gameObject.AddComponent<Animation>();
			m_AnimationObj.gameObject.animation.AddClip( MainMenu.Instance.m_Anim_IN, "in" );
			m_AnimationObj.gameObject.animation.AddClip( MainMenu.Instance.m_Anim_OUT, "out" );
		}
		
		if( m_AnimationObjSub != null && m_AnimationObjSub.gameObject.animation == null ) {
			m_AnimationObjSub.gameObject.AddComponent<Animation>();
			m_AnimationObjSub.gameObject.animation.AddClip( MainMenu.Instance.m_Anim_IN, "in" );
			m_AnimationObjSub.gameObject.animation.AddClip( MainMenu.Instance.m_Anim_OUT, "out" );
		}

		// On this display the menu moves up 88, and the list area grows by 176, which is twice 88.
		if (SystemUtility.is_iPhone5_Display())
		{
			Vector3 localPos = gameObject.transform.localPosition;
			localPos.y += 88.0f;
			gameObject.transform.localPosition = localPos;

			if (m_ScrollPanel != null)
			{
				// Moving the clip center down 88 while its height grows 176 keeps the top edge in
				// place. With y 0 and height 400, the top sits at 200 both before and after (-88 +
				// 576/2 = 200). The bottom drops from -200 to -376.
				Vector4 clipRange = m_ScrollPanel.clipRange;
				clipRange.y -= 88.0f;
				clipRange.w += 176.0f;
				m_ScrollPanel.clipRange = clipRange;
				
				m_DraggableList = m_ScrollPanel.gameObject.GetComponent<UIDraggablePanel>();

				// The BoxCollider on this GameObject gets the same shift and growth, so touches
				// cover the enlarged list.
				BoxCollider collider = gameObject.GetComponent<BoxCollider>();
				Vector3 center = collider.center;
				center.y -= 88.0f;
				collider.center = center;
				Vector3 colliderSize = collider.size;
				colliderSize.y += 176.0f;
				collider.size = colliderSize;
			}

			if (m_ScrollBar != null)
			{
				Vector3 scrollBarScale = Vector3.zero;

				scrollBarScale = m_ScrollBar.background.transform.localScale;
				scrollBarScale.y += 176.0f;
				m_ScrollBar.background.transform.localScale = scrollBarScale;
				
				scrollBarScale = m_ScrollBar.foreground.transform.localScale;
				scrollBarScale.y += 176.0f;
				m_ScrollBar.foreground.transform.localScale = scrollBarScale;
			}

			// The list info moves down 176, the same amount the clip's bottom edge drops.
			if (m_ListInfo != null)
			{
				Vector3 listPos = m_ListInfo.localPosition;
				listPos.y -= 176.0f;
				m_ListInfo.localPosition = listPos;
			}
		}

	}
	
	/// <summary>
	/// Prepares the menu that is becoming current: it shows the menu, resets every collected
	/// UIBase, and puts the animated panels back at x -800 so each showing starts from the same x.
	/// The sub panel is repositioned only while it is inactive.
	/// </summary>
	private void ReadyMenu() {
		gameObject.SetActiveRecursively(true);
		
		if( m_UIBase != null && m_UIBase.Length > 0 ) {
			for( int i = 0; i < m_UIBase.Length; i++ ) {
				m_UIBase[i].Reset();
			}
		}
		
		m_Mode = MODE.NONE;
		
		if( m_AnimationObj != null ) {
			Vector3 pos = m_AnimationObj.transform.localPosition;
			pos.x = -800.0f;
			m_AnimationObj.transform.localPosition = pos;
		}

		if( m_AnimationObjSub != null && m_AnimationObjSub.gameObject.activeSelf == false ) {
			Vector3 pos = m_AnimationObjSub.transform.localPosition;
			pos.x = -800.0f;
			m_AnimationObjSub.transform.localPosition = pos;
		}
	}


	/// <summary>
	/// Called with the mode being switched to. The matching menu drops any pending close and is
	/// readied. Any other active menu either cancels an open still in progress, since clearing
	/// openRequest stops CheckOpenAnimation's wait, or is marked closing and counted. The close
	/// itself is started by Close, or by BaseUpdate after WaitClose.
	/// </summary>
	public void ChangeMenuMode( UIMainMenu.MENU_MODE nextMode ) {
		if( m_MyMode == nextMode ) {
			closeRequest = false;
			ReadyMenu();
		} else {
			if( closeRequest == false ) {
				if( gameObject.activeSelf == true ) {
					if( openRequest == true ) {
						openRequest = false;
					} else {
						closeRequest = true;
						m_CloseMenuCount++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the menu and passes the same state on to m_SubMenuCtrl. Hiding lowers
	/// m_CloseMenuCount only while closeRequest is still set. Callers that already lowered the
	/// count therefore clear closeRequest first.
	/// </summary>
	public void SetActive( bool sw ) {

		if( sw == true ) {
			if( gameObject.activeSelf == false || openRequest == true ) {
				gameObject.SetActiveRecursively(true);
			}
			if( m_UIBase != null && m_UIBase.Length > 0 ) {
				for( int i = 0; i < m_UIBase.Length; i++ ) {
					m_UIBase[i].Reset();
				}
			}
		} else {
			menuActive = false;
			if( closeRequest == true && m_CloseMenuCount > 0 ) {
				m_CloseMenuCount--;
			}
			if( gameObject.activeSelf == true ) {
				if( m_UIBase != null && m_UIBase.Length > 0 ) {
					for( int i = 0; i < m_UIBase.Length; i++ ) {
						m_UIBase[i].Reset();
					}
				}
				gameObject.SetActiveRecursively(false);
			}
		}
		
		if ( null != m_SubMenuCtrl )
		{
			m_SubMenuCtrl.SetActive(sw);
		}
	}
	
	/// <summary>
	/// With menuAnim, the title and help button slide out and the "out" clip plays;
	/// CheckCloseAnimation then hides the menu. Without an Animation on m_AnimationObj, the menu is
	/// hidden at once. With menuAnim false but an Animation present, the coroutine finds nothing
	/// playing and finishes on its first pass.
	/// </summary>
	public virtual void Close( bool menuAnim=true ) {
		waitClose = false;
		m_HelpButtonUpdate = false;
		// Before initialization no animation runs, and the menu is hidden directly.
		if( m_Initialized == false ) {
			m_CloseMenuCount--;
			SetActive( false );
			return;
		}

		if( menuAnim == true ) {
			if( m_TitleKey != null && m_TitleKey.Length > 0 ) {
				MainMenu.Instance.m_MenuTitle.animation.Stop();
				MainMenu.Instance.m_MenuTitle.animation.Play( "MenuTitle_out" );
			}
			if( m_HelpKey != null && m_HelpKey.Length > 0 ) {
				MainMenu.Instance.m_HelpButton.animation.Stop();
				MainMenu.Instance.m_HelpButton.animation.Play( "HelpButton_slideout" );
			}
		}
		
		ResetButton();
		m_Mode = MODE.NULL;

		if( m_AnimationObj != null && m_AnimationObj.gameObject.animation != null ) {
			if( menuAnim == true ) {
				m_AnimationObj.gameObject.animation.Stop();
				m_AnimationObj.gameObject.animation.Play( "out" );
				if( m_AnimationObjSub != null && m_AnimationObjSub.gameObject.animation != null ) {
					m_AnimationObjSub.gameObject.animation.Stop();
					m_AnimationObjSub.gameObject.animation.Play( "out" );
				}
			}
			
			if( m_SubMenuCtrl != null ) {
				m_SubMenuCtrl.ParentClose();
			}
			StartCoroutine( CheckCloseAnimation() );
		} else {
			// closeRequest is cleared before SetActive(false) so that the count lowered here is
			// not lowered a second time there.
			closeRequest = false;
			m_CloseMenuCount --;
			SetActive( false );
		}
		m_ForceTitle = null;
		m_ForceUnderMessage = null;
	}

	/// <summary>
	/// This hook is called on m_SubMenuCtrl when its parent closes with an Animation present. The
	/// base version does nothing.
	/// </summary>
	public virtual void ParentClose() {
		return;
	}

	/// <summary>
	/// Waits up to 5 seconds, summed from Time.deltaTime on each pass, for the "out" clip to stop.
	/// It leaves early if closeRequest is cleared, as ChangeMenuMode does when this menu becomes
	/// current again. The menu is hidden only if the close was not cancelled.
	/// </summary>
	private IEnumerator CheckCloseAnimation() {
		float pastTime = 0;
		while( pastTime < 5 ) {
			if( closeRequest == false ) {
				break;
			}
			pastTime += Time.deltaTime;
			if( m_AnimationObj.gameObject.animation.isPlaying == false ) {
				break;
			}
			yield return new WaitForSeconds( 0.01f );
		}

		if( m_CloseMenuCount > 0 ) {
			m_CloseMenuCount--;
		}
		m_AnimationObj.gameObject.animation.Stop( "out" );
		if( m_AnimationObjSub != null ) {
			m_AnimationObjSub.gameObject.animation.Stop( "out" );
		}
		if( closeRequest == true ) {
			closeRequest = false;
			SetActive( false );
		}
	}

	/// <summary>
	/// Counts this open and marks it as in progress. The shared UI updates and the "in" clip run in
	/// CheckOpenAnimation.
	/// </summary>
	public void Open() {
		waitClose = false;
		m_OpenMenuCount ++;
		ResetButton();
		openRequest = true;

		StartCoroutine( CheckOpenAnimation() );
	}

	/// <summary>
	/// Polls every 0.01 seconds until no menu is still closing, so the shared title and help button
	/// are not set while another menu's "out" is running.
	/// </summary>
	private IEnumerator CheckOpenAnimation() {
		while( m_CloseMenuCount > 0 ) {
			yield return new WaitForSeconds( 0.01f );
		}
		
		if( m_TitleKey != null && m_TitleKey.Length > 0 ) {
			MainMenu.Instance.m_MenuTitle.animation.Stop();
			MainMenu.Instance.m_MenuTitle.animation.Play( "MenuTitle_in" );
			if( !string.IsNullOrEmpty(m_ForceTitle) ) {
				MainMenu.SetMenuTitle( m_ForceTitle, m_TitleArrowScaleMax );
			} else {
				MainMenu.SetMenuTitleKey( m_TitleKey, m_TitleArrowScaleMax );
			}
		}
		// A back mode of BACK leaves MainMenu's back target as it was.
		if( m_BackMode != UIMainMenu.MENU_MODE.BACK ) {
			MainMenu.m_BackMode = m_BackMode;
		}
		if( m_BackEnable == true && m_MyMode != m_BackMode ) {
			MainMenu.BackEnable( true );
		} else {
			MainMenu.BackEnable( false );
		}
		
		if( !string.IsNullOrEmpty(m_ForceUnderMessage) ) {
			MainMenu.SetUnderMessage( m_ForceUnderMessage );
		} else if( !string.IsNullOrEmpty(m_UnderMessageKey) ) {
			MainMenu.SetUnderMessageKey( m_UnderMessageKey );
		}

		// The help button is shown only when GameText has text for the key. Otherwise help is
		// disabled and its key is cleared.
		if( m_HelpKey != null && m_HelpKey.Length > 0 ) {
			string mes = null;
			if( GameText.GetText( m_HelpKey, out mes ) == true ) {
				MainMenu.HelpEnableNoAnime(true);
				MainMenu.SetHelpKey( m_HelpKey );
				MainMenu.SetHelpMoveY( m_HelpYPosAdd );
				MainMenu.Instance.m_HelpButton.animation.Stop();
				MainMenu.Instance.m_HelpButton.animation.Play( "HelpButton_slidein" );
			} else {
				MainMenu.HelpEnableNoAnime(false);
				MainMenu.SetHelpKey( null );
			}
		} else {
			MainMenu.HelpEnableNoAnime(false);
			MainMenu.SetHelpKey( null );
		}
		m_HelpButtonUpdate = true;
		
		// Without an Animation the open ends at once. Otherwise the same 5-second wait used for
		// closing runs, ending early if ChangeMenuMode clears openRequest.
		if( m_AnimationObj == null || m_AnimationObj.gameObject.animation == null ) {
			if( m_OpenMenuCount > 0 ) {
				m_OpenMenuCount --;
				openRequest = false;
			}
		} else {
			m_AnimationObj.gameObject.animation.Stop();
			m_AnimationObj.gameObject.animation.Play( "in" );
			if( m_AnimationObjSub != null ) {
				m_AnimationObjSub.gameObject.animation.Stop();
				m_AnimationObjSub.gameObject.animation.Play( "in" );
			}

			float pastTime = 0;
			while( pastTime < 5 ) {
				if( openRequest == false ) {
					break;
				}
				pastTime += Time.deltaTime;
				if( m_AnimationObj.gameObject.animation.isPlaying == false ) {
					break;
				}
				yield return new WaitForSeconds( 0.01f );
			}
			
			if( m_OpenMenuCount > 0 ) {
				m_OpenMenuCount --;
			}
			m_AnimationObj.gameObject.animation.Stop( "in" );
			if( m_AnimationObjSub != null ) {
				m_AnimationObjSub.gameObject.animation.Stop( "in" );
			}
			openRequest = false;
		}
	}
	
	/// <summary>
	/// A bar size of at least 0.999 means the list fits inside its panel, so dragging is turned off
	/// and the bar is hidden. Otherwise both come back. This needs both the panel and the bar to be
	/// set.
	/// </summary>
	protected void CheckScrollArea()
	{
		if ( m_ScrollPanel != null && m_ScrollBar != null ) 
		{
			if( m_ScrollBar.barSize >= 0.999f )
			{
				if ( m_DraggableList != null )
				{
					m_DraggableList.enabled = false;
				}
				m_ScrollBar.background.enabled = false;
				m_ScrollBar.foreground.enabled = false;
			}
			else 
			{
				if ( m_DraggableList != null )
				{
					m_DraggableList.enabled = true;
				}
				m_ScrollBar.background.enabled = true;
				m_ScrollBar.foreground.enabled = true;
			}
		}
	}
	
	// Unitのスライドは毎回Updateで位置を算出しているので、
	// アニメーションの後にスクロール範囲を更新する必要がある
	protected virtual void LateUpdate()
	{
		CheckScrollArea();
	}
	
	/// <summary>
	/// Runs on each BaseUpdate after an open has applied help. While a dialog is open or the
	/// resident dialog collider is enabled, the help button is turned off. It is turned back on
	/// once both clear.
	/// </summary>
	protected void HelpButtonUpdate() {
		if( m_HelpButtonUpdate == true && m_HelpKey != null && m_HelpKey.Length > 0 ) {
			if( MainMenu.GetHelpEnable() == true ) {
				if( Dialog.IsOpenDialog() == true || Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true ) {
					MainMenu.HelpEnable( false );
				}
			} else {
				if( Dialog.IsOpenDialog() == false && Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == false ) {
					MainMenu.HelpEnable( true );
				}
			}
		}
	}
}
