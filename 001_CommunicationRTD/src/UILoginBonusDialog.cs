/*
 * Shows a login bonus dialog in one of two modes: a monthly calendar of bonus icons or a
 * seven-slot consecutive-login track. Open sets the mode and calls Init, which hides the panels
 * and hands control to a per-frame state machine in Update. That machine requests icon bundles,
 * waits for loading, builds the calendar in SetupUI, waits m_WaitCount frames, waits for the open
 * animation and then stamps today's icon. Closing runs through ReqestClose or ClickOK into
 * StartClose, which plays the close animation; Close then destroys the icons, hides the object
 * and, when m_RestoreInput is set, gives input back to the main menu.
 */
using System.Collections.Generic;

using UnityEngine;

public class UILoginBonusDialog : MonoBehaviour {
	[System.Serializable]
	public class ContinuityItem {
		public UISprite			m_Mask;
		public UILabel			m_Desc;
		public UISprite			m_ImageMono;
		public UISprite			m_ImageCol;
		public Color			m_Color;
		/// <summary>
		/// Position of this slot's mono image relative to slot 0's, so slot 0 gets zero;
		/// SetupContinuityBonus uses its x to move m_Drasuke.
		/// </summary>
		[System.NonSerialized] public Vector3	m_OffsetPos;
	};

	/// <summary>
	/// Update walks these in the order DOWNLOAD_ASSETBUNDLE, SETUP_UI, WAIT, START_ANIME, UPDATE,
	/// END_ANIME, END, END_AFTER; END_AFTER does nothing.
	/// </summary>
	private enum EPROGRESS 
	{
		WAIT,
		START_ANIME,
		DOWNLOAD_ASSETBUNDLE,
		SETUP_UI,
		UPDATE,
		END_ANIME,
		END,
		END_AFTER
	};

	
	/// <summary>
	/// Scroll offset applied on the previous SetupUI, subtracted again before the new one so
	/// reopening does not add offsets together.
	/// </summary>
	private Vector3 m_beforMove = Vector3.zero; 

	/// <summary>
	/// WAIT moves on only once m_Count exceeds this, so with 30 it lasts 32 Update calls (m_Count 0
	/// through 31).
	/// </summary>
	public int m_WaitCount = 30;

	[SerializeField] private LoginBonusIcon 					m_OriginalButton;
	[SerializeField] private UISprite[]							m_DetailIconArray;
	[SerializeField] private UILabel							m_DetailUnitLevel;


	[SerializeField] private UILabel							m_LabelLoginDays;
	[SerializeField] private UILabel							m_LabelPresent;
	[SerializeField] private UIDraggablePanel					m_DraggablePanel;
	[SerializeField] private GameObject							m_Drasuke;
	private Vector3												m_DrasukeDefaultPos;

	private List<LoginBonusIcon>	m_IconList;
	private LoginBonusIcon			m_IconActive;
	/// <summary>
	/// Starting in END_AFTER keeps Update idle until Init sets a real state.
	/// </summary>
	private EPROGRESS				m_eProgress  = EPROGRESS.END_AFTER;
	private int					m_Count;

	public GameObject			m_MonthlyTop;
	public GameObject			m_ContinuityTop;
	public UILabel				m_TabTitle;
	public UILabel				m_TabButtonText;
	public ContinuityItem[]		m_ContinuityItems;					// 継続ログインボーナス
	public UILabel				m_ContinuityDays;
	public UILabel				m_ContinuityEffectNum;
	
    private bool				m_RequestClose;

    /// <summary>
    /// True means closed; IsOpen returns its negation and Close sets it back.
    /// </summary>
    private bool				m_IsEnd = true;
	public bool					m_ModeMonthly = true;
	/// <summary>
	/// Decides whether Close re-enables the main menu tabs and clears the dialog collider;
	/// ReqestClose can turn this off for one close.
	/// </summary>
	private bool				m_RestoreInput = true;


	/// <summary>
	/// Activates the whole hierarchy but disables its UIPanels, so nothing draws until SetupUI
	/// enables them after the icon bundles load.
	/// </summary>
	private void Init()
	{
		m_Count = 0;
		m_IsEnd = false;
		m_RequestClose = false;
		m_RestoreInput = true;
		gameObject.SetActiveRecursively(true);
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			panel.enabled = false;
		}
		
