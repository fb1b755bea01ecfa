/*
 * Runs a gacha draw presentation as a per-frame state machine: Update switches on m_Mode, and each
 * case either waits for a dialog, animation, fade, server request or asset load, or sets the next
 * mode. The usual path is a friend-point choice (5, 6), a price check and confirmation (10, 11),
 * the purchase request (50, 51), unit bundle loading (52, 53), then either the crane animations
 * (100 to 110) or the Eureka book performance (600). It ends in a single-unit reveal (105, 200) or
 * the ten-book dialog loop (400 to 424, 500 to 511). Modes 20000 and 30000 are shared waits for a
 * bundle load and a master-data reload, and they return to a stored mode. Static fields such as
 * m_GachaProduction, m_BuyGachaItemMaster, RESULT_MODE and EVOLUSION_MODE are read on entry at
 * mode 0, and mode 511 calls Reset and returns to 0 so the flow can start again.
 */
using System;
using System.Collections;
using UnityEngine;
using CommunicationRTD;

/**
 * 
 * function:ガチャ演出
 * 
 */

public class MMGachaCommon : UIMenuCtrl
{
    /// <summary>
    /// Enabled once the drawn unit's bundle is present or a reveal starts, and disabled whenever
    /// the menu closes from a confirmation, error or result state.
    /// </summary>
    public Camera m_GachaCamera = null;
    [SerializeField]
    public static E_GACHA_PRODUCTION m_GachaProduction = 0;
    [SerializeField]
    private float m_WaitTime_OpenBook = 0.5f;
    //ガチャクレーン
    [SerializeField]
    private GameObject m_StandardCrane = null;
    [SerializeField]
    private GameObject m_SpecialCrane = null;
    /// <summary>
    /// Points at whichever crane mode 100 chose, and modes 101 to 110 poll its animation. Eureka
    /// step 0 clears it because that path uses no crane.
    /// </summary>
    public GameObject m_Model = null;
    [SerializeField]
    public static MasterDataRTD.GachaItemMaster m_BuyGachaItemMaster = null;
    [SerializeField]
    public static bool m_TutorialGachaFlag = false;
    /// <summary>
    /// Looked up again on each friend-point branch in mode 5. This record backs the single-draw
    /// button and the one below backs the ten-draw button.
    /// </summary>
    public static MasterDataRTD.GachaItemMaster m_NormalMaster = null;
    public static MasterDataRTD.GachaItemMaster m_Normal10Master = null;
    /// <summary>
    /// When set, mode 0 skips buying and shows the first book of the current quest result through
    /// the reveal at mode 105.
    /// </summary>
    public static bool RESULT_MODE = false;
    /// <summary>
    /// When set, mode 0 shows the evolved unit through the reveal at mode 105 instead of buying.
    /// </summary>
    public static bool EVOLUSION_MODE = false;

    /// <summary>
    /// The single current dialog slot. Each waiting mode polls its dmode and button, and opening a
    /// new dialog replaces the reference.
    /// </summary>
    public Dialog m_dialog = null;

    /// <summary>
    /// The unit shown by the reveal at 105 and then by the detail menu at 200.
    /// </summary>
    public MasterDataRTD.UnitData m_GotUnit = null;
    /// <summary>
    /// Set by AnimStart and consumed by mode 102 to launch the crane; m_Skip is set by AnimSkip and
    /// lets a tap end the reveal early in mode 200.
    /// </summary>
    public bool m_Start = false;
    public bool m_Skip = false;
    [SerializeField]
    private Material m_CraneMat = null;
    [SerializeField]
    private Texture m_NormalTex = null;
    [SerializeField]
    private Texture m_RareTex = null;

    [SerializeField]
    private Material m_Mat_Crane_10;
    [SerializeField]
    private Texture m_Tex_Normal_10;
    [SerializeField]
    private Texture m_Tex_Rare_10;

    [SerializeField]
    private GameObject m_GachaCraneRoot = null;
    [SerializeField]
    private GameObject[] m_GachaCraneObjs = null;

    [SerializeField]
    private GameObject m_BtnRoot = null;
    [SerializeField]
    private BookObj m_FirstBook = null;
    [SerializeField]
    private BookObj m_SecondBook = null;
    [SerializeField]
    private AnimationState m_CraneAnimState = null;
    [SerializeField]
    private ParticleSystem m_GetEffect = null;
    //ブック演出
    [SerializeField]
    private GameObject m_GachaRareRoot = null;
    [SerializeField]
    private GameObject[] m_GachaRareObjs = null;
    [SerializeField]
    private UISprite m_RarelitySprite = null;
    [SerializeField]
    private UISprite m_ElementSprite = null;

    /// <summary>
    /// One timer shared by modes 104, 400 and 403. Awake, Reset and mode 402 zero it, and modes 104
    /// and 400 advance only while it is at or below m_WaitTime, so each of them fires once per
    /// reset.
    /// </summary>
    public float m_PassedTime = 0f;
    [SerializeField]
    private float m_WaitTime = 0;
    [SerializeField]
    private GameObject m_ScreenMask = null;
    [SerializeField]
    private Transform m_CharaPivot = null;
    public Character m_CreateChara = null;
    [SerializeField]
    private UIPanel m_Futter = null;
    [SerializeField]
    private Collider m_BackCollider = null;
    [SerializeField]
    private MMUnitDetail m_DetailMenu = null;
    [SerializeField]
    private MMUnitDetail m_DetailMenu_iPhone5 = null;

    [SerializeField]
    private UISprite m_SpecialHitIcon = null;
    [SerializeField]
    private UITexture m_SpecialHitSymbol = null;

    /// <summary>
    /// The mode to resume once mode 20000 finishes loading a bundle, or after its retry dialog in
    /// mode 21000.
    /// </summary>
    private int m_Mode_Pre = 0;
    /// <summary>
    /// Tracks whether a draw has a second "hit" set of units. When it is false, CheckGachaHit sets
    /// it and set 0 is used; when it is true, set 1 is used and it is cleared. For example, hit is
    /// found, set 0 plays, mode 500 returns to 51, set 1 plays, and the flag ends false.
    /// </summary>
    private bool mb_GachaHit = false;

    /// <summary>
    /// ガチャ回収演出
    /// </summary>
    [SerializeField]
    private Dialog_GetUnits	m_Dialog_GetUnits = null;

    /// <summary>
    /// When true, mode 0 jumps straight to reopening the ten-unit dialog at 402. This lets the flow
    /// come back after a single-unit reveal closed the menu. Set in modes 51 and 600 and cleared in
    /// 510.
    /// </summary>
    [SerializeField]
    private bool mb_Normal_10 = false;

    /// <summary>
    /// Countdown in seconds, loaded from m_HitSymbol_Show in mode 102, before mode 103 starts the
    /// hit icon animation.
    /// </summary>
    private float	m_ShowHitSymbol_Interbal = 0f;

    [SerializeField]
    private BitFlag						m_PreUnitUnlockFlag = null;

	[SerializeField]
	private ParticleSystem	m_StarMine = null;

	[SerializeField]
	private BookObj[] m_GetBooks_10;
	[SerializeField]
	private MasterDataRTD.UnitData[] m_GetUnits = null;

    [SerializeField]
    private Dialog_HitMessage m_Dialog_HitMsg = null;

    [SerializeField]
    private float m_HitSymbol_Show = 10.0f;

	/// <summary>
	/// Cursor into m_GetUnits used by mode 52, so that bundle loading resumes where it left off on
	/// the next frame.
	/// </summary>
	private int m_nLoadIndex = 0;

	/// <summary>
	/// Number of draws the friend points cover, by integer division. For example, 250 points at
	/// price 100 gives 2, and at price 1000 gives 0, which hides that option in mode 5.
	/// </summary>
	private int m_FPGacha_1 = 0;
	private int m_FPGacha_10 = 0;

    [SerializeField]
    public static bool m_CollaboFlag = false;

	/// <summary>
	/// The mode StartRedownloadMDB returns to after the master data has been reloaded, via mode
	/// 30001.
	/// </summary>
	int m_ReturnModeAfterRedownloadMDB = 0;

    /// <summary>
    /// Case label of the Eureka performance in Update; mode 100 switches to it for rare
    /// productions.
    /// </summary>
    private const int SEQUENCE_PERFORMANCE_EUREKA = 600;

    [SerializeField]
    private GachaParamEureka m_GachaParamEureka;
    /// <summary>
    /// Eureka sub-state: the step index, a timer reset at step changes, the saved local position of
    /// book 0, the number of books already popped up, and the screen position of the starting tap.
    /// </summary>
    private int m_EurekaStep = 0;
    private float m_EurekaTime = 0f;
    private Vector3 m_TouchBookPos = Vector3.zero;
    private int m_EurekaBookCount = 0;
    private Vector3 m_TouchPosition = Vector3.zero;

    /// <summary>
    /// Scene references for the Eureka performance, filled in the inspector. books must hold at
    /// least as many entries as the unit array it shows, because the steps index it by unit count.
    /// </summary>
    [Serializable]
    public class GachaParamEureka
    {
        public GameObject       rootObject;         // 各種オブジェクトをペアレントするオブジェクト
        public Animation        characterAnim;      // ガチャを引くキャラクター
        public Transform        characterRoot;      // 操れるキャラの根本
        public Animation        tapAnim;            // タップしてね演出    
        public ParticleSystem   shineEffect;        // キラキラ演出
        public ParticleSystem   shakeEffect;        // シャキーン演出
        public BookObjEureka[]  books;              // 手に持つブックの配列
        public BoxCollider      collision01;        // スタート アニメ用コリジョン
        public BoxCollider      collision02;        // ゲーム開始用コリジョン
    }