		if(m_DraggablePanel != null)
		{
			panel = m_DraggablePanel.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.enabled = false;
			}
		}
		if(m_Drasuke != null)
		{
			m_Drasuke.SetActive(false);
		}

		// Set before the data check; if Close runs below it puts the state back to END_AFTER.
		m_eProgress = EPROGRESS.DOWNLOAD_ASSETBUNDLE;

		// Without monthly master data the dialog closes at once, so Open then sees IsOpen false
		// and leaves the menu alone.
		if (ClientData.m_MonthlyLoginBonusMaster == null) {
			Close();
			return;
		}

		UpdateTab();

		SetupContinuityBonus();

		m_MonthlyTop.gameObject.SetActive(m_ModeMonthly);
		m_ContinuityTop.gameObject.SetActive(!m_ModeMonthly);

	}

	public void Open(bool isMonthly)
	{
		m_ModeMonthly = isMonthly;

		LoginBonusIcon.ClearRandom();
		
		Init();

		// Init may already have closed the dialog.
		if (!IsOpen()) {
			return;
		}

		if (MainMenu.Instance != null) {
			MainMenu.Instance.SetTabActive(false);
		}

		ResidentManager.SetDialogCollider(true);
	}



	/// <summary>
	/// Builds one icon per master entry whose month matches the login time's month, fills the
	/// detail panel from today's entry and scrolls the list to today's row.
	/// </summary>
	private void SetupUI()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			panel.enabled = true;
		}
		
		if(m_DraggablePanel != null)
		{
			panel = m_DraggablePanel.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.enabled = true;
			}
		}
		if(m_Drasuke != null)
		{
			m_Drasuke.SetActive(true);
		}

		int login_days = ClientData.m_PlayerLogin.login_days;

		System.DateTime date = ClientData.m_PlayerLoginTime;

		bool find = false;

		m_IconList = new List<LoginBonusIcon>(ClientData.m_MonthlyLoginBonusMaster.Length);
	
		for (int i = 0; i < ClientData.m_MonthlyLoginBonusMaster.Length; i++)
		{
			string text = ClientData.m_MonthlyLoginBonusMaster[i].day;
			UIPanel disable_panel = gameObject.GetComponent<UIPanel>();
			disable_panel.enabled = true;
			// 先頭は年

			int n = text.IndexOf('-');
			// The day string is split on its first two hyphens: the part between them is the month
			// and everything after the second is the day; the leading part is not used.
			int n2 = text.IndexOf('-', n + 1);
			string str_month = text.Substring(n + 1, n2 - n - 1);
			string str_day = text.Substring(n2 + 1);
			int monty = 0;
			int day = 0;
			bool isParias = true;
			// Both parses must succeed; &= keeps isParias false once either fails.
			isParias &= int.TryParse(str_month, out monty);
			isParias &= int.TryParse(str_day, out day);

			if (false == isParias)
			{
				// パース失敗しているならスキップ
				continue;
			}

			// 月が違っていたら無視
			if (date.Month != monty)
			{
				continue;
			}

			find = true;

			// Only today's icon is enlarged, and only in monthly mode.
			bool scale_up = (day == login_days && m_ModeMonthly);

			LoginBonusIcon icon = Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as LoginBonusIcon;
			icon.transform.parent = this.m_OriginalButton.transform.parent;
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localScale = UnityEngine.Vector3.one;

			// Every day up to and including login_days counts as already received.
			bool is_get = (day <= login_days);
			icon.Init(ClientData.m_MonthlyLoginBonusMaster[i], monty, day, is_get, scale_up);


			// Today's entry fills the detail panel in both modes, but m_IconActive is set only in
			// monthly mode, so the stamp in START_ANIME plays only there.
			if (day == login_days)
			{
				if(m_ModeMonthly)
				{
					m_IconActive = icon;
				}
				else
				{
					m_IconActive = null;
				}
				m_LabelPresent.text = icon.GetPresentText();

				for (int j = 0; j < this.m_DetailIconArray.Length; j++)
				{
					if (this.m_DetailIconArray[j])
					{
						this.m_DetailIconArray[j].gameObject.SetActiveRecursively(false);
					}
				}
				m_DetailUnitLevel.gameObject.active = false;

				// m_PresentType indexes m_DetailIconArray directly; of the listed types only 4
				// loads a unit icon sprite and shows the level label.
				this.m_DetailIconArray[icon.m_PresentType].gameObject.SetActiveRecursively(true);

				switch (icon.m_PresentType)
				{
				case 1:
					break;
				case 2:
					break;
				case 3:
					break;
				case 4:
					string str_icon = ClientData.GetUnitMasterRecord(icon.m_PresentParam).icon_name;
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_DetailIconArray[icon.m_PresentType], str_icon);
					m_DetailUnitLevel.gameObject.active = true;
					m_DetailUnitLevel.text = "Lv.1";
					break;
				default:
					break;
				}
			}

			m_IconList.Add(icon);
		}

		// When no entry falls in this month the detail icons, level label and present label are
		// all hidden.
		if (find == false)
		{
			for (int i = 0; i < this.m_DetailIconArray.Length; i++)
			{
				if (this.m_DetailIconArray[i])
				{
					this.m_DetailIconArray[i].gameObject.SetActive(false);
				}
			}
			if(m_DetailUnitLevel != null)
			{
				m_DetailUnitLevel.gameObject.SetActive(false);
			}
			if(m_LabelPresent != null)
			{
				m_LabelPresent.gameObject.SetActive(false);
			}
		}
		// 先頭の原型は非表示
		m_OriginalButton.gameObject.SetActiveRecursively(false);
		// 再配置
		UIGrid grid = this.m_OriginalButton.transform.parent.GetComponent<UIGrid>();
		if (grid)
		{
			grid.Reposition();
		}
		m_LabelLoginDays.text = login_days.ToString();


		// Scrolls 100 units per five days: login_days 12 gives (11 / 5) = 2, so y is 200;
		// login_days 1 gives 0.
		Vector3 def = new Vector3(0.0f, 100.0f * ((login_days-1) / 5), 0.0f);
		Vector3 diff = def;
		m_DraggablePanel.MoveRelative(-m_beforMove);
		m_DraggablePanel.MoveRelative(diff);
		m_beforMove = diff;

		gameObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Destroys the icons SetupUI instantiated; the list is nulled, so a second call does nothing.
	/// </summary>
	public void ReleaseIcon()
	{
		if (m_IconList != null)
		{
			for (int i = 0; i < m_IconList.Count; i++)
			{
				GameObject.Destroy(m_IconList[i].gameObject);
			}
			m_IconList.Clear();
			m_IconList = null;
			m_IconActive = null;
		}

	}

	/// <summary>
	/// Caches the character's start position and each slot's offset once, before any layout changes
	/// them.
	/// </summary>
	private	void Awake() 
	{

		// 初期位置を保存
		if(m_Drasuke != null)
		{
			m_DrasukeDefaultPos = m_Drasuke.transform.position;
		}

		// 継続ログインボーナス
		if(m_ContinuityItems != null)
		{
			// 計算用の共通値
			int max = m_ContinuityItems.Length;	// 7になるだろう
			Vector3 baseXY = m_ContinuityItems[0].m_ImageMono.transform.position;

			for(int i = 0; i < max; ++i)
			{
				ContinuityItem item = m_ContinuityItems[i];
				if(item.m_ImageMono != null)
				{
					item.m_OffsetPos = item.m_ImageMono.transform.position - baseXY;
				}
				else
				{
					item.m_OffsetPos = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// If the main menu no longer exists an open dialog closes itself instead of running the state
	/// machine.
	/// </summary>
	private	void Update()
	{
		if(MainMenu.Instance == null)
		{
			if(IsOpen())
			{
				Close();
			}
			return;
		}

		switch (m_eProgress)
		{
			case EPROGRESS.DOWNLOAD_ASSETBUNDLE:
				// The request is issued once and the state moves on the same frame; SETUP_UI then
				// polls IsLoading.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByLoginBonus();
				m_eProgress = EPROGRESS.SETUP_UI;
				break;
			case EPROGRESS.SETUP_UI:
				if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
				{
					SetupUI();
					if(m_ModeMonthly == false)
					{
						// Only continuity mode starts dialog_open here; START_ANIME waits for
						// whatever animation is playing.
						this.animation.Play("dialog_open");
					}
					m_eProgress = EPROGRESS.WAIT;
				}
				break;

			case EPROGRESS.WAIT:
				if (m_WaitCount < m_Count)
				{
					m_eProgress = EPROGRESS.START_ANIME;
				}
				m_Count++;
				break;

			case EPROGRESS.START_ANIME:
				if (!this.animation.isPlaying)
				{
					m_eProgress = EPROGRESS.UPDATE;
					if(m_IconActive)
					{
						m_IconActive.PlayStump();
					}

				}
				break;

			case EPROGRESS.UPDATE:

				if(m_RequestClose)
				{
			            // StartClose ignores the call while an animation plays, and m_RequestClose
			            // stays set until Close, so the request is retried each frame.
			            StartClose(false);
				}

				break;
			case EPROGRESS.END_ANIME:
				if (!this.animation.isPlaying)
				{
					m_eProgress = EPROGRESS.END;
				}
				break;
			case EPROGRESS.END:
				Close();
				break;
			case EPROGRESS.END_AFTER:
				break;
		}
	}


    /// <summary>
    /// Only records the request; Update acts on it in the UPDATE state.
    /// </summary>
    public void ReqestClose(bool restoreInput = true)
    {
        m_RequestClose = true;
		m_RestoreInput = restoreInput;
    }


	public void ClickOK() {
		StartClose(true);
	}

	/// <summary>
	/// Has no effect while any animation is playing; otherwise starts dialog_close and END_ANIME
	/// waits for it to finish.
	/// </summary>
	private void StartClose(bool closeSE)
	{
		if (!this.animation.isPlaying)
		{
			if(closeSE)
			{
				if(Singleton<SoundManager>.Instance != null)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
			}

			m_eProgress = EPROGRESS.END_ANIME;
			this.animation.Play("dialog_close");
		}
	}

	public bool IsOpen()
	{
		return (!m_IsEnd);
	}
	// 継続ログインボーナスの情報取得
	private	void SetupContinuityBonus()
	{
		if(m_ContinuityItems != null)
		{
			int max = m_ContinuityItems.Length;	// 7になるだろう

			int conti_max = 7;
			int conti = ClientData.m_ComPlayerData.sequence_login_days;

			Vector3	construct = Vector3.zero;
			for(int i = 0; i < max && i < conti_max; ++i)
			{
				ContinuityItem item = m_ContinuityItems[i];
				bool is_get = (i < conti);
				
				// 受け取り履歴処理
				{

					MasterDataRTD.SequenceLoginBonusMaster masterSequence = ClientData.GetSequenceLoginBonusMaster(i + 1);
					if(masterSequence != null)
					{
						item.m_Desc.text = masterSequence.text;
					}
				}
				
				// グレー表示
				if(item.m_ImageMono != null)
				{
					// 情報が無い時はアタッチスクリプトの差を気にする必要は無い
					if(item.m_ImageCol == null)
					{
						// With no colour image the mono image is tinted with m_Color once received
						// and left white otherwise.
						item.m_ImageMono.color = (is_get)? item.m_Color : Color.white;
					}
					// モノクロ描画とカラー描画
					// SetActiveは利用しない
					else if(item.m_ImageCol != null)
					{
						item.m_ImageMono.enabled = !is_get;
						item.m_ImageCol.enabled  =  is_get;
					}

					if(is_get)
					{
						// After the loop this holds the offset of the last received slot, or zero
						// when none is received.
						construct = item.m_OffsetPos;
					}
				}
				// グレー表示に乗っける板
				if(item.m_Mask != null)
				{
					item.m_Mask.enabled = !is_get;
				}
			}

			// ドラスケの移動
			if(m_Drasuke != null)
			{
				Vector3 pos = m_DrasukeDefaultPos;
				// Only x follows the slot; y and z stay at the position cached in Awake.
				pos.x += construct.x;

				m_Drasuke.transform.position = pos;
			}

			// 日数の表示
			if(m_ContinuityDays != null)
			{
				m_ContinuityDays.text = conti.ToString();
			}


			// 日数の表示
			if(m_ContinuityEffectNum != null)
			{
				m_ContinuityEffectNum.text = conti.ToString();
			}
		}
	}

	/// <summary>
	/// Shows the top object for the current mode; the tab button names the other mode.
	/// </summary>
	private void UpdateTab()
	{
		if(m_MonthlyTop != null)
		{
			m_MonthlyTop.SetActive(m_ModeMonthly);
			// 再配置
			UIGrid grid = this.m_OriginalButton.transform.parent.GetComponent<UIGrid>();
			if (grid)
			{
				grid.Reposition();
			}
		}
		if(m_ContinuityTop != null)
		{
			m_ContinuityTop.SetActive(!m_ModeMonthly);
		}

		if(m_TabTitle != null)
		{
			m_TabTitle.text = m_ModeMonthly ? 
				GameText.Get("LOGINNONUS_MONTHLY_1") : GameText.Get("LOGINBONUS_CONTINUITY_1");
		}
		if(m_TabButtonText != null)
		{
			m_TabButtonText.text = m_ModeMonthly ? 
				GameText.Get("LOGINBONUS_CONTINUITY_S") : GameText.Get("LOGINBONUS_MONTHLY_S");
		}
	}

	// タブを切り替える
	public void OnChange()
	{
		// Flips the mode and relabels the tabs; the icons and the continuity track are not rebuilt
		// here.
		m_ModeMonthly = !m_ModeMonthly;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

		UpdateTab();
	}

    public void Close()
    {
		ReleaseIcon();
        gameObject.SetActiveRecursively(false);
        m_RequestClose = false;
        m_IsEnd = true;

		if(m_RestoreInput)
		{
			if (MainMenu.Instance != null) {
				MainMenu.Instance.SetTabActive(true);
			}
			
			ResidentManager.SetDialogCollider(false);
		}
		m_eProgress = EPROGRESS.END_AFTER;
    }


}