    /// <summary>
    /// Presentation kind. NORMAL_BRANCH makes mode 5 offer the friend-point choice, and NORMAL_1
    /// and NORMAL_10 use the cranes. RARE and RARE_10 use the Eureka performance.
    /// </summary>
    [Serializable]
    public enum E_GACHA_PRODUCTION
    {
        NORMAL_BRANCH,      //分岐
        NORMAL_1,
        NORMAL_10,
        RARE,
        RARE_10,
        MAX,
    }

 
    /// <summary>
    /// Zeroes the shared timer before the first frame.
    /// </summary>
    void Awake()
    {
        m_PassedTime = 0;
    }

    /// <summary>
    /// Identifies this menu as the gacha presentation and sets the gacha menu as the back target.
    /// </summary>
    protected override void Start()
    {
        base.Start();                       
        m_MyMode = UIMainMenu.MENU_MODE.GACHA_COMMON;
        m_BackMode = UIMainMenu.MENU_MODE.GACHA_MENU;
    }

    /// <summary>
    /// Tears down everything a draw left active, closing the dialog and hiding cranes, rare
    /// objects, books, the created character, effects and result dialogs. It also rebuilds the
    /// title keys without pushing them.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        SetTextKey(false);

        // The ten-draw path comes back through this menu several times during one draw, and the
        // player info is not refreshed for it here.
        if(m_GachaProduction != E_GACHA_PRODUCTION.NORMAL_10)
        {
            MainMenu.Instance.DisplayPlayerInfo();
        }

        m_Skip = false;
        if (m_Model!= null)
        {
            m_Model.gameObject.SetActiveRecursively(false);
        }
       
        if (m_dialog != null)
        {
            m_dialog.Close();
            m_dialog = null;
        }
        if (m_GachaCraneRoot != null)
        {
            m_GachaCraneRoot.SetActive(false);
            m_GachaCraneRoot.SetActiveRecursively(false);
        }
        if (m_GachaRareRoot != null)
        {
            m_GachaRareRoot.SetActive(false);
            AllDisableObj(m_GachaRareObjs);
        }
        if (m_FirstBook != null)
        {
            m_FirstBook.isVisible = false;
            m_SecondBook.isVisible = false;
        }

        // The created character, the get effect and the crane animation state belong to a finished
        // reveal, so they are dropped together.
        if (m_CreateChara != null)
        {
            m_CraneAnimState = null;
            m_GetEffect.Stop();
            m_GetEffect.Clear();
            Destroy(m_CreateChara.gameObject);
        }

        m_PassedTime = 0f;
        // m_ScreenMask is dereferenced without a check, so it must be assigned in the scene.
        m_ScreenMask.animation.Stop();

        if (m_Dialog_GetUnits != null)
        {
            m_Dialog_GetUnits.gameObject.SetActiveRecursively(false);
        }
        if (m_Dialog_HitMsg != null)
        {
            m_Dialog_HitMsg.gameObject.SetActiveRecursively(false);
        }
        if (m_StarMine != null)
        {
            m_StarMine.Stop();
            m_StarMine.Clear();
        }
        
    }

    protected void Update()
    {
        // BaseUpdate returning false skips this frame's state handling entirely.
        if (!BaseUpdate()) return;

        switch (m_Mode)
        {
        // Entry dispatch, checked in this order: quest result display, evolution display, the
        // unfinished gacha tutorial, a pending ten-unit dialog, and then the normal purchase flow.
        case 0:
            if (RESULT_MODE)
            {
                // The unit's asset bundle must be present before the reveal. If it is not, mode
                // 20000 loads it and returns here to check again.
                int     id      = MMResult.GetNowResultData().m_Books[0].id;
                int     unitId  = ClientData.GetUnitMasterRecord(id).flag_no;
                int     iBundle = AssetBundleLoader.GetAssetBundleID(unitId);

                if(!Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(iBundle))
                {
                    m_Mode_Pre  = m_Mode;
                    m_Mode      = 20000;
                    StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(iBundle));
				}
                else
                {
                    // Waits until fades have ended and no other menu is still closing before
                    // showing the quest result unit.
                    if (Singleton<ResidentManager>.Instance.isEffectEnd && UIMenuCtrl.m_CloseMenuCount == 0)
					{
						m_Futter.enabled = true;
						Singleton<ResidentManager>.Instance.FadeIn(1.0f);
						m_GotUnit = new MasterDataRTD.UnitData();
				
						ClientData.QuestResultData data = MMResult.GetNowResultData();
						if (data != null)
						{
							// レベルがあるなら強化後のユニットを、ないなら入手したてのユニットを表示する.
							m_GotUnit.SetLevelData(data.m_Books[0].id, data.m_Books[0].level);
						}
						
						m_Mode = 105;
					}
                }
            }
            else if (EVOLUSION_MODE)
            {
                if (Singleton<ResidentManager>.Instance.isEffectEnd && UIMenuCtrl.m_CloseMenuCount == 0)
                {
                    Singleton<ResidentManager>.Instance.FadeOutColor(0.5f, Color.clear);
                    // Uses the evolved unit from the player's data when its instance exists.
                    // Otherwise it builds a level 1 unit from the evolution target id.
                    ulong id = MMUnitEvo.GetNextInstanceID();
                    MasterDataRTD.UnitData data = ClientData.GetUnitData(id);
                    if (data != null)
                    {
                        m_GotUnit = data;
                    }
                    else
                    {
                        m_GotUnit = new MasterDataRTD.UnitData();
                        m_GotUnit.SetLevelData(MMUnitEvo.GetNextEvoID(), 1);
                    }

                    // 消化した進化素材ユニットを城画面から削除
                    ClientData.SetupLeader();
                    MainMenu.Instance.DisplayPlayerInfo();
                    
                    m_Mode = 105;
                }
            }
            else if (IsNewTutoGachaEnd()==false)
            {
                m_BackEnable = false;
                MainMenu.Instance.SetTabActive(false);
                MainMenu.BackEnable(false);
                m_Mode = 3;
                Open();
            }
            else if(mb_Normal_10)
            {
                m_Mode = 402;
                m_BackEnable = false;
                Open();
            }
            else
            {
                m_BackEnable = true;
                m_Mode++;
            }
            break;
        case 1:
            // Opening waits until no other menu is mid-close, and the special hit symbol is hidden
            // for a new draw.
            if (UIMenuCtrl.m_CloseMenuCount == 0)
            {
                if (m_SpecialHitSymbol != null)
                {
                    m_SpecialHitSymbol.enabled = false;
                }

                Open();
                m_Mode = 2;
            }
            
            break;
        case 2:
            // Once the open animation request has cleared, the menu takes input and mode 5 picks
            // the purchase path.
            if (!openRequest)
            {
                menuActive = true;
                m_Mode = 5;
            }
            break;
        case 3:
            if (Singleton<ResidentManager>.Instance.isEffectEnd)
                m_Mode++;
            break;
        case 4:
            if (Singleton<ResidentManager>.Instance.isEffectEnd)
            {
                m_GachaProduction = E_GACHA_PRODUCTION.RARE;
                m_Mode = 5;
            }
            break;
        // The friend-point branch builds one text from the single and ten-draw descriptions and
        // the current points, then opens a dialog whose buttons match what is affordable.
        case 5:
			if (m_GachaProduction == E_GACHA_PRODUCTION.NORMAL_BRANCH)
			{
				m_NormalMaster		= ClientData.GetGachaItemMasterRecord( 1, 0 );
				m_Normal10Master	= ClientData.GetGachaItemMasterRecord( 1, 1 );

				string	strGCFP_1		= string.Empty;
				string	strGCFP_10		= string.Empty;

				m_FPGacha_1			= 0;
				m_FPGacha_10		= 0;

                if (m_NormalMaster != null)
                {
					// price is a divisor here and in mode 10, so gacha records must have a nonzero
					// price.
					m_FPGacha_1 = ClientData.m_ComPlayerData.friend_point / m_NormalMaster.price;
					if( 0 < m_FPGacha_1 )
					{
						strGCFP_1		= string.Format( GameText.Get( "GCFP_DESC_SUCCESS" ), m_FPGacha_1 );
					}
					else
					{
						strGCFP_1		= GameText.Get( "GCFP_DESC_FAILED" );
					}
					strGCFP_1		= string.Format( GameText.Get("GCFP_DESC_0"), m_NormalMaster.price, strGCFP_1 );
				}

                if (m_Normal10Master != null)
				{
					m_FPGacha_10	= ClientData.m_ComPlayerData.friend_point / m_Normal10Master.price;
					if( 0 < m_FPGacha_10 )
					{
						strGCFP_10		= string.Format( GameText.Get( "GCFP_DESC_SUCCESS" ), m_FPGacha_10 );
					}
					else
					{
						strGCFP_10		= GameText.Get( "GCFP_DESC_FAILED" );
					}
					strGCFP_10		= string.Format( GameText.Get("GCFP_DESC_1"), m_Normal10Master.price, strGCFP_10 );
				}
				
				string	strDialogText	= string.Format( GameText.Get( "GCFP_DESC" ), strGCFP_1, strGCFP_10, ClientData.m_ComPlayerData.friend_point );

				// When both draws are affordable there are two buttons; when only one is, a single
				// button names that draw.
				if( 0 < m_FPGacha_1 && 0 < m_FPGacha_10 )
				{
					m_dialog	= Dialog.Open2B_Direct( strDialogText, "BTN_GCFP", "BTN_GCFP_10", false );
					m_Mode++;
				}
				else
				if( 0 < m_FPGacha_1 && m_FPGacha_10 <= 0 )
				{
					m_dialog	= Dialog.OpenStory( strDialogText, "BTN_GCFP", false );
					m_Mode++;
				}
				else
				if( m_FPGacha_1 <= 0 && 0 < m_FPGacha_10 )
				{
					m_dialog	= Dialog.OpenStory( strDialogText, "BTN_GCFP_10", false );
					m_Mode++;
				}
				else
				{
					// このガチャモードに入った時点で、個別のガチャボタンは非表示になっているはずなので、
					// 以下のコードは実行されない想定（仕様変更対応などのケア用

					m_dialog	= Dialog.OpenStory( strDialogText, "BTN_TOP", false );

					// With neither draw affordable, mode 300 takes any non-close button back to
					// the gacha tab, because type 1 is not the paid type.
					m_BuyGachaItemMaster	= m_NormalMaster;

					m_Mode		= 300;
				}
				break;
			}
			else
			{
				m_Mode = 10;
			}
            break;
        case 6:
            // Both two-button and one-button dialogs lead to mode 10 with the chosen production
            // and item record. SetTextKey(true) then updates the title for the chosen count.
            if (m_dialog.dmode == Dialog.Mode.Stay)
            {
				// With two buttons, Ok means the single draw and any other button means the ten
				// draw, once one is pressed. The one-button dialogs below do not check which button
				// was pressed.
				if( 0 < m_FPGacha_1 && 0 < m_FPGacha_10 && m_dialog.button != DlgButton.Close )
				{
					if( m_dialog.button == DlgButton.Ok )
					{
						m_GachaProduction	= E_GACHA_PRODUCTION.NORMAL_1;

						m_BuyGachaItemMaster	= m_NormalMaster;
					}
					else
					{
						m_GachaProduction	= E_GACHA_PRODUCTION.NORMAL_10;

						m_BuyGachaItemMaster	= m_Normal10Master;
					}

					SetTextKey( true );
					m_Mode		= 10;
				}
				else
				if( 0 < m_FPGacha_1 && m_FPGacha_10 <= 0 )
				{
					m_GachaProduction	= E_GACHA_PRODUCTION.NORMAL_1;

					m_BuyGachaItemMaster	= m_NormalMaster;

					SetTextKey( true );
					m_Mode	= 10;
				}
				else
				if( m_FPGacha_1 <= 0 && 0 < m_FPGacha_10 )
				{
					m_GachaProduction	= E_GACHA_PRODUCTION.NORMAL_10;

					m_BuyGachaItemMaster	= m_Normal10Master;

					SetTextKey( true );
					m_Mode	= 10;
				}
            }

            // A close request while choosing closes the dialog and the menu together.
            if (closeRequest)
            {
                if (m_dialog != null)
                {
                    m_dialog.CloseRequest();
                    m_dialog = null;
                }
                Close(true);
            }
            break;
        case 10:
			{
				// Maps count_type to the service id passed to the unit limit check: 0 gives 1, 1
				// gives 10 and 2 gives 11. If the box would overflow, the parent shows the
				// unit-over menu and this menu waits in 12 to close.
				int	serviceId	= 1;
				if( m_BuyGachaItemMaster.count_type == 1 )
				{
					serviceId	= 10;
				}
				else
				if( m_BuyGachaItemMaster.count_type == 2 )
				{
					serviceId	= 11;
				}
				if( true == MMUnitOver.CheckUnitLimit( serviceId ) )
				{
					parentUI.SendMessage( "UnitOverMenu" );
					m_Mode	= 12;
					break;
				}
			}
			
            switch (m_BuyGachaItemMaster.type)
            {
                case 0: // 無料ガチャ
                    break;
                    
                //FPガチャ
                case 1:
                    // Not enough friend points opens an error dialog that ends in mode 300.
                    // Otherwise the confirmation shows the price, the balance and how many draws
                    // the balance covers.
                    if (m_BuyGachaItemMaster.price > ClientData.m_ComPlayerData.friend_point)
                    {
                        string strError = string.Format(GameText.Get("GCFP_ERR"), m_BuyGachaItemMaster.dialog_caption, 
                            m_BuyGachaItemMaster.price, ClientData.m_ComPlayerData.friend_point);
                        m_dialog = Dialog.Open1B_Direct(strError, "BTN_OK", false);
                        m_Mode = 300;
                    }
                    else
                    {
                        string str2 = string.Format(GameText.Get("GC1_DESC2"), m_BuyGachaItemMaster.price, ClientData.m_ComPlayerData.friend_point);
                        string str3 = string.Format(GameText.Get("GC1_DESC3"), ClientData.m_ComPlayerData.friend_point / m_BuyGachaItemMaster.price);

                        m_dialog = Dialog.Open1B3T_Direct(m_BuyGachaItemMaster.dialog_caption, str2, str3, "BTN_GACHA", false);
                        m_Mode = 11;
                    }
                    break;
                case 2:

                    // Paid draws check against total paid points. On failure, mode 300 routes the
                    // button to the shop flow at 2000 because the type is 2.
                    if (m_BuyGachaItemMaster.price > ClientData.m_ComPlayerData.total_paid_point)
                    {
                        string strError = string.Format(GameText.Get("GCQU_ERR"), m_BuyGachaItemMaster.dialog_caption,
                            m_BuyGachaItemMaster.price);

                        m_dialog = Dialog.Open1B_Direct(strError, "BTN_BUY", false);
                        m_Mode = 300;
                    }
                    else
                    {
                        string str2 = string.Format(GameText.Get("GC2_DESC2"), m_BuyGachaItemMaster.price, ClientData.m_ComPlayerData.total_paid_point);
                        string str3 = string.Format(GameText.Get("GC2_DESC3"), ClientData.m_ComPlayerData.total_paid_point / m_BuyGachaItemMaster.price);

                        m_dialog = Dialog.Open1B3T_Direct(m_BuyGachaItemMaster.dialog_caption, str2, str3, "BTN_GACHA", false);
						if (null != m_dialog) m_dialog.SetBackButtonDisable();

                        m_Mode = 11;
                    }       
                    
                    break;
            }

			// Textures the single crane for normal or rare. The ten-draw crane material is
			// textured later in mode 50, once the item type is known.
			switch (m_GachaProduction)
			{
			case E_GACHA_PRODUCTION.NORMAL_1:
				m_CraneMat.mainTexture = m_NormalTex;
				break;
			case E_GACHA_PRODUCTION.RARE:
				m_CraneMat.mainTexture = m_RareTex;
				break;
			case E_GACHA_PRODUCTION.NORMAL_10:
				break;
			}
            break;
       
        case 11:
            // Waits for the confirmation to settle. Any button other than Close starts the
            // purchase at mode 50, and a close request ends the menu.
            if (m_dialog.dmode == Dialog.Mode.Stay)
            {
                if (closeRequest)
                {
                    m_dialog.Close();
                    m_dialog = null;
                    m_GachaCamera.enabled = false;
                    Close(true);
                }
                else if (m_dialog.button != DlgButton.Close)
                {
					m_Mode = 50;
					// クレーンアニメ再生中はは操作禁止.
					MainMenu.Instance.SetTabActive( false );
					MainMenu.BackEnable( false );
					// On the first gacha after the new tutorial, the tutorial state and
					// identifiers are written to the keychain and saved locally before buying.
					if (!ClientData.IsNewTutoGachaEnd())
					{
						SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_GACHA_END;

						string hostName = "Release_EN";
						
						// キーチェーン保存.
                        LocalStorage.SetKeyChainItem(GlobalDefines.UUID_KEY, SaveDataManager.m_UUID, GlobalDefines.APP_NAME);
                        LocalStorage.SetKeyChainItem(GlobalDefines.HOST_KEY, hostName, GlobalDefines.APP_NAME);
                        LocalStorage.SetKeyChainItem(GlobalDefines.TUTO_KEY, SaveDataManager.m_Tutorial.ToString(), GlobalDefines.APP_NAME);
                        LocalStorage.SetKeyChainItem(GlobalDefines.VER_KEY, "6.0.2.0", GlobalDefines.APP_NAME);
                        SaveDataManager.Save();
					}

					// For item_type 3, the production is rederived from the record. Types 0 and 1
					// give NORMAL_1 or NORMAL_10, and type 2 gives RARE or RARE_10. For example,
					// type 2 with count_type 2 gives RARE_10.
					if( m_BuyGachaItemMaster.item_type == 3 )
					{
						switch( m_BuyGachaItemMaster.type )
						{
						case 0:	//	無料ガチャ
						case 1:	//	FPガチャ
							switch( m_BuyGachaItemMaster.count_type )
							{
							case 0:	//	１連モード
								m_GachaProduction = E_GACHA_PRODUCTION.NORMAL_1;
								break;
							case 1:	//	10連モード
								m_GachaProduction = E_GACHA_PRODUCTION.NORMAL_10;
								break;
							default:
								m_GachaProduction = E_GACHA_PRODUCTION.NORMAL_1;
								break;
							}
							break;
						case 2:	//	クォーツガチャ
							switch( m_BuyGachaItemMaster.count_type )
							{
							case 0:	//	１連モード
								m_GachaProduction = E_GACHA_PRODUCTION.RARE;
								break;
							case 1:	//	10連モード
								m_GachaProduction = E_GACHA_PRODUCTION.RARE_10;
								break;
							case 2:	//	11回目無料モード
								m_GachaProduction = E_GACHA_PRODUCTION.RARE_10;
								break;
							default:
								m_GachaProduction = E_GACHA_PRODUCTION.RARE;
								break;
							}
							break;
						}
					}
				}
            }
			break;

        case 12:
            if (closeRequest)
            {          
                Close(true);
            }
            break;
        case 50:
            // Starts the purchase coroutine for the current production. Before buying, the rare
            // and ten-draw paths copy the unlock bits so the result dialog can compare them with
            // the unlock state after the draw.
            switch (m_GachaProduction)
            {
            case E_GACHA_PRODUCTION.NORMAL_1:
                StartCoroutine(Singleton<ComManager>.Instance.BuyGacha(m_BuyGachaItemMaster.id, false));
                break;
            case E_GACHA_PRODUCTION.NORMAL_10:
                m_PreUnitUnlockFlag = GetUnitUnlockFlag();
                // Friend-point ten draws use the ten-draw request and the normal ten texture. Paid
                // ones use the single request call with the tutorial flag and the rare ten
                // texture.
                switch (m_BuyGachaItemMaster.type)
                {
                case 0:
                case 1:
                    m_UnderMessageKey = "MS_GACHA_RESULT";
                    StartCoroutine(Singleton<ComManager>.Instance.BuyGacha_10(m_BuyGachaItemMaster.id, false));
                    m_Mat_Crane_10.mainTexture = m_Tex_Normal_10;
                    break;
                case 2:
                    m_UnderMessageKey = "MS_GACHA_LIMITED";
                    StartCoroutine(Singleton<ComManager>.Instance.BuyGacha(m_BuyGachaItemMaster.id, m_TutorialGachaFlag));
                    m_Mat_Crane_10.mainTexture = m_Tex_Rare_10;
                    break;
                }
                break;
            case E_GACHA_PRODUCTION.RARE:
            case E_GACHA_PRODUCTION.RARE_10:
                m_PreUnitUnlockFlag = GetUnitUnlockFlag();
                StartCoroutine(Singleton<ComManager>.Instance.BuyGacha(m_BuyGachaItemMaster.id, m_TutorialGachaFlag));
                break;
            }
            m_Mode++;
            break;
        case 51:
            // After the request ends, a restart code reloads master data and repeats the purchase
            // at 50. Time-mismatch or out-of-period codes show a dialog and go back to the gacha
            // menu through 6000.
            if (ComManager.IsEnd())
            {
                m_TutorialGachaFlag = false;
                if (ComManager.m_LastError == PROC_CODE.RESTART)
                {
                    StartRedownloadMDB(50);
                }
                else if (ComManager.m_LastError == PROC_CODE.DIFF_TIME_CL_SV)
                {
                    m_dialog = Dialog.Open1B("DLG_DIFF_TIME_CL_SV", "BTN_OK", true);
                    m_Mode = 6000;
                }
                else if (ComManager.m_LastError == PROC_CODE.GACHA_OUT_OF_PERIOD)
                {
                    m_dialog = Dialog.Open1B("DLG_GACHA_OUT_OF_PERIOD", "BTN_OK", true);
                    m_Mode = 6000;
                }
                else
                {
                    MainMenu.Instance.DisplayGachaCount();
                    switch (m_GachaProduction)
                    {
                    case E_GACHA_PRODUCTION.NORMAL_1:
                    case E_GACHA_PRODUCTION.RARE:
                    case E_GACHA_PRODUCTION.RARE_10:
                        {
                            // The reveal shows the first unit of set 0, while m_GetUnits takes the
                            // set chosen by the hit flag for bundle loading and the Eureka books.
                            m_GotUnit = ClientData.m_GachaGetUnits[0].m_GetUnits[0];
                            m_GetUnits = ClientData.m_GachaGetUnits[mb_GachaHit ? 1 : 0].m_GetUnits;
                            m_nLoadIndex = 0;
                            int bundleId = AssetBundleLoader.GetAssetBundleID(ref m_GotUnit);
                            if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(bundleId))
                            {
                                MainMenu.Instance.DisplayHeader();
                                ClientData.m_GachaUnit = null;
                                m_GachaCamera.enabled = true;
                                // A single normal draw needs only this unit's bundle and goes
                                // straight to the crane at 100. Rare productions go through 52 to
                                // load every drawn unit's bundle first.
                                m_Mode = (m_GachaProduction != E_GACHA_PRODUCTION.NORMAL_1) ? 52 : 100;
                                if (m_GotUnit != null)
                                {
                                    m_FirstBook.SetUnitData(m_GotUnit.master);
                                    m_FirstBook.isVisible = false;
                                    m_SecondBook.SetUnitData(m_GotUnit.master);
                                    m_SecondBook.isVisible = false;
                                }
                            }
                            else
                            {
                                // m_Mode_Pre records 51, so that mode 20000 comes back to this
                                // branch once the drawn unit's bundle has loaded.
                                m_Mode_Pre = m_Mode;
                                m_Mode = 20000;
                                StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(bundleId, true));
                            }

                            if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA)
                            {
                                MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST;
                            }
                        }
                        break;
                    case E_GACHA_PRODUCTION.NORMAL_10:
                        // The ten-draw path selects its unit set with the same hit toggle
                        // described at the field, then hides all ten books before loading.
                        mb_Normal_10 = true;
                        if (mb_GachaHit)
                        {
                            mb_GachaHit = false;
                            m_GetUnits = ClientData.m_GachaGetUnits[1].m_GetUnits;
                            m_Dialog_GetUnits.SetGetUnits(m_GetUnits);
                        }
                        else
                        {
                            mb_GachaHit = ClientData.CheckGachaHit();
                            m_GetUnits = ClientData.m_GachaGetUnits[0].m_GetUnits;
                            m_Dialog_GetUnits.SetGetUnits(m_GetUnits);
                        }

                        for (int iBook = 0; iBook < m_GetBooks_10.Length; ++iBook)
                        {
                            if (m_GetBooks_10[iBook] != null)
                            {
                                m_GetBooks_10[iBook].isVisible = false;
                            }
                        }

                        m_Dialog_GetUnits.SetUnlockFlag(ref m_PreUnitUnlockFlag);
                        m_Mode = 52;
                        m_nLoadIndex = 0;
                        break;
                    }
                }
            }
            break;
        case 52:
            // Starts at most one missing bundle load per finished load. For example, for units [A
            // loaded, null, B missing, C], the cursor passes A and the null entry, starts B and
            // stops at 3. On a later frame, once loading is finished, it checks C and ends at 4.
            if (Singleton<AssetBundleLoader>.Instance.singlePhase == AssetBundleLoader.E_LOAD_STEP.FINISH)
            {
                while (m_nLoadIndex < m_GetUnits.Length)
                {
                    if (m_GetUnits[m_nLoadIndex] != null)
                    {
                        int bundleId = AssetBundleLoader.GetAssetBundleID(ref m_GetUnits[m_nLoadIndex]);
                        if (!Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(bundleId))
                        {
                            StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(bundleId, true));
                            m_nLoadIndex++;
                            break;
                        }
                    }
                    m_nLoadIndex++;
                }
            }

            // Once the cursor passes the end, which is immediate for an empty array, unit icons
            // are requested and mode 53 waits for them.
            if (m_GetUnits.Length <= m_nLoadIndex)
            {
                Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByUnitLibrary();
                m_Mode = 53;
            }
            break;
        case 53:
            if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
            {
                m_Mode = 100;
            }
            break;
        case 100:
            {
				MainMenu.Instance.SetModeTitleActive( false );

                if (m_GachaProduction == E_GACHA_PRODUCTION.NORMAL_10)
                {
                    m_GachaCraneRoot.SetActiveRecursively(true);
                    m_Model = m_SpecialCrane;
                    m_StandardCrane.SetActiveRecursively(false);
                    m_Model.animation.Stop();
                    m_Model.animation.Rewind("gaccher_in");
                    m_Model.animation.Play("gaccher_in");

                    // 背景にかかる Hit!演出を非表示.
                    m_SpecialHitIcon.enabled = false;

                    m_Mode++;
                }
                else if (m_GachaProduction == E_GACHA_PRODUCTION.NORMAL_1)
                {

                    m_GachaCraneRoot.SetActiveRecursively(true);
                    m_Model = m_StandardCrane;
                    m_SpecialCrane.SetActiveRecursively(false);
                    m_Model.animation.Stop();
                    m_Model.animation.Rewind("gaccher_in");
                    m_Model.animation.Play("gaccher_in");

                    // 背景にかかる Hit!演出を非表示.
                    m_SpecialHitIcon.enabled = false;

                    m_Mode++;
                }
                else
                {
                    InitEurekaPerformance();

                    ResidentManager residentMgr = Singleton<ResidentManager>.Instance;
                    if ((null != residentMgr)) residentMgr.FadeOutColor(0.3f, Color.white);
                    m_Mode = SEQUENCE_PERFORMANCE_EUREKA;
                }
            }
            break;
        case 101:
            // When the entry clip ends, the crane loops its wait clip until the player triggers
            // AnimStart.
            if (!m_Model.animation.isPlaying)
            {
                m_Model.animation.Stop();
                m_Model.animation.Rewind("gaccher_wait");
                m_Model.animation.Play("gaccher_wait");
                m_Skip = false;
                m_Mode++;
            }
            break;
        case 102:
            // After the start tap, a single draw plays the grab clip. A ten draw plays the hit or
            // no-hit variant, and a hit also arms the hit symbol countdown.
            if (m_Start)
            {
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelConnectWeak );
				
				m_Start = false;
                m_Model.animation.Stop();

                switch(m_GachaProduction)
                {
                case E_GACHA_PRODUCTION.NORMAL_1:
                case E_GACHA_PRODUCTION.RARE:
                    m_Model.animation.Rewind("gaccher_go");
                    m_Model.animation.Play("gaccher_go");
                    m_CraneAnimState = m_Model.animation["gaccher_go"];
                    break;
                case E_GACHA_PRODUCTION.NORMAL_10:
                    {
                        string      strMotionName   = string.Empty;
                        if(mb_GachaHit)
                        {
                            strMotionName = "gaccher_go_10_hit";
							m_ShowHitSymbol_Interbal = m_HitSymbol_Show;
                        }
                        else
                        {
                            strMotionName = "gaccher_go_10_nohit";
                        }

                        m_Model.animation.Rewind(strMotionName);
                        m_Model.animation.Play(strMotionName);
                        m_CraneAnimState = m_Model.animation[strMotionName];
                    }
                    break;
                }
                m_Mode++;

                //クレーンを出す時に戻る禁止
                SetBtnActive(false);
                MainMenu.HelpEnable(false);
                m_HelpKey = null;
            }
            break;
        case 103:
            // When the grab clip ends, a single draw plays the exit clip with the second book and
            // the get effect. A ten draw plays the ten-draw exit and fills the ten books.
            if (!m_Model.animation.isPlaying)
            {
				
                switch(m_GachaProduction)
                {
                case E_GACHA_PRODUCTION.NORMAL_1:
                case E_GACHA_PRODUCTION.RARE:
                    m_Model.animation.Stop();
                    m_Model.animation.Rewind("gaccher_out");
                    m_Model.animation.Play("gaccher_out");

                    m_SecondBook.isVisible = true;
                    m_GetEffect.Play();
                    m_Mode = 104;
                    break;

                case E_GACHA_PRODUCTION.NORMAL_10:
                    m_Model.animation.Stop();
                    m_Model.animation.Rewind("gaccher_out_10");
                    m_Model.animation.Play("gaccher_out_10");
					// 10連次への対応
					for( int iBook = 0; iBook < m_GetBooks_10.Length; ++iBook )
					{
						// Books past the unit count stay hidden. For example, with 8 units, books
						// 8 and 9 are hidden, and a null unit shows as a placeholder book.
						bool	flag	= iBook < m_GetUnits.Length;

						m_GetBooks_10[iBook].isVisible = flag;
						
						if (flag)
						{
							if(m_GetUnits[iBook] != null)
							{
								m_GetBooks_10[iBook].SetUnitData(m_GetUnits[iBook].master);
							}
							else
							{
								// 未入手ユニット/フレンドの為、仮の表示.
								m_GetBooks_10[iBook].SetUnitData(null);
							}
						}
					}
                    m_Mode = 110;

                    break;
                }
            }
            else
            {
                // While the grab clip is still running and the second book is hidden, the first
                // book is shown once the clip time passes this threshold.
                if(null != m_SecondBook &&
                   !m_SecondBook.isVisible && m_CraneAnimState.time >= 1.5003f)
                {
                        m_FirstBook.isVisible = true;
                        m_SecondBook.isVisible = false;
                }

                // レアガチャ中は、Hit演出再生.
                if (mb_GachaHit)
                {
                    // After the countdown runs out, the hit icon's parent animation is played on
                    // every frame until the grab clip ends.
                    if (m_ShowHitSymbol_Interbal <= 0)
                    {
                        m_SpecialHitIcon.transform.parent.animation.Play();
                    }
					else
					{
						m_ShowHitSymbol_Interbal -= Time.deltaTime;
					}
                }
            }

            break;
        case 104:
            {
                if (m_FirstBook != null && m_FirstBook.isVisible)
                {
                    m_FirstBook.isVisible = false;
                }
                if (m_SecondBook != null && m_SecondBook.isVisible)
                {
                    m_SecondBook.isVisible = true;
                }

                if (!m_Model.animation.isPlaying)
                {
                }
                else if (m_PassedTime <= m_WaitTime)
                {
                    m_PassedTime += Time.deltaTime;
                    if (m_PassedTime > m_WaitTime)
                    {
                        m_ScreenMask.SetActive(true);
                        m_ScreenMask.animation.Play("screenMask_w_in");
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                        m_Mode++;
                    }
                }
            }
            break;
        case 105:
            // Once the mask covers the screen, the crane is swapped for the rare root, the unit
            // model is built, and the mask fades out over the reveal.
            if (!m_ScreenMask.animation.isPlaying)
            {
                // In the ten-draw path, each unit revealed this way adds one to the header's
                // new-unit count.
                if(m_GachaProduction == E_GACHA_PRODUCTION.NORMAL_10)
                {
                    int     num = MainMenu.Instance.GetDisplayNewUnit();
                    num++;
                    MainMenu.Instance.SetDisplayNewUnit(num);
                }
                MainMenu.Instance.SetModeTitleActive(false);
                m_GachaCraneRoot.SetActive(false);
                m_GachaCraneRoot.SetActiveRecursively(false);
                m_GachaRareRoot.SetActive(true);
                AllActiveObj(m_GachaRareObjs);

                if(m_Dialog_GetUnits != null)
                {
                    m_Dialog_GetUnits.gameObject.SetActiveRecursively(false);
                }
                
                // The created model is parented to the pivot and scaled to the reveal layout
                // before its wait motion starts.
                m_CreateChara = UnitFactory.CreateUnitObject(m_GotUnit, Vector3.zero);

                if (null != m_CreateChara)
                {
                    m_CreateChara.transform.parent = m_CharaPivot;
                    m_CreateChara.transform.localPosition = Vector3.zero;
                    m_CreateChara.transform.localScale = new Vector3(558f,558f,1f);
                    UnitFactory.SetupUnitModelScaleZ( m_CreateChara.gameObject, 50.0f );
                    m_CreateChara.PlayAnimation(MotionAssign.MotionLabel.WAIT);
                }

                m_ScreenMask.animation.Play("screenMask_w_out");
                string strRarelityAsset = "rarelity_get";
                // Category picks the rarity sprite and clip. For example, 5 gives the superrare
                // sprite with gacha_4, 2 gives the get sprite with gacha_2, and an unlisted 7
                // falls back to the rare sprite with gacha_3.
                if (m_GotUnit.master.category >= 3)
                {
                    switch (m_GotUnit.master.category)
                    {
                    case 3:
                        strRarelityAsset    = "rarelity_rare";
                        m_GachaRareRoot.animation.Play("gacha_3");
                        break;
                    case 4:
                        strRarelityAsset    = "rarelity_rare";
                        m_GachaRareRoot.animation.Play("gacha_3");
                        break;
                    case 5:
                        strRarelityAsset    = "rarelity_superrare";
                        m_GachaRareRoot.animation.Play("gacha_4");
                        break;
                    case 6:
                        strRarelityAsset    = "rarelity_specialrare";
                        m_GachaRareRoot.animation.Play("gacha_5");
                        break;
                    default:
                        strRarelityAsset    = "rarelity_rare";
                        m_GachaRareRoot.animation.Play("gacha_3");
                        break;
                    }
                }
                else
                {
                    m_GachaRareRoot.animation.Play("gacha_2");
                }

                m_RarelitySprite.spriteName = strRarelityAsset;

                // Attribute picks the element sprite name. For example, 3 gives "unitdetail_water"
                // and 1 falls to "unitdetail_un".
                string strTypeAsset = "unitdetail_";
                switch (m_GotUnit.master.attribute)
                {
                    case 2:
                        strTypeAsset += "fire";
                        break;
                    case 3:
                        strTypeAsset += "water";
                        break;
                    case 4:
                        strTypeAsset += "holy";
                        break;
                    case 5:
                        strTypeAsset += "dark";
                        break;
                    default:
                        strTypeAsset += "un";
                        break;
                }
                m_ElementSprite.spriteName = strTypeAsset;
                m_Mode = 200;
            }
            break;
		case 110:
			// After the ten-draw exit clip ends, the get effect plays and mode 400 times the
			// transition to the result dialog.
			if(!m_Model.animation.isPlaying)
			{
				m_GetEffect.Play();
				m_Mode = 400;
			}
			break;
        case 400:
            // Once the shared timer passes m_WaitTime, a white fade and sound lead to the result
            // title setup in 401.
            if (m_PassedTime <= m_WaitTime)
            {
                m_PassedTime += Time.deltaTime;
                if (m_PassedTime > m_WaitTime)
                {
                    m_dialog = null;
                    Singleton<ResidentManager>.Instance.FadeOutColor(0.5f, Color.white);
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                    m_Mode++;
                }
            }
            break;
        case 401:
            // After the fade, the crane and effect are cleared and the result title is shown with
            // back disabled.
            if (Singleton<ResidentManager>.Instance.isEffectEnd)
            {
                m_GachaCraneRoot.SetActiveRecursively(false);
                Singleton<ResidentManager>.Instance.FadeIn(1.0f);
                m_GetEffect.Stop();
                m_GetEffect.Clear();
                m_TitleKey = "MT_GACHA_RESULT";
                MainMenu.SetMenuTitleKey(m_TitleKey, 1.0f);
                MainMenu.Instance.SetModeTitleActive(true);
                MainMenu.BackEnable(false);
                m_Mode++;
            }
            break;
        case 402:
            // The ten-unit dialog opens only when no menu is closing and fades are done, and the
            // book timer restarts.
            if (UIMenuCtrl.m_CloseMenuCount == 0 && Singleton<ResidentManager>.Instance.isEffectEnd)
            {
                m_Dialog_GetUnits.Open();
                m_PassedTime = 0f;
                m_Mode++;
            }
            break;
        case 403:
            // While the dialog is idle, the next book opens every m_WaitTime_OpenBook seconds. A
            // tap can skip an opening and restart the wait, and when no book is left, mode 500
            // follows.
            if (m_Dialog_GetUnits.state == Dialog_GetUnits.E_DIALOG_STATE.STAY)
            {
                if (m_WaitTime_OpenBook < m_PassedTime)
                {
                    if (m_Dialog_GetUnits.NextBookOpen())
                    {
                        m_Mode++;
                    }
                    else
                    {
                        m_Mode = 500;
                    }
                    m_PassedTime = 0f;
                }
                else
                {
                    m_PassedTime += Time.deltaTime;
                    if (Input.GetMouseButtonDown(0) && m_Dialog_GetUnits.BookOpenSkip())
                    {
                        m_PassedTime = 0f;
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                    }
                }
            }
            else if (m_Dialog_GetUnits.state == Dialog_GetUnits.E_DIALOG_STATE.GET_EFFECT && Input.GetMouseButtonDown(0))
            {
                m_Dialog_GetUnits.BookOpenSkip();
            }
            break;
        case 404:
            // After a book opens, a plain get returns to 403, a new unit goes to its reveal at
            // 410, and a hit goes to the hit message at 420.
            switch (m_Dialog_GetUnits.state)
            {
            case Dialog_GetUnits.E_DIALOG_STATE.GET_EFFECT:
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                m_Mode = 403;
                break;
            case Dialog_GetUnits.E_DIALOG_STATE.NEW_EFFECT:
                m_Mode = 410;
                break;
            case Dialog_GetUnits.E_DIALOG_STATE.HIT_EFFECT:
                m_Mode = 420;
                break;
            default:
                m_Mode = 403;
                break;
            }
            break;
        case 410:
            // Shows the focused new unit through the single reveal at 105. Mode 200 and closing
            // follow, and mode 0 later reopens the dialog because mb_Normal_10 is still set.
            if (m_Dialog_GetUnits.state == Dialog_GetUnits.E_DIALOG_STATE.STAY)
            {
                m_GotUnit = m_Dialog_GetUnits.GetFocusUnit();
                int bundleId = AssetBundleLoader.GetAssetBundleID(ref m_GotUnit);
                if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(bundleId))
                {
                    m_GachaCamera.enabled = true;
                    m_ScreenMask.SetActive(true);
                    m_ScreenMask.animation.Play("screenMask_w_in");
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                    m_Mode = 105;
                }
                else
                {
                    m_Mode_Pre = m_Mode;
                    m_Mode = 20000;
                    StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(bundleId, true));
                }
            }
            break;
        case 420:
            // A hit covers the screen, hides the get-units dialog under the mask, shows the hit
            // message with fireworks, and returns to 402 once the message has closed.
            if (m_Dialog_GetUnits.state == Dialog_GetUnits.E_DIALOG_STATE.STAY)
            {
                m_GachaCamera.enabled = true;
                m_ScreenMask.SetActive(true);
                m_ScreenMask.animation.Play("screenMask_w_in");
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                m_Mode++;
            }
            break;
        case 421:
            if (!m_ScreenMask.animation.isPlaying)
            {
                m_ScreenMask.animation.Play("screenMask_w_out");
                if (m_Dialog_GetUnits != null)
                {
                    m_Dialog_GetUnits.gameObject.SetActiveRecursively(false);
                }
                m_Mode++;
            }
            break;
        case 422:
            if (!m_ScreenMask.animation.isPlaying)
            {
                m_Dialog_HitMsg.SetMessage(GameText.Get("GC3_HIT"));
                m_Dialog_HitMsg.Open();
                m_Mode++;
            }
            break;
        case 423:
            if (m_Dialog_HitMsg.state == Dialog_HitMessage.E_DIALOG_STATE.STAY)
            {
                m_Mode++;
                m_StarMine.Play();
            }
            break;
        case 424:
            if (m_Dialog_HitMsg.state == Dialog_HitMessage.E_DIALOG_STATE.DEACTIVE)
            {
                m_Mode = 402;
            }
            break;
        case 200:
            // After fades end, the detail menu opens when the rare animation finishes, or when a
            // tap arrives after AnimSkip. The && binds tighter than ||, so the tap is only checked
            // together with m_Skip.
            if (Singleton<ResidentManager>.Instance.isEffectEnd)
            {
                if (!m_GachaRareRoot.animation.isPlaying || Input.GetMouseButtonDown(0) && m_Skip)
                {
                    m_DetailMenu.m_BackEnable = false;
                    m_DetailMenu_iPhone5.m_BackEnable = false;
                    MMUnitDetail.SetUnitData(m_GotUnit);
                    MainMenu.Instance.UnitDetail();
                    m_Mode++;
                    MainMenu.Instance.SetTabActive(true);
                }
            }
            break;
        case 201:
            // The menu now waits for a close request from the detail flow.
            if (closeRequest)
            {
                m_GachaCamera.enabled = false;
                Close(true);
            }
            break;
        case 300:
            // Error or fallback dialog. A non-close button sends paid draws to the quartz shop
            // flow at 2000 and other draws back to the gacha tab.
            if (m_dialog.dmode == Dialog.Mode.Stay)
            {
                if (closeRequest)
                {
                    m_dialog.Close();
                    m_dialog = null;
                    m_GachaCamera.enabled = false;
                    Close(true);
                }
                else if (m_dialog.button != DlgButton.Close)
                {
                    m_GachaCamera.enabled = false;

                    if (m_BuyGachaItemMaster.type == 2)
                    {
                        m_Mode = 2000;
                    }
                    else
                    {
                        parentUI.SendMessage("ClickTabbar_Gacha");
                        m_Mode++;
                    }
                }
            }
            break;

        case 301:
            if (closeRequest)
            {
                if (m_dialog != null)
                {
                    m_dialog.CloseRequest();
                    m_dialog = null;
                }
                Close(true);
            }
            break;
        case 500:
            // After the ten-unit dialog closes, a pending hit set goes back through 51 to show the
            // second set. Otherwise the bonus step follows.
            if (m_Dialog_GetUnits.state == Dialog_GetUnits.E_DIALOG_STATE.DEACTIVE)
            {
                if(mb_GachaHit)
				{
					m_Mode = 51;
				}
				else
				{
					m_Mode++;
				}
            }
            break;
        case 501:
            // Friend-point draws show a bonus dialog and fetch presents in 502. Other types skip
            // straight to 510.
            if (m_dialog == null)
            {
                if (m_BuyGachaItemMaster.type != 1)
                {
                    m_Mode = 510;
                }
                else
                {
                    m_dialog = Dialog.Open1B("GC3_OMAKE", "BTN_OK", true);
                    MainMenu.Instance.DisplayPlayerInfo();
                }
            }
            else if (m_dialog.dmode == Dialog.Mode.Stay)
            {
                m_dialog = null;
                m_Mode++;
            }
            break;
        case 502:
            StartCoroutine(Singleton<ComManager>.Instance.GetPresents());
            m_Mode = 510;
            break;
        case 510:
            // When the server call ends, the ten-draw state is cleared. A restart code reloads
            // master data and retries the presents fetch at 502.
            if (ComManager.IsEnd())
            {
				m_PreUnitUnlockFlag	= null;
				mb_Normal_10	= false;

                m_GachaCamera.enabled = false;

				if( ComManager.m_LastError == PROC_CODE.RESTART )
				{
					StartRedownloadMDB(502);
				}
				else
				{
                	m_Mode = 511;
				}
            }
            break;
        case 511:
            // If the box is over the limit with service id 10, the unit-over menu replaces this
            // one. Otherwise the menu resets and starts again at mode 0.
            if (MMUnitOver.CheckUnitLimit(10))
            {
                MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_OVER,false);
                Close(true);
            }
            else
            {
                MainMenu.Instance.SetTabActive(true);
                this.Reset();
                m_Mode = 0;
            }
            break;
        case 600:
            // When the Eureka steps finish, the book set is handed to the ten-unit dialog. RARE_10
            // continues to the result title at 401, while RARE reveals its single unit at 105.
            if (ExecuteEurekaPerformance() == false)
            {
                EndEurekaPerformance();
				mb_Normal_10	= ( E_GACHA_PRODUCTION.RARE_10 == m_GachaProduction );
				m_Dialog_GetUnits.SetGetUnits(m_GetUnits);
				m_Dialog_GetUnits.SetUnlockFlag( ref m_PreUnitUnlockFlag );
				m_Mode = 401;

				if( E_GACHA_PRODUCTION.RARE == m_GachaProduction )
				{
					m_Mode = 105;
				}
            }
            break;


        case 2000:
            // Once the error dialog is gone, the buyer age is set to the adult value and the
            // parent opens the quartz shop, then this menu waits to close.
            if (m_dialog.dmode == Dialog.Mode.Deactive)
            {
                MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
                m_dialog = null;
                parentUI.SendMessage("ClickQuartz");
                m_Mode = 4005;
            }
            break;
        case 4000:
            // Age selection dialog. The two minor choices record the age and ask for confirmation
            // in 4001, the adult choice goes straight to the shop, and any other button goes back.
            if ( m_dialog.animation.isPlaying == false && m_dialog.dmode == Dialog.Mode.Close)
            {
                if (m_dialog.button == DlgButton.Button1)
                {
                    MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
                    m_dialog.UseWall = false;
                    m_dialog = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
                    m_Mode = 4001;
                    ResetButton();
                }
                else if (m_dialog.button == DlgButton.Button2)
                {
                    MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
                    m_dialog.UseWall = false;
                    m_dialog = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
                    m_Mode = 4001;
                    ResetButton();
                }
                else if (m_dialog.button == DlgButton.Button3)
                {
                    MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
                    m_dialog = null;
                    parentUI.SendMessage("ClickQuartz");
                    m_Mode = 4005;
                    ResetButton();
                }
                else
                {
                    MainMenu.Instance.MenuBack();
                    m_Mode = 4005;
                }
            }
            else if( Input.GetKey( KeyCode.Escape ) && Input.touchCount == 0 )
            {
                // DialogFloater用Exitキー定義.
                m_dialog.CloseRequest();
                m_Mode = 4010;
            }
            break;
        case 4001:
            // Confirming the minor payment opens the shop; otherwise the menu goes back.
            if (m_dialog.dmode == Dialog.Mode.Stay)
            {
                if (m_dialog.button == DlgButton.Ok)
                {
                    m_dialog = null;
                    parentUI.SendMessage("ClickQuartz");
                    m_Mode = 4005;
                }
                else
                {
                    MainMenu.Instance.MenuBack();
                    m_Mode = 4005;
                }
            }
            break;
        case 4005:
            if (closeRequest)
            {
                Close(true);
            }
            break;
        case 4010:
            // Reopens the paid-point error with a buy button, formatted with 5, and handles it in
            // mode 300.
            if (m_dialog.dmode == Dialog.Mode.Stay)
            {
                string strDlg = string.Format(GameText.Get("GC2_ERR"), 5);
                m_dialog = Dialog.Open1B_Direct(strDlg, "BTN_BUY", false);
                m_Mode = 300;
            }
            break;

        case 20000:
            // Shared bundle wait. An error opens a retry dialog that resumes m_Mode_Pre in 21000,
            // where the check runs again. A finished load resumes m_Mode_Pre directly.
            switch(Singleton<AssetBundleLoader>.Instance.singlePhase)
            {
                case AssetBundleLoader.E_LOAD_STEP.ERROR:
                    if(m_dialog != null)
                    {
                        m_dialog.Close();
                    }

                    m_dialog    = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
                    m_Mode      = 21000;
                    break;
                case AssetBundleLoader.E_LOAD_STEP.FINISH:
                    if (m_dialog != null)
                    {
                        m_dialog.Close();
                    }

                    m_Mode      = m_Mode_Pre;
                    break;
            }
            break;

        case 21000:
            if(m_dialog.dmode == Dialog.Mode.Stay)
			{
				m_Mode	= m_Mode_Pre;
			}
			break;
            
        //マスターデータを再ダウンロードするシーケンス.
		case 30000:
			// Waits for the master hash check that follows the reload before 30001 returns to the
			// stored mode.
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				m_Mode++;
			}
			break;
			
        //マスターデータを再ダウンロードするシーケンス.
		case 30001:
			// The loading dialog may already be gone or settled; either way the flow resumes at
			// the mode stored by StartRedownloadMDB.
			if (m_dialog == null || m_dialog.dmode == Dialog.Mode.Stay)
			{
				m_dialog = null;
				m_Mode	= m_ReturnModeAfterRedownloadMDB;
			}
			break;

        case 6000:
			if (m_dialog.dmode == Dialog.Mode.Stay)
			{
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.GACHA_MENU,false);
				Close(true);
			}
			break;
        }
    }
    
    /// <summary>
    /// Called only from branches that checked for RESTART, so normally the else branch runs. It
    /// starts the reload coroutine with the three progress callbacks and parks the state machine in
    /// 30000 until the reload is done.
    /// </summary>
    private void StartRedownloadMDB(int nextModeAfterRedownloadMDB)
	{
		if (ComManager.m_LastError != PROC_CODE.RESTART)
		{
			m_Mode = nextModeAfterRedownloadMDB;
		}
		else
		{
			// The one-slot queue holds COMQ.MASTER, the enum's first value, for the reload coroutine.
			ComManager.COMQ[] m_comq = new ComManager.COMQ[1];
		
			IEnumerator coroutine = MMCommons.RedownloadMasterDB(
				this,
				m_comq,
				CallbackRedownloadMDB_Begin,
				CallbackRedownloadMDB_Downloading,
				CallbackRedownloadMDB_End
			);
			StartCoroutine(coroutine);
			m_Mode = 30000;
			m_ReturnModeAfterRedownloadMDB = nextModeAfterRedownloadMDB;
		}
	}
	
	/// <summary>
	/// Opens the loading dialog into m_dialog, the same slot that mode 30001 later checks.
	/// </summary>
	void CallbackRedownloadMDB_Begin()
	{
		m_dialog = Dialog.OpenLoading();
		m_dialog.SetMainMessage("Loading...");
	}

	void CallbackRedownloadMDB_Downloading()
	{
		// Shows progress as a count. For example, 3 of 10 tables gives "Loading...\n3/10".
		int curLoadCount = Singleton<ComManager>.Instance.getCurMDBLoadCount;
		int maxLoadCount = Singleton<ComManager>.Instance.getMaxMDBLoadCount;
		string strMessage = "Loading...\n" + curLoadCount + "/" + maxLoadCount;
		m_dialog.SetMainMessage(strMessage);
	}
	
	void CallbackRedownloadMDB_End()
	{
		// Requests the loading dialog to close; 30001 clears the reference.
		m_dialog.CloseRequest();
	}

    /// <summary>
    /// Sets the flag that mode 102 consumes to launch the crane.
    /// </summary>
    public void AnimStart()
    {
        m_Start = true;
    }

    /// <summary>
    /// Sets the flag that lets a tap in mode 200 cut the reveal short. Mode 101 and Reset clear it.
    /// </summary>
    public void AnimSkip()
    {
        m_Skip = true;
    }

    private void AllActiveObj(GameObject[] objs)
    {
        // Null entries are skipped. Each object is activated with autoplay turned off, so that the
        // rare root's clip chosen in mode 105 decides what plays.
        for (int i = 0; i < objs.Length; i++)
        {
            if (null == objs[i]) continue;
            objs[i].SetActive(true);
            if(objs[i].animation != null)
            {
                objs[i].animation.playAutomatically = false;
            }
        }
    }

    private void AllDisableObj(GameObject[] objs)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null)
            {
                objs[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Shows or hides the back and action buttons. Mode 102 hides them once the crane starts.
    /// </summary>
    private void SetBtnActive(bool flag)
    {
        m_BtnRoot.gameObject.SetActiveRecursively(flag);
    }

    private bool IsNewTutoGachaEnd()
    {
        bool result = false;

        // The tutorial counts as done when its completion flag is set, or when the current
        // tutorial flow is already past the final quest step.
        result = ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA);
        if (!result)
        {
            result = (MainMenu.curTutoFlow_New > GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_STW);
        }

        return result;
    }


    /// <summary>
    /// ガチャシーンの場合はタイトルを設定して次ぎのキーも作っておく
    /// </summary> 
    private void SetTextKey(bool KeyUpdate)
    {
        // Builds the title and under-message keys from the collabo flag or the production. For
        // example, RARE with count_type 1 shows the rare title plus the ten-count text, under key
        // "MS_GACHA_RARE_10" formatted with 10.
        string strKey = string.Empty;
        if (m_CollaboFlag)
        {
            strKey = "GACHA_LIMITED";
        }
        else
        {
            switch (m_GachaProduction)
            {
                case E_GACHA_PRODUCTION.NORMAL_BRANCH:
                case E_GACHA_PRODUCTION.NORMAL_1:
                case E_GACHA_PRODUCTION.NORMAL_10:
                    strKey = "GACHA_NORMAL";
                    break;
                case E_GACHA_PRODUCTION.RARE:
                case E_GACHA_PRODUCTION.RARE_10:
                    strKey = "GACHA_RARE";
                    break;
            }
        }

 
        m_TitleKey = "MT_" + strKey;
        m_UnderMessageKey = "MS_" + strKey;

        //回数設定
        int gachaCount = 1;
        string strTitle = GameText.Get(m_TitleKey);
        // No item record counts as a single draw.
        int count_type = (null == m_BuyGachaItemMaster) ? 0 : m_BuyGachaItemMaster.count_type;
        if (count_type == 1)
        {
            strTitle += GameText.Get("MT_GACHA_COUNT_10");
            gachaCount = 10;
        }
        else if (count_type == 2)
        {
            strTitle += GameText.Get("MT_GACHA_COUNT_11");
            gachaCount = 11;
        }
        m_ForceTitle = strTitle;

        string strUnder = string.Empty;
        if (gachaCount > 1)
        {
            m_UnderMessageKey += "_10";
            strUnder = string.Format(GameText.Get(m_UnderMessageKey), gachaCount);
        }
        else
        {
            strUnder = GameText.Get(m_UnderMessageKey);
        }
        m_ForceUnderMessage = strUnder;

        // The forced title and message are always stored. They are pushed to the menu with the
        // title animation only when KeyUpdate is true.
        if (KeyUpdate)
        {
            MainMenu.SetMenuTitle( strTitle );
            MainMenu.SetUnderMessage(strUnder);
            UIPanel title = (null!=MainMenu.Instance)? MainMenu.Instance.m_MenuTitle : null;
            Animation anim = (null!=title)? title.animation : null;
            if(null!=anim) anim.Play("MenuTitle_in");
        }
    }

	/// <summary>
	/// Eureka演出 初期化
	/// </summary>
	private void InitEurekaPerformance()
	{
		// Clears the step, the timer and the popped-book count so that Eureka step 0 starts fresh.
		m_EurekaStep = 0;
		m_EurekaTime = 0f;
        m_EurekaBookCount = 0;
	}

	/// <summary>
	/// Eureka演出 セットアップ
	/// </summary>
	private void SetupEurekaPerformance()
	{
		// Shows the Eureka root and loads each book with its unit. A null unit gives a
		// placeholder, and books beyond the unit count keep their old data but stay hidden. Book
		// 0's local position is saved so that EndEurekaPerformance can undo the raycast move.
		m_GachaParamEureka.rootObject.SetActive(true);

		for (int book = 0; book < m_GachaParamEureka.books.Length; ++book)
		{
			BookObjEureka	bookObj	= m_GachaParamEureka.books[book];
			if (null == bookObj) continue;

			if (book < m_GetUnits.Length)
			{
                if (m_GetUnits[book] != null)
                {
                    bookObj.SetUnitData(m_GetUnits[book].master);
                }
                else
                {
                    bookObj.SetUnitData(null);
                }
			}

			bookObj.isVisible	= false;
			bookObj.StopEffectAll();

			if (0 == book)
			{
				m_TouchBookPos	= bookObj.transform.localPosition;
			}
		}

		m_GachaParamEureka.tapAnim.gameObject.SetActive( false );

		m_GachaParamEureka.characterAnim.Play( "RareGacha_wait" );

		//-------------------------------------------------
		// ブックを引くための当たり判定を解像度に合わせて修正
		//-------------------------------------------------
		bool	isIphone5	= SystemUtility.is_iPhone5_Display();

		// On that display, both colliders get a taller height with the center moved down by half.
		// For example, 340 gives size.y 340 and center.y -170, so each box extends downward from
		// its origin.
		if( true == isIphone5 )
		{
			float[]			dataTable	= { 340.0f, 680.0f };
			BoxCollider[]	colliders	= { m_GachaParamEureka.collision01, m_GachaParamEureka.collision02 };

			for( int iCount = 0; iCount < dataTable.Length; ++iCount )
			{
				Vector3		size	= colliders[iCount].size;
				Vector3		center	= colliders[iCount].center;

				size.y		= dataTable[iCount];
				center.y	= -( dataTable[iCount] * 0.5f );

				colliders[iCount].size		= size;
				colliders[iCount].center	= center;
			}
		}

		m_ScreenMask.SetActive( true );
	}

	/// <summary>
	/// Eureka演出 エンド
	/// </summary>
	private void EndEurekaPerformance()
	{
        // Book 0 goes back to its saved position because step 3 may have moved it to the tap
        // point.
        if (0 < m_GachaParamEureka.books.Length)
        {
            m_GachaParamEureka.books[0].transform.localPosition = m_TouchBookPos;
        }
        m_GachaParamEureka.rootObject.SetActive( false );
	}

	/// <summary>
	/// Eureka演出 
	/// </summary>
	private bool ExecuteEurekaPerformance()
	{
		// Advances one Eureka step per call and returns true while the performance runs. It
		// returns false only when step 9 finds its fade or mask finished.
		ResidentManager	residentMgr			= Singleton<ResidentManager>.Instance;
		bool			result				= true;

		switch( m_EurekaStep )
		{
		case 0:
			 // After the white fade, the crane is hidden and the unit set is chosen with the same
			 // hit toggle as the ten-draw path, then the books are set up and faded in.
			 if ((null == residentMgr) || residentMgr.isEffectEnd)
			{
				m_GachaCraneRoot.SetActiveRecursively( false );
				m_Model = null;
                if (mb_GachaHit)
                {
                    mb_GachaHit = false;
                    m_GetUnits = ClientData.m_GachaGetUnits[1].m_GetUnits;
                }
                else
                {
                    mb_GachaHit = ClientData.CheckGachaHit();
                    m_GetUnits = ClientData.m_GachaGetUnits[0].m_GetUnits;
                }
				SetupEurekaPerformance();

				// 姿も消す
				MMHeaderController.SetVisible_TitleBG( false );

				if ((null != residentMgr)) residentMgr.FadeIn(0.3f);
				m_EurekaStep = 1;
			}
			break;

		case 1:
			// Waits half a second after the fade-in before showing the tap prompt.
			if ((null == residentMgr) || residentMgr.isEffectEnd)
			{
				m_EurekaTime += Time.deltaTime;
				if (0.5f < m_EurekaTime)
				{
					m_GachaParamEureka.tapAnim.gameObject.SetActive( true );
					m_GachaParamEureka.tapAnim.Play( "RareGacha_tap" );
					m_EurekaTime = 0f;
					m_EurekaStep = 2;
				}
			}
			break;

		case 2:
			{
				bool	flag	= false;
				// Only a single touch in its Began phase counts. A RARE draw records the tap
				// position so that the book can appear there.
				if( 1 == Input.touchCount )
				{
					Touch	touch	= Input.GetTouch( 0 );
					flag	= ( TouchPhase.Began == touch.phase );
				}

				if( true == flag )
				{
					SoundManager	soundMgr	= Singleton<SoundManager>.Instance;
					if ((null != soundMgr)) soundMgr.PlaySE( SoundManager.SEID.SEIDPanelSelect );

					if( E_GACHA_PRODUCTION.RARE == m_GachaProduction )
					{
						m_TouchPosition	= Input.mousePosition;
					}

					m_GachaParamEureka.tapAnim.gameObject.SetActive( false );

					m_GachaParamEureka.characterAnim.Play( "RareGacha_handup" );

					m_EurekaStep = 3;
				}
			}
			break;

		case 3:
			{
				// Pops up the next book when the character's motion ends. For RARE, a raycast
				// within 500 units on the "Level" layer moves the book's x and y to the hit point,
				// and it plays the single select motion instead of the ten motion.
				if( false == m_GachaParamEureka.characterAnim.isPlaying )
				{
					BookObjEureka	bookObj	= m_GachaParamEureka.books[m_EurekaBookCount];

					if( null != bookObj )
					{
						string	motion	= "RareGacha_select_10";

						if( E_GACHA_PRODUCTION.RARE == m_GachaProduction )
						{
							Vector3		screenPos	= m_TouchPosition;
							Ray			ray			= Camera.main.ScreenPointToRay(screenPos);
							RaycastHit	hit;

							int			layerMask	= 1 << LayerMask.NameToLayer( "Level" );
							const float	range		= 500f;

							if ( Physics.Raycast( ray, out hit, range , layerMask ) )
							{
								Vector3	pos	= bookObj.transform.position;
								pos.x = hit.point.x;
								pos.y = hit.point.y;
								bookObj.transform.position	= pos;
							}

							motion = "RareGacha_select";
						}

						bookObj.isVisible 	= true;
						bookObj.PlayPopup();

						SoundManager	soundMgr	= Singleton<SoundManager>.Instance;
						if ((null != soundMgr)) soundMgr.PlaySE( SoundManager.SEID.SEIDPanelPlace );

						m_GachaParamEureka.characterAnim.Play( motion );
						m_GachaParamEureka.shakeEffect.Play();
						m_EurekaBookCount++;

						m_EurekaTime= 0f;

						m_EurekaStep = 4;
					}
					else
					{
						m_EurekaStep = 5;
					}
				}
			}
			break;

		case 4:
			{
				// Returns to step 3 until every drawn unit has a book. For example, ten units loop
				// steps 3 and 4 ten times before the hand-down motion.
				if( false == m_GachaParamEureka.characterAnim.isPlaying )
				{
					if( m_EurekaBookCount < m_GetUnits.Length )
					{
						m_EurekaStep = 3;
					}
					else
					{
						m_EurekaStep = 5;
                        m_EurekaTime = 0f;

                        m_GachaParamEureka.characterAnim.Play("RareGacha_handdown");
					}
				}
			}
			break;

        case 5:
            {
                // After the hand-down motion, the move motion starts and the timer restarts.
                if (!m_GachaParamEureka.characterAnim.isPlaying)
                {
                    m_GachaParamEureka.characterAnim.Play("RareGacha_move_01");
                    m_EurekaTime = 0f;
                    m_EurekaStep = 6;
                }
            }
            break;

		case 6:
			{
				// After one second, the first m_GetUnits.Length books play their upper motion;
				// null books are skipped.
				m_EurekaTime	+= Time.deltaTime;
				
				if( 1.0f < m_EurekaTime )
				{
					for( int iCount = 0; iCount < m_GetUnits.Length; ++iCount )
					{
						BookObjEureka	bookObj	= m_GachaParamEureka.books[iCount];
						if (null != bookObj)
						{
							bookObj.PlayUpper();
						}
					}
					
					m_EurekaTime	= 0f;

					m_EurekaStep	= 7;
				}
			}
			break;

		case 7:
			{
				// A second later, the shine effect starts.
				m_EurekaTime	+= Time.deltaTime;
				
				if( 1.0f < m_EurekaTime )
				{
					m_GachaParamEureka.shineEffect.Play();
					
					m_EurekaTime	= 0f;
					m_EurekaStep	= 8;
				}
			}
			break;

		case 8:
			{
				// After another second and once the character is idle, RARE starts the white
				// screen mask and other productions fade to white.
				m_EurekaTime	+= Time.deltaTime;

				// エフェクトが出るまで
				if( 1.0f < m_EurekaTime )
				{
					if( false == m_GachaParamEureka.characterAnim.isPlaying )
					{
						SoundManager	soundMgr	= Singleton<SoundManager>.Instance;
						if ((null != soundMgr))
						{
							soundMgr.PlaySE( SoundManager.SEID.SEIDGetTreasure );
						}

						if( E_GACHA_PRODUCTION.RARE == m_GachaProduction )
						{
							m_ScreenMask.animation.Play( "screenMask_w_in" );
						}
						else if ((null != residentMgr)) residentMgr.FadeOutColor( 0.5f, Color.white );

						m_EurekaStep = 9;
					}
				}
			}
			break;

		case 9:
			{
				bool	flag	= false;
				// RARE waits for the mask animation and other productions wait for the fade. Then
				// the effects and character stop and the performance reports that it has ended.
				if( E_GACHA_PRODUCTION.RARE == m_GachaProduction )
				{
					Animation		anim	= ( null != m_ScreenMask )? m_ScreenMask.animation : null;
					flag					= ( null != anim ) && anim.isPlaying;
				}
				else
				{
					flag	= ( null != residentMgr ) && !residentMgr.isEffectEnd;
				}

				if( false == flag )
				{
					MMHeaderController.SetVisible_TitleBG( false );
					m_GachaParamEureka.shineEffect.Stop();
					m_GachaParamEureka.shineEffect.Clear();
					m_GachaParamEureka.characterAnim.Stop();
				
					result	= false;
				}
			}
			break;
		}
		return result;
	}

    private BitFlag GetUnitUnlockFlag()
    {
        // Copies the unlock bits byte by byte into a new flag of the same total size, so later
        // unlocks do not change this snapshot. The source must hold at least flags.bytes.Length
        // bytes.
        BitFlag	flags	= new BitFlag(SaveDataManager.m_UnitUnlockFlag.bytesTotal, false);
        
        for (int iByte = 0; iByte < flags.bytes.Length; ++iByte)
        {
            flags.bytes[iByte] = SaveDataManager.m_UnitUnlockFlag.bytes[iByte];
        }

        return flags;
    }
}
