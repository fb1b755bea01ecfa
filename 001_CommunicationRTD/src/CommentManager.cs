/*
 * Shows a guide character's speech bubble during a quest. Each text comes from the quest's talk
 * data, may start with a numeric header that picks the speaking character and the bubble side, is
 * typed out one character at a time, and is then closed after a pause. The Action_* methods are
 * called at game events. Each one walks a priority list of candidate messages through PlayMessage
 * and stops at the first one accepted. PlayMessage and Play share PrevMessage so the same message
 * is not repeated, and Play starts a display by setting ActionMessage. Update runs ActionMessage
 * every frame, and each stage swaps in the next: setup, short wait, typing, pause, close
 * animation, deactivate, idle.
 */
using UnityEngine;

public sealed class CommentManager : Singleton<CommentManager>
{
    //ガイドデータ取得失敗時のデフォルトID
    private const int DEFAULT_GUIDE_ID = 10000;

    /// <summary>
    /// Each member's integer value is its index in MessageList, so members must stay in front of
    /// ALL and every one needs a matching line in SetMessageList.
    /// </summary>
    public enum Message_Name
    {
        QUEST_START1,               //クエスト開始メッセージ1
        QUEST_START2,               //クエスト開始メッセージ2
        QUEST_START3,               //クエスト開始メッセージ3

        MOVE_SOUL_5,                //歩数から移動する時(SOUL5以下)
        MOVE_SOUL_3,                //歩数から移動する時(SOUL3以下)
        MOVE_SOUL_0,                //歩数から移動する時(SOUL0以下)
        MOVE_NONE_EVENT_MOVE,       //歩数から移動する時(６回以上移動した場合) ※優先度は任意）
        MOVE_BOSS_5,                //歩数から移動する時(５回以上ボスを倒したとき)
        MOVE_DRAGON_5,              //歩数から移動する時(ドラゴン討伐時)

        BATTLE_START_NORMAL1,
        BATTLE_START_NORMAL2,
        BATTLE_START_NORMAL3,
        BATTLE_START_NORMAL4,
        BATTLE_START_NORMAL5,
        BATTLE_START_SOUL5,         //戦闘開始ソウル5
        BATTLE_START_LIFE50,        //戦闘開始HP50%以下
        BATTLE_START_DEATH,         //戦闘開始(デスキャップ)
        BATTLE_START_BOSS,          //戦闘開始(ボス)
        BATTLE_START_DRAGON,        //戦闘開始(ドラゴン)
        BATTLE_START_LASTBOSS1,     //戦闘開始(真ラストボス1)
        BATTLE_START_LASTBOSS2,     //戦闘開始(真ラストボス2)
        BATTLE_START_LASTBOSS3,     //戦闘開始(真ラストボス3)
        BATTLE_START_TREASURE,      //戦闘開始(宝箱)
        BATTLE_DAMAGE30,            //戦闘中ダメージ30%以上
        BATTLE_SOUL3,               //戦闘中ソウル3以下
        BATTLE_GAMEOVER1,           //ゲームオーバー1
        BATTLE_GAMEOVER2,           //ゲームオーバー2
        BATTLE_GAMEOVER3,           //ゲームオーバー3
        BATTLE_CONTINUE1,           //ゲームオーバーコンティニュー1
        BATTLE_CONTINUE2,           //ゲームオーバーコンティニュー2
        BATTLE_CONTINUE3,           //ゲームオーバーコンティニュー3
        BATTLE_FINISH_NORMAL1,      //戦闘終了
        BATTLE_FINISH_NORMAL2,      //戦闘終了
        BATTLE_FINISH_NORMAL3,      //戦闘終了
        BATTLE_FINISH_LIFE50,       //戦闘終了HP50%以下
        BATTLE_FINISH_SOUL5,        //戦闘終了ソウル5以下
        BATTLE_FINISH_BOSS1,        //戦闘終了ボス1
        BATTLE_FINISH_BOSS2,        //戦闘終了ボス2
        BATTLE_FINISH_BOSS3,        //戦闘終了ボス3
        BATTLE_FINISH_BOSS4,        //戦闘終了ボス4
        BATTLE_FINISH_TREASURE,     //戦闘終了(宝箱)
        BATTLE_FINISH_DESTROY_5,
        BATTLE_FINISH_DESTROY_10,
        BATTLE_FINISH_DESTROY_15,
        BATTLE_FINISH_DESTROY_20,
        BATTLE_FINISH_DESTROY_25,
        BATTLE_FINISH_DESTROY_30,
        BATTLE_FINISH_DESTROY_35,
        BATTLE_FINISH_DESTROY_40,
        BATTLE_FINISH_DESTROY_45,
        BATTLE_FINISH_DESTROY_50,

        FREE01,                     //撃破以外の移動   
        FREE02,                     //撃破以外の移動   
        FREE03,                     //撃破以外の移動   
        FREE04,                     //撃破以外の移動   ★忍者チュートリアル
        FREE05,                     //撃破以外の移動   
        FREE06,                     //撃破以外の移動   
        FREE07,                     //撃破以外の移動   ★報酬チュートリアル
        FREE08,                     //撃破以外の移動   
        FREE09,                     //撃破以外の移動   
        FREE10,                     //撃破以外の移動   

        GHOST_EVENT_01,             //特定イベント発生時戦闘開始（バンシー）
        GHOST_EVENT_02,             //特定イベント発生時戦闘終了（バンシー）
        GHOST_EVENT_03,             //特定イベント発生時マップ移動（バンシー）

        BOSS_ATTACK_01,             //ボスの攻撃時
        BOSS_ATTACK_02,
        BOSS_ATTACK_03,

        DistanceEvent_1,
        DistanceEvent_3,
        DistanceEvent_6,
        DistanceEvent_9,
        DistanceEvent_12,
        DistanceEvent_15,
        DistanceEvent_18,
        DistanceEvent_21,
        DistanceEvent_24,
        DistanceEvent_27,
        DistanceEvent_30,
        DistanceEvent_33,

        EnemyLogic_Quick,
        EnemyLogic_Delay,
        EnemyLogic_DelayAttack,
        EnemyLogic_SoulDown,
        EnemyLogic_PowupByLife,
        EnemyLogic_Deadly,
        EnemyLogic_Curse,
        EnemyLogic_GuardCombo,
        EnemyLogic_Invisible,
        EnemyLogic_Reflect,

        LAST_QUEST_MSG_1,
        LAST_QUEST_MSG_2,
        LAST_QUEST_MSG_3,
        LAST_QUEST_MSG_4,
        LAST_QUEST_MSG_5,
        LAST_QUEST_MSG_6,
        LAST_QUEST_MSG_7,
        LAST_QUEST_MSG_8,

        EnemyLogic_ShuffleSoulDown,

        //クラッシュフィーバー
        FIELD_CRASH_1_START,
        FIELD_CRASH_1_SUCCESS,
        FIELD_CRASH_1_FAILD,
        FIELD_CRASH_2_START,
        FIELD_CRASH_2_SUCCESS,
        FIELD_CRASH_2_FAILD,
        FIELD_CRASH_3_START,
        FIELD_CRASH_3_SUCCESS,
        FIELD_CRASH_3_FAILD,
        BOSSRUSH_START_01,
        BOSSRUSH_ATTACK_01_A,
        BOSSRUSH_ATTACK_01_B,
        BOSSRUSH_ATTACK_01_C,
        BOSSRUSH_FINISH_01,
        BOSSRUSH_START_02,
        BOSSRUSH_ATTACK_02_A,
        BOSSRUSH_ATTACK_02_B,
        BOSSRUSH_ATTACK_02_C,
        BOSSRUSH_FINISH_02,
        FIELD_CRASH_4_START,
        FIELD_CRASH_4_SUCCESS,
        FIELD_CRASH_4_FAILD,
        FIELD_CRASH_5_START,
        FIELD_CRASH_5_SUCCESS,
        FIELD_CRASH_5_FAILD,


        /// <summary>
        /// ALL is never a message. Its value equals the number of members before it, so it sizes
        /// MessageList. It is also PrevMessage's starting value, so the first message played is
        /// never treated as a repeat.
        /// </summary>
        ALL
    };

    public const int MaxComment = 21;
    public const float FadeTime = 2.0f;
    /// <summary>
    /// Seconds between typed characters in ShowText. The timer is reset to this value rather than
    /// reduced by it, so at most one character appears per frame. At 30 frames a second, typing
    /// therefore runs at about 30 characters a second.
    /// </summary>
    public const float CountTime = 0.01f;

    public GameObject CommentObjects;
    public Animation AnimationObject;
    public UILabel CommentText;
    public UILabel CommentText2;
    public UISprite CharacterIcon;

    /// <summary>
    /// Init replaces this with the current quest's talk data. SetMessageList copies its message
    /// fields into MessageList, so later changes to this object's fields are not seen until
    /// SetMessageList runs again.
    /// </summary>
    public MasterDataRTD.UnitTalkMaster TalkMaster = new MasterDataRTD.UnitTalkMaster();

    /// <summary>
    /// Text being typed, set by Play after any header is removed. A '*' in it marks a break where
    /// ShowText pauses and starts a new segment.
    /// </summary>
    public string SelectMessage;

    /// <summary>
    /// Countdown to the next typed character. SetUp and each typing step reset it to CountTime.
    /// </summary>
    private float time = 0;

    /// <summary>
    /// startcount is the index where the current segment begins, and count is how many characters
    /// of that segment are shown, so count + startcount is the next character to read. TotalCount
    /// counts the '*' breaks passed since SetUp.
    /// </summary>
    private int startcount;
    private int count = 1;
    private int TotalCount = 0;

    public Transform CommentWindow1;
    public Transform CommentWindow2;
    public UISprite CharacterIcon2;

    /// <summary>
    /// Label that ShowText writes into: CommentText after Init, then the left or right label that
    /// Play chooses from the character's message type.
    /// </summary>
    public UILabel m_Comment;

    [SerializeField]
    private SpGuidIcon m_SpGuid;
    [SerializeField]
    private UISlicedSprite m_MsgFrame_L;
    [SerializeField]
    private UISlicedSprite m_MsgFrame_R;
    [SerializeField]
    private UILabel m_MsgLabel_L;
    [SerializeField]
    private UILabel m_MsgLabel_R;
    /// <summary>
    /// While set, Play ignores calls whose b_event is false. CloseText clears it when a display
    /// ends.
    /// </summary>
    private bool mb_Event;

    /// <summary>
    /// Last message handed to Play; PlayMessage and Play skip a repeat of it unless forced.
    /// PlayDeadlyMessage overwrites it with a different member to block that one.
    /// </summary>
    private Message_Name PrevMessage = Message_Name.ALL;

    /// <summary>
    /// Text for each message, indexed by its Message_Name value. An entry equal to string.Empty
    /// means the event has no line in this quest, and PlayMessage refuses it.
    /// </summary>
    public string[] MessageList;

    /// <summary>
    /// Index 0 holds the open animation and index 1 the close animation. Play swaps both names by
    /// bubble side, and SetUp and CloseText play whichever pair is current.
    /// </summary>
    public string[] m_AnimationName = new string[2];

    /// <summary>
    /// Per-frame step run by Update. The display is a chain of stages, and each stage replaces this
    /// delegate with the next one, so assigning it cancels whatever stage was running. The empty
    /// delegate means idle.
    /// </summary>
    public System.Action ActionMessage = delegate { };

    /// <summary>
    /// Drops the references and sets the idle delegate so Update does nothing. Init has to run
    /// again before any message can play, because Play and PlayMessage index MessageList.
    /// </summary>
    public void UnLoad()
    {
        CommentObjects = null;
        AnimationObject = null;
        CommentText = null;
        TalkMaster = null;
        MessageList = null;

        ActionMessage = delegate { };
    }

    /// <summary>
    /// メッセージリストをセット.
    /// </summary>
    public void SetMessageList()
    {
        // Sizes the table by ALL and fills it in enum order from message_00 upward, so
        // QUEST_START1 gets message_00 and FIELD_CRASH_5_FAILD gets message_122. A slot without a
        // line here stays null, and PlayMessage's empty check compares only against string.Empty.
        MessageList = new string[(int)Message_Name.ALL];
        MessageList[(int)Message_Name.QUEST_START1] = TalkMaster.message_00;
        MessageList[(int)Message_Name.QUEST_START2] = TalkMaster.message_01;
        MessageList[(int)Message_Name.QUEST_START3] = TalkMaster.message_02;
        MessageList[(int)Message_Name.MOVE_SOUL_5] = TalkMaster.message_03;
        MessageList[(int)Message_Name.MOVE_SOUL_3] = TalkMaster.message_04;
        MessageList[(int)Message_Name.MOVE_SOUL_0] = TalkMaster.message_05;
        MessageList[(int)Message_Name.MOVE_NONE_EVENT_MOVE] = TalkMaster.message_06;
        MessageList[(int)Message_Name.MOVE_BOSS_5] = TalkMaster.message_07;
        MessageList[(int)Message_Name.MOVE_DRAGON_5] = TalkMaster.message_08;
        MessageList[(int)Message_Name.BATTLE_START_NORMAL1] = TalkMaster.message_09;
        MessageList[(int)Message_Name.BATTLE_START_NORMAL2] = TalkMaster.message_10;
        MessageList[(int)Message_Name.BATTLE_START_NORMAL3] = TalkMaster.message_11;
        MessageList[(int)Message_Name.BATTLE_START_NORMAL4] = TalkMaster.message_12;
        MessageList[(int)Message_Name.BATTLE_START_NORMAL5] = TalkMaster.message_13;
        MessageList[(int)Message_Name.BATTLE_START_SOUL5] = TalkMaster.message_14;
        MessageList[(int)Message_Name.BATTLE_START_LIFE50] = TalkMaster.message_15;
        MessageList[(int)Message_Name.BATTLE_START_DEATH] = TalkMaster.message_16;
        MessageList[(int)Message_Name.BATTLE_START_BOSS] = TalkMaster.message_17;
        MessageList[(int)Message_Name.BATTLE_START_DRAGON] = TalkMaster.message_18;
        MessageList[(int)Message_Name.BATTLE_START_LASTBOSS1] = TalkMaster.message_19;
        MessageList[(int)Message_Name.BATTLE_START_LASTBOSS2] = TalkMaster.message_20;
        MessageList[(int)Message_Name.BATTLE_START_LASTBOSS3] = TalkMaster.message_21;
        MessageList[(int)Message_Name.BATTLE_START_TREASURE] = TalkMaster.message_22;
        MessageList[(int)Message_Name.BATTLE_DAMAGE30] = TalkMaster.message_23;
        MessageList[(int)Message_Name.BATTLE_SOUL3] = TalkMaster.message_24;
        MessageList[(int)Message_Name.BATTLE_GAMEOVER1] = TalkMaster.message_25;
        MessageList[(int)Message_Name.BATTLE_GAMEOVER2] = TalkMaster.message_26;
        MessageList[(int)Message_Name.BATTLE_GAMEOVER3] = TalkMaster.message_27;
        MessageList[(int)Message_Name.BATTLE_CONTINUE1] = TalkMaster.message_28;
        MessageList[(int)Message_Name.BATTLE_CONTINUE2] = TalkMaster.message_29;
        MessageList[(int)Message_Name.BATTLE_CONTINUE3] = TalkMaster.message_30;
        MessageList[(int)Message_Name.BATTLE_FINISH_NORMAL1] = TalkMaster.message_31;
        MessageList[(int)Message_Name.BATTLE_FINISH_NORMAL2] = TalkMaster.message_32;
        MessageList[(int)Message_Name.BATTLE_FINISH_NORMAL3] = TalkMaster.message_33;
        MessageList[(int)Message_Name.BATTLE_FINISH_LIFE50] = TalkMaster.message_34;
        MessageList[(int)Message_Name.BATTLE_FINISH_SOUL5] = TalkMaster.message_35;
        MessageList[(int)Message_Name.BATTLE_FINISH_BOSS1] = TalkMaster.message_36;
        MessageList[(int)Message_Name.BATTLE_FINISH_BOSS2] = TalkMaster.message_37;
        MessageList[(int)Message_Name.BATTLE_FINISH_BOSS3] = TalkMaster.message_38;
        MessageList[(int)Message_Name.BATTLE_FINISH_BOSS4] = TalkMaster.message_39;
        MessageList[(int)Message_Name.BATTLE_FINISH_TREASURE] = TalkMaster.message_40;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_5] = TalkMaster.message_41;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_10] = TalkMaster.message_42;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_15] = TalkMaster.message_43;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_20] = TalkMaster.message_44;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_25] = TalkMaster.message_45;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_30] = TalkMaster.message_46;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_35] = TalkMaster.message_47;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_40] = TalkMaster.message_48;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_45] = TalkMaster.message_49;
        MessageList[(int)Message_Name.BATTLE_FINISH_DESTROY_50] = TalkMaster.message_50;
        MessageList[(int)Message_Name.FREE01] = TalkMaster.message_51;
        MessageList[(int)Message_Name.FREE02] = TalkMaster.message_52;
        MessageList[(int)Message_Name.FREE03] = TalkMaster.message_53;
        MessageList[(int)Message_Name.FREE04] = TalkMaster.message_54;
        MessageList[(int)Message_Name.FREE05] = TalkMaster.message_55;
        MessageList[(int)Message_Name.FREE06] = TalkMaster.message_56;
        MessageList[(int)Message_Name.FREE07] = TalkMaster.message_57;
        MessageList[(int)Message_Name.FREE08] = TalkMaster.message_58;
        MessageList[(int)Message_Name.FREE09] = TalkMaster.message_59;
        MessageList[(int)Message_Name.FREE10] = TalkMaster.message_60;
        MessageList[(int)Message_Name.GHOST_EVENT_01] = TalkMaster.message_61;
        MessageList[(int)Message_Name.GHOST_EVENT_02] = TalkMaster.message_62;
        MessageList[(int)Message_Name.GHOST_EVENT_03] = TalkMaster.message_63;
        MessageList[(int)Message_Name.BOSS_ATTACK_01] = TalkMaster.message_64;
        MessageList[(int)Message_Name.BOSS_ATTACK_02] = TalkMaster.message_65;
        MessageList[(int)Message_Name.BOSS_ATTACK_03] = TalkMaster.message_66;
        MessageList[(int)Message_Name.DistanceEvent_1] = TalkMaster.message_67;
        MessageList[(int)Message_Name.DistanceEvent_3] = TalkMaster.message_68;
        MessageList[(int)Message_Name.DistanceEvent_6] = TalkMaster.message_69;
        MessageList[(int)Message_Name.DistanceEvent_9] = TalkMaster.message_70;
        MessageList[(int)Message_Name.DistanceEvent_12] = TalkMaster.message_71;
        MessageList[(int)Message_Name.DistanceEvent_15] = TalkMaster.message_72;
        MessageList[(int)Message_Name.DistanceEvent_18] = TalkMaster.message_73;
        MessageList[(int)Message_Name.DistanceEvent_21] = TalkMaster.message_74;
        MessageList[(int)Message_Name.DistanceEvent_24] = TalkMaster.message_75;
        MessageList[(int)Message_Name.DistanceEvent_27] = TalkMaster.message_76;
        MessageList[(int)Message_Name.DistanceEvent_30] = TalkMaster.message_77;
        MessageList[(int)Message_Name.DistanceEvent_33] = TalkMaster.message_78;
        MessageList[(int)Message_Name.EnemyLogic_Quick] = TalkMaster.message_79;
        MessageList[(int)Message_Name.EnemyLogic_Delay] = TalkMaster.message_80;
        MessageList[(int)Message_Name.EnemyLogic_DelayAttack] = TalkMaster.message_81;
        MessageList[(int)Message_Name.EnemyLogic_SoulDown] = TalkMaster.message_82;
        MessageList[(int)Message_Name.EnemyLogic_PowupByLife] = TalkMaster.message_83;
        MessageList[(int)Message_Name.EnemyLogic_Deadly] = TalkMaster.message_84;
        MessageList[(int)Message_Name.EnemyLogic_Curse] = TalkMaster.message_85;
        MessageList[(int)Message_Name.EnemyLogic_GuardCombo] = TalkMaster.message_86;
        MessageList[(int)Message_Name.EnemyLogic_Invisible] = TalkMaster.message_87;
        MessageList[(int)Message_Name.EnemyLogic_Reflect] = TalkMaster.message_88;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_1] = TalkMaster.message_89;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_2] = TalkMaster.message_90;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_3] = TalkMaster.message_91;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_4] = TalkMaster.message_92;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_5] = TalkMaster.message_93;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_6] = TalkMaster.message_94;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_7] = TalkMaster.message_95;
        MessageList[(int)Message_Name.LAST_QUEST_MSG_8] = TalkMaster.message_96;
        MessageList[(int)Message_Name.EnemyLogic_ShuffleSoulDown] = TalkMaster.message_97;
        MessageList[(int)Message_Name.FIELD_CRASH_1_START] = TalkMaster.message_98;
        MessageList[(int)Message_Name.FIELD_CRASH_1_SUCCESS] = TalkMaster.message_99;
        MessageList[(int)Message_Name.FIELD_CRASH_1_FAILD] = TalkMaster.message_100;
        MessageList[(int)Message_Name.FIELD_CRASH_2_START] = TalkMaster.message_101;
        MessageList[(int)Message_Name.FIELD_CRASH_2_SUCCESS] = TalkMaster.message_102;
        MessageList[(int)Message_Name.FIELD_CRASH_2_FAILD] = TalkMaster.message_103;
        MessageList[(int)Message_Name.FIELD_CRASH_3_START] = TalkMaster.message_104;
        MessageList[(int)Message_Name.FIELD_CRASH_3_SUCCESS] = TalkMaster.message_105;
        MessageList[(int)Message_Name.FIELD_CRASH_3_FAILD] = TalkMaster.message_106;
        MessageList[(int)Message_Name.BOSSRUSH_START_01] = TalkMaster.message_107;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_01_A] = TalkMaster.message_108;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_01_B] = TalkMaster.message_109;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_01_C] = TalkMaster.message_110;
        MessageList[(int)Message_Name.BOSSRUSH_FINISH_01] = TalkMaster.message_111;
        MessageList[(int)Message_Name.BOSSRUSH_START_02] = TalkMaster.message_112;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_02_A] = TalkMaster.message_113;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_02_B] = TalkMaster.message_114;
        MessageList[(int)Message_Name.BOSSRUSH_ATTACK_02_C] = TalkMaster.message_115;
        MessageList[(int)Message_Name.BOSSRUSH_FINISH_02] = TalkMaster.message_116;
        MessageList[(int)Message_Name.FIELD_CRASH_4_START] = TalkMaster.message_117;
        MessageList[(int)Message_Name.FIELD_CRASH_4_SUCCESS] = TalkMaster.message_118;
        MessageList[(int)Message_Name.FIELD_CRASH_4_FAILD] = TalkMaster.message_119;
        MessageList[(int)Message_Name.FIELD_CRASH_5_START] = TalkMaster.message_120;
        MessageList[(int)Message_Name.FIELD_CRASH_5_SUCCESS] = TalkMaster.message_121;
        MessageList[(int)Message_Name.FIELD_CRASH_5_FAILD] = TalkMaster.message_122;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {

        // Default open and close animations; Play replaces them for each message.
        m_AnimationName[0] = "comment_in";
        m_AnimationName[1] = "comment_out";
        m_Comment = CommentText;

        // The talk data is loaded per quest, so a message's text depends on the quest that is
        // current when Init runs.
        string QuestID = ClientData.LD_GetCurrentQuestID().ToString();

        MasterDataRTD.LevelDataMaster rLevelDataMaster = SaveDataManager.LoadLevelDataMasterDB(QuestID);
        TalkMaster = rLevelDataMaster.unit_talk_master;

        // TalkMaster is passed by ref, so the guide icon can replace the field. This call comes
        // before SetMessageList so the table is built from the final object.
        m_SpGuid.Init(ref TalkMaster);

        SetMessageList();
        m_Comment.text = string.Empty;
        // Plays the close animation so the window starts hidden; SetUp later plays the open one.
        AnimationObject.Play(m_AnimationName[1]);
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Drives the whole display: nothing is typed or closed unless ActionMessage holds a stage.
        ActionMessage();
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void SetUp()
    {
        // Runs once, as the delegate Play sets, on the first frame after Play. It resets the
        // typing counters and the label, plays the open animation, and then waits 0.3 s before
        // handing over to ShowText.
        CommentObjects.SetActiveRecursively(true);
        time = CountTime;
        count = 0;
        startcount = 0;
        TotalCount = 0;
        m_Comment.text = string.Empty;
        AnimationObject.Play(m_AnimationName[0]);

        // nextTime is captured by the lambda, so each SetUp gets its own countdown. At 60 frames a
        // second it runs out after about 18 frames.
        const float wait = 0.3f;
        float nextTime = wait; // max sec.

        ActionMessage = () =>
        {
            nextTime -= Time.deltaTime;
            if (nextTime < 0)
            {
                ActionMessage = ShowText;
            }
        };
    }

    /// <summary>
    /// 文字表示
    /// </summary>
    public void ShowText()
    {
        // Runs every frame while typing. Once count + startcount reaches the text length, it hands
        // over to CloseText, so an empty SelectMessage closes at once without typing anything.
        if (count + startcount >= SelectMessage.Length)
        {
            CloseText();
            return;
        }

        time -= Time.deltaTime;

        if (time < 0)
        {
            // Reads the next character. Other characters extend the shown text, which always
            // starts at startcount, so a new segment replaces the previous one on the label rather
            // than adding to it.
            string aaa = SelectMessage.Substring(count + startcount, 1);

            int ret = aaa.CompareTo("*");
            if (ret == 0)  //改行チェック
            {
                // Example for "AB*CD": after 'A' and 'B' are shown, count is 2. The '*' at index 2
                // sets startcount to 3 and count to 1, and after the pause the next step shows
                // Substring(3, 2), "CD".
                startcount = (count + startcount) + 1;
                count = 1;
                TotalCount += 1;

                const float wait = 1.5f;
                float nextTime = wait; // max sec.
                // The pause replaces ActionMessage, so ShowText is not called until the pause
                // ends. It then resumes from the saved counters.
                ActionMessage = () =>
                {
                    nextTime -= Time.deltaTime;
                    if (nextTime < 0)
                    {
                        ActionMessage = ShowText;
                    }
                };
            }
            else
            {
                // Example: with startcount 0 and count 2, the label shows the first three
                // characters and count becomes 3.
                m_Comment.text = SelectMessage.Substring(startcount, count + 1);

                count += 1;
            }
            time = CountTime;
        }

    }

    /// <summary>
    /// コメント削除用
    /// </summary>
    public void CloseText()
    {
        // Holds the finished text for 1.5 s, plays the close animation, waits for it to stop, and
        // deactivates the window. It then leaves an empty delegate so Update idles until the next
        // Play.
        const float wait = 1.5f;
        float nextTime = wait; // max sec.

        ActionMessage = () =>
        {
            nextTime -= Time.deltaTime;
            if (nextTime < 0)
            {
                AnimationObject.Play(m_AnimationName[1]);
                ActionMessage = () =>
                {
                    // Polled every frame; the window is hidden only once the close animation has
                    // finished playing.
                    if (!AnimationObject.isPlaying)
                    {
                        CommentObjects.SetActiveRecursively(false);
                        ActionMessage = () =>
                        {

                        };
                    }
                };

            }
        };

        if (mb_Event)
        {
            mb_Event = false;
        }
    }

    //ここの関数は直接使うより、タイプ別に使う関数を用意して使うのがベター

    /// <summary>
    /// メッセージ表示（直接呼び出して使わないように．．．）
    /// </summary>
    /// <param name="message">表示するメッセージ名</param>
    /// <param name="playForce">前回のメッセージと同じメッセージを強制的に表示するか</param>
    /// <param name="b_event">特定カットインを表示するかどうかのフラグ</param>
    public void Play(Message_Name message, bool playForce, bool b_event = false)
    {
        // These guards run before anything is changed, so a rejected call leaves the current
        // display, PrevMessage and the bubble side untouched.
        if (mb_Event && !b_event)
        {
            return;
        }

        // Guide messages switched off in save data, or a new tutorial quest, suppress every
        // message whatever the flags passed in.
        if (!SaveDataManager.m_GUIDE)
        {
            return;
        }

        if (ClientData.IsNewTutorialQuest())
        {
            return;
        }

        // 前と同じメッセージならリターン
        if (!playForce && message == PrevMessage)
        {
            return;
        }

        // Throws if MessageList was never filled, so Init must have run first.
        string msg = MessageList[(int)message];

        int type = 0;

        // Text may start with a header such as "{k:3}". Splitting "{k:3}Hello" on the three
        // characters with empty pieces removed gives ["k", "3", "Hello"], and the second piece is
        // the character type.
        string[] array = new string[] { "{", ":", "}" };
        string[] result = msg.Split(array, System.StringSplitOptions.RemoveEmptyEntries);

        // Any '{', ':' or '}' in the text after the header splits it again, and only the first of
        // those pieces is kept as SelectMessage.
        if (result != null && result.Length > 1 && int.TryParse(result[1], out type))
        {
            // A header with no text after it leaves no result[2], so the text is empty. Both
            // pieces come straight from the level data.
            SelectMessage = result.Length > 2 ? result[2] : string.Empty;
        }
        else
        {
            // Without a numeric second piece, type falls back to 0. Plain "Hello" gives one piece,
            // which is used as is. Text such as "a:b" gives two pieces whose second is not a
            // number, so the whole original string is shown, separators included.
            type = 0;
            if (result.Length == 0) SelectMessage = string.Empty;
            else if (result.Length == 1) SelectMessage = result[0];
            else SelectMessage = msg;
        }

        // The parsed type picks the guide character, and that character's message type then
        // decides which side the bubble uses.
        m_SpGuid.SetGuidChara(type);

        // Types 0 and 2 use the right frame and label with the enemy animations; 1 and 3 use the
        // left frame and label with the default ones. Any other value changes nothing here, so the
        // previous message's side and animations stay in effect.
        switch (m_SpGuid.GetMsgType())
        {
            case 0:
            case 2:
                m_AnimationName[0] = "comment_in_enemy";
                m_AnimationName[1] = "comment_out_enemy";
                m_MsgFrame_L.enabled = false;
                m_MsgFrame_R.enabled = true;
                m_MsgLabel_L.enabled = false;
                m_MsgLabel_R.enabled = true;
                m_Comment = m_MsgLabel_R;
                break;
            case 1:
            case 3:
                m_AnimationName[0] = "comment_in";
                m_AnimationName[1] = "comment_out";
                m_MsgFrame_L.enabled = true;
                m_MsgFrame_R.enabled = false;
                m_MsgLabel_L.enabled = true;
                m_MsgLabel_R.enabled = false;
                m_Comment = m_MsgLabel_L;
                break;
        }

        // The display starts on the next Update through SetUp. SelectMessage is already replaced,
        // so a later Play in the same frame wins and the earlier text is never shown.
        ActionMessage = SetUp;
        PrevMessage = message;
    }

    /// <summary>
    /// 特定クエスト開始時
    /// </summary>
    public void Action_QuestStart()
    {
        // Quest 60000 first tries GHOST_EVENT_03; if that is refused, it falls through to the
        // normal random opening.
        if (ClientData.m_SelectedQuest.id == 60000)
        {
            if (PlayMessage(Message_Name.GHOST_EVENT_03))
            {
                return;
            }
        }

        // Random.Range with int bounds excludes the upper bound, so each of the three openings has
        // an equal chance. A refused pick plays nothing, with no retry.
        switch (Random.Range(0, 3))
        {
            case 0:
                PlayMessage(Message_Name.QUEST_START1);
                break;
            case 1:
                PlayMessage(Message_Name.QUEST_START2);
                break;
            case 2:
                PlayMessage(Message_Name.QUEST_START3);
                break;
        }
    }

    /// <summary>
    /// 歩数イベントの演出前
    /// </summary>
    public void Action_MoveDistance()
    {
        // Only the exact values listed have a line; any other value, such as 2 or 34, plays
        // nothing.
        int dist = Singleton<LevelPanelManager>.Instance.GetCenterY();
        switch (dist)
        {
            case 1:
                PlayMessage(Message_Name.DistanceEvent_1);
                break;
            case 3:
                PlayMessage(Message_Name.DistanceEvent_3);
                break;
            case 6:
                PlayMessage(Message_Name.DistanceEvent_6);
                break;
            case 9:
                PlayMessage(Message_Name.DistanceEvent_9);
                break;
            case 12:
                PlayMessage(Message_Name.DistanceEvent_12);
                break;
            case 15:
                PlayMessage(Message_Name.DistanceEvent_15);
                break;
            case 18:
                PlayMessage(Message_Name.DistanceEvent_18);
                break;
            case 21:
                PlayMessage(Message_Name.DistanceEvent_21);
                break;
            case 24:
                PlayMessage(Message_Name.DistanceEvent_24);
                break;
            case 27:
                PlayMessage(Message_Name.DistanceEvent_27);
                break;
            case 30:
                PlayMessage(Message_Name.DistanceEvent_30);
                break;
            case 33:
                PlayMessage(Message_Name.DistanceEvent_33);
                break;
        }
    }

    /// <summary>
    /// 歩数から移動時
    /// </summary>
    public void Action_MovePhase()
    {
        // Runs only when the current panel has no enemy. Checks go from highest priority down, and
        // each returns only if its message was accepted, so a refused one falls through to the
        // next check.
        if (!Singleton<LevelPanelManager>.Instance.HasEnemyCurrentPanel())
        {
            // Soul 0 also meets the Soul <= 3 test further down. If MOVE_SOUL_0 is refused,
            // MOVE_SOUL_3 may still play after the boss and move-count checks.
            if (Party.Soul == 0)
            {
                if (PlayMessage(Message_Name.MOVE_SOUL_0))
                {
                    return;
                }
            }

            // A dragon boss within 5 tries its own line first. If that is refused, the general
            // boss line is tried next, because the distance test is repeated below.
            if (ClientData.GetEnemyData(Singleton<LevelCellManager>.Instance.BossID).DragonFlag == 1)
            {
                if (Singleton<LevelPanelManager>.Instance.GetDistanceToBoss() <= 5)
                {
                    if (PlayMessage(Message_Name.MOVE_DRAGON_5))
                    {
                        return;
                    }
                }
            }

            if (Singleton<LevelPanelManager>.Instance.GetDistanceToBoss() <= 5)
            {
                if (PlayMessage(Message_Name.MOVE_BOSS_5))
                {
                    return;
                }
            }

            // hitMoveCount is read twice: 6 or more tries MOVE_NONE_EVENT_MOVE, and 2 or more
            // allows the random free lines at the end.
            if (Singleton<LevelPanelManager>.Instance.hitMoveCount >= 6)
            {
                if (PlayMessage(Message_Name.MOVE_NONE_EVENT_MOVE))
                {
                    return;
                }
            }

            // Example: Soul 4 skips MOVE_SOUL_3 and tries MOVE_SOUL_5, while Soul 3 tries only
            // MOVE_SOUL_3 because of the else.
            if (Party.Soul <= 3)
            {
                if (PlayMessage(Message_Name.MOVE_SOUL_3))
                {
                    return;
                }
            }
            else if (Party.Soul <= 5)
            {
                if (PlayMessage(Message_Name.MOVE_SOUL_5))
                {
                    return;
                }
            }

            // 戦闘に勝利して移動したときのみ発生
            if (Singleton<LevelPanelManager>.Instance.hitMoveCount >= 2)
            {
                // One of ten free lines, each with equal chance. An empty or repeated pick plays
                // nothing for this move.
                switch (Random.Range(0, 10))
                {
                    case 0:
                        PlayMessage(Message_Name.FREE01);
                        break;
                    case 1:
                        PlayMessage(Message_Name.FREE02);
                        break;
                    case 2:
                        PlayMessage(Message_Name.FREE03);
                        break;
                    case 3:
                        PlayMessage(Message_Name.FREE04);
                        break;
                    case 4:
                        PlayMessage(Message_Name.FREE05);
                        break;
                    case 5:
                        PlayMessage(Message_Name.FREE06);
                        break;
                    case 6:
                        PlayMessage(Message_Name.FREE07);
                        break;
                    case 7:
                        PlayMessage(Message_Name.FREE08);
                        break;
                    case 8:
                        PlayMessage(Message_Name.FREE09);
                        break;
                    case 9:
                        PlayMessage(Message_Name.FREE10);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 戦闘開始時
    /// </summary>
    public void Action_BattleStart()
    {
        int logic;
        //ロジック系
        Enemy.AttackPattern[] patterns = Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.GetAttackPatterns();
        if (patterns != null)
        {
            // Patterns are checked in array order, and the first logic line that plays ends the
            // method. FIRST_DEADLY deliberately produces no line at battle start.
            for (int i = 0; i < patterns.Length; i++)
            {
                // Patterns are compared as ints against the enum values. A pattern without a case
                // here is ignored.
                logic = (int)patterns[i];
                switch (logic)
                {
                    case ((int)Enemy.AttackPattern.DOWN_SOUL):
                        if (PlayMessage(Message_Name.EnemyLogic_SoulDown))
                        {
                            return;
                        }
                        break;
                    case ((int)Enemy.AttackPattern.FIRST_DEADLY):
                        break;
                    case ((int)Enemy.AttackPattern.FIRST_CURSE):
                        if (PlayMessage(Message_Name.EnemyLogic_Curse))
                        {
                            return;
                        }
                        break;
                    case ((int)Enemy.AttackPattern.REFLECT):
                        // REFLECT speaks only while the pattern is active, not merely because the
                        // enemy has it.
                        if (Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.IsAttackPatternActive(Enemy.AttackPattern.REFLECT))
                        {
                            if (PlayMessage(Message_Name.EnemyLogic_Reflect))
                            {
                                return;
                            }
                        }
                        break;
                }
            }
        }

        // These fixed enemy IDs come next in precedence. Each plays its line and returns even if
        // the line is refused, so such an enemy never reaches the boss, type or random lines.
        int enemyID = Singleton<BattleManager>.Instance.targetEnemy.EnemyID;

        if (enemyID == 41036)             //特定イベント発生時にだけ使用される!!　バンシー
        {
            PlayMessage(Message_Name.GHOST_EVENT_01);
            return;
        }
        else if (enemyID == 65000)
        {
            PlayMessage(Message_Name.BATTLE_START_LASTBOSS3);
            return;
        }
        else if (enemyID == 40000)
        {
            PlayMessage(Message_Name.BATTLE_START_LASTBOSS2);
            return;
        }
        else if (enemyID == 30000)
        {

            PlayMessage(Message_Name.BATTLE_START_LASTBOSS1);
            return;
        }

        // For a boss, the order is the boss rush start line, then the dragon line, then the
        // general boss line. If all are refused, the method falls through to the checks that apply
        // to every enemy.
        if (Singleton<BattleManager>.Instance.targetEnemy.IsBoss)
        {
            int rushIndex = SaveDataManager.m_GameRestore.m_BossRushIndex;
            if (0 < rushIndex)
            {
                Message_Name[] rushStartMsgCommonIDs = new Message_Name[]{
					Message_Name.BOSSRUSH_START_01,
					Message_Name.BOSSRUSH_START_02
				};
                // rushIndex counts from 1 and is turned into an index into the two start lines,
                // clamped so higher values reuse the last one. For example, 1 picks
                // BOSSRUSH_START_01 and 3 picks BOSSRUSH_START_02.
                int i = rushIndex - 1;
                i = Mathf.Clamp(i, 0, (rushStartMsgCommonIDs.Length - 1));
                if (PlayMessage(rushStartMsgCommonIDs[i]))
                {
                    return;
                }
            }
            if (Singleton<BattleManager>.Instance.targetEnemy.m_EnemyData.DragonFlag == 1)      //ドラゴン君であれば、しゃべる
            {
                if (PlayMessage(Message_Name.BATTLE_START_DRAGON))
                {
                    return;
                }
            }
            if (PlayMessage(Message_Name.BATTLE_START_BOSS))
            {
                return;
            }
        }

        //ボス、ドラゴン以外について
        if (Singleton<BattleManager>.Instance.targetEnemy.Type == (int)Enemy.EnemyType.DeathCap)             //デスキャップであれば、しゃべる
        {
            // This returns whether or not the line was accepted, so this enemy type, like GoldBox
            // below, never gets the life, soul or random lines.
            PlayMessage(Message_Name.BATTLE_START_DEATH);
            return;
        }
        else if (Singleton<BattleManager>.Instance.targetEnemy.Type == (int)Enemy.EnemyType.GoldBox)       //宝箱であれば、しゃべる
        {
            PlayMessage(Message_Name.BATTLE_START_TREASURE);
            return;
        }

        // The test is strictly below half: with MaxLife 1000, Life 499 qualifies and Life 500 does
        // not.
        if (Party.Life < Party.MaxLife * 0.5f)
        {
            if (PlayMessage(Message_Name.BATTLE_START_LIFE50))
            {
                return;
            }
        }
        if (Party.Soul <= 5)
        {
            if (PlayMessage(Message_Name.BATTLE_START_SOUL5))
            {
                return;
            }
        }

        // Last resort: one of five normal lines at random, with no retry if the pick is refused.
        switch (Random.Range(0, 5))
        {
            case 0:
                PlayMessage(Message_Name.BATTLE_START_NORMAL1);
                break;
            case 1:
                PlayMessage(Message_Name.BATTLE_START_NORMAL2);
                break;
            case 2:
                PlayMessage(Message_Name.BATTLE_START_NORMAL3);
                break;
            case 3:
                PlayMessage(Message_Name.BATTLE_START_NORMAL4);
                break;
            case 4:
                PlayMessage(Message_Name.BATTLE_START_NORMAL5);
                break;
        }
    }

    /// <summary>
    /// 戦闘中
    /// </summary>
    public void Action_BattlePhase()
    {
        // Life below 30 percent is tried first; with MaxLife 1000 it needs Life 299 or less. Soul
        // 3 or lower is tried only if that test fails or its line is refused.
        if (Party.Life < Party.MaxLife * 0.3f)
        {
            if (PlayMessage(Message_Name.BATTLE_DAMAGE30))
            {
                return;
            }
        }
        if (Party.Soul <= 3)
        {
            if (PlayMessage(Message_Name.BATTLE_SOUL3))
            {
                return;
            }
        }

    }

    /// <summary>
    /// 攻撃前（最終ターン待ち）
    /// </summary>
    public void Action_EnemyAttackPhaseLast()
    {
        // Each reflect line is forced, so it plays again even if it was the last message. The loop
        // does not stop at a match, and each forced call replaces the pending display.
        Enemy.AttackPattern[] patterns = Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.GetAttackPatterns();
        if (patterns != null)
        {
            for (int i = 0; i < patterns.Length; i++)
            {
                if (!Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.IsAttackPatternActive(patterns[i]))
                {
                    continue;
                }
                Enemy.AttackPattern patt = patterns[i];
                if (patt == Enemy.AttackPattern.REFLECT)
                {
                    PlayMessage(Message_Name.EnemyLogic_Reflect, true);
                }
            }
        }
    }

    /// <summary>
    /// 攻撃前（エネミー終了時）
    /// </summary>
    public void Action_BattleExtendedEnemyPhase()
    {
        Enemy.AttackPattern[] patterns = Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.GetAttackPatterns();
        if (patterns != null)
        {
            for (int i = 0; i < patterns.Length; i++)
            {
                if (!Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.IsAttackPatternActive(patterns[i]))
                {
                    continue;
                }

                // Every active QUICK, DELAY or INVISIBLE pattern forces its line. Each Play
                // replaces the pending text before SetUp runs, so when several are active in one
                // call, the last matching pattern in array order is the one shown.
                switch (patterns[i])
                {
                    case Enemy.AttackPattern.QUICK:
                        PlayMessage(Message_Name.EnemyLogic_Quick, true);
                        break;
                    case Enemy.AttackPattern.DELAY:
                        PlayMessage(Message_Name.EnemyLogic_Delay, true);
                        break;
                    case Enemy.AttackPattern.INVISIBLE:
                        PlayMessage(Message_Name.EnemyLogic_Invisible, true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// ゲームオーバー時
    /// </summary>
    public void Action_GameOver()
    {
        // When MaxLife is 17000 or less, GAMEOVER2 is tried first. Otherwise, or if it is refused,
        // one of the three lines is picked at random.
        if (Party.MaxLife <= 17000)
        {
            if (PlayMessage(Message_Name.BATTLE_GAMEOVER2))
            {
                return;
            }
        }
        switch (Random.Range(0, 3))
        {
            case 0:
                PlayMessage(Message_Name.BATTLE_GAMEOVER1);
                break;
            case 1:
                PlayMessage(Message_Name.BATTLE_GAMEOVER2);
                break;
            case 2:
                PlayMessage(Message_Name.BATTLE_GAMEOVER3);
                break;
        }
    }

    /// <summary>
    /// 動画継続
    /// </summary>
    public void Action_Continue()
    {
        // Equal chance among the three continue lines; a refused pick plays nothing.
        switch (Random.Range(0, 3))
        {
            case 0:
                PlayMessage(Message_Name.BATTLE_CONTINUE1);
                break;
            case 1:
                PlayMessage(Message_Name.BATTLE_CONTINUE2);
                break;
            case 2:
                PlayMessage(Message_Name.BATTLE_CONTINUE3);
                break;
        }
    }

    /// <summary>
    /// 戦闘終了時
    /// </summary>
    public void Action_BattleFinish()
    {
        // Every later check reads the target enemy's fields, so without a target nothing is
        // played.
        if (Singleton<BattleManager>.Instance.targetEnemy == null)
        {
            return;
        }

        // バンシー戦時の終了はそちらを優先してメッセージ再生
        if (Singleton<BattleManager>.Instance.targetEnemy.EnemyID == 41036)
        {
            if (PlayMessage(Message_Name.GHOST_EVENT_02))
            {
                return;
            }
        }
        // This enemy tries BATTLE_FINISH_BOSS4 first and falls through to the remaining checks if
        // it is refused.
        if (Singleton<BattleManager>.Instance.targetEnemy.EnemyID == 65000)
        {
            if (PlayMessage(Message_Name.BATTLE_FINISH_BOSS4))
            {
                return;
            }
        }

        // For a boss, the order is the boss rush finish line, then BOSS1 at Soul 25 or more, then
        // BOSS2 or BOSS3 at random. A refused random pick falls through to the checks that apply
        // to every enemy.
        if (Singleton<BattleManager>.Instance.targetEnemy.IsBoss)
        {
            int rushIndex = SaveDataManager.m_GameRestore.m_BossRushIndex;
            if (0 < rushIndex)
            {
                Message_Name[] rushFinishMsgCommonIDs = new Message_Name[]{
					Message_Name.BOSSRUSH_FINISH_01,
					Message_Name.BOSSRUSH_FINISH_02
				};
                // Same mapping as at battle start: rushIndex 1 gives BOSSRUSH_FINISH_01, and 2 or
                // more gives BOSSRUSH_FINISH_02.
                int i = rushIndex - 1;
                i = Mathf.Clamp(i, 0, (rushFinishMsgCommonIDs.Length - 1));
                if (PlayMessage(rushFinishMsgCommonIDs[i]))
                {
                    return;
                }
            }
            if (Party.Soul >= 25)
            {
                if (PlayMessage(Message_Name.BATTLE_FINISH_BOSS1))
                {
                    return;
                }
            }
            // Equal chance of BOSS2 or BOSS3; if the pick is refused, the other one is not tried.
            switch (Random.Range(0, 2))
            {
                case 0:
                    if (PlayMessage(Message_Name.BATTLE_FINISH_BOSS2))
                    {
                        return;
                    }
                    break;
                case 1:
                    if (PlayMessage(Message_Name.BATTLE_FINISH_BOSS3))
                    {
                        return;
                    }
                    break;
            }
        }

        if (Singleton<BattleManager>.Instance.targetEnemy.Type == (int)Enemy.EnemyType.GoldBox)
        {
            if (PlayMessage(Message_Name.BATTLE_FINISH_TREASURE))
            {
                return;
            }
        }

        // Only an exact total of 5, 10 and so on up to 50 has a line. A count of 12 or 55, for
        // example, skips straight to the life check.
        switch (Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData.KnockDownTotalCount)
        {
            case 5:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_5)) { return; }
                break;
            case 10:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_10)) { return; }
                break;
            case 15:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_15)) { return; }
                break;
            case 20:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_20)) { return; }
                break;
            case 25:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_25)) { return; }
                break;
            case 30:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_30)) { return; }
                break;
            case 35:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_35)) { return; }
                break;
            case 40:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_40)) { return; }
                break;
            case 45:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_45)) { return; }
                break;
            case 50:
                if (PlayMessage(Message_Name.BATTLE_FINISH_DESTROY_50)) { return; }
                break;
        }

        // Same half-life threshold as at battle start: MaxLife 1000 needs Life 499 or less.
        if (Party.Life < Party.MaxLife * 0.5f)
        {
            if (PlayMessage(Message_Name.BATTLE_FINISH_LIFE50))
            {
                return;
            }
        }
        if (Party.Soul <= 5)
        {
            if (PlayMessage(Message_Name.BATTLE_FINISH_SOUL5))
            {
                return;
            }
        }

        // One of three normal finish lines at random, with no retry if the pick is refused.
        switch (Random.Range(0, 3))
        {
            case 0:
                PlayMessage(Message_Name.BATTLE_FINISH_NORMAL1);
                break;
            case 1:
                PlayMessage(Message_Name.BATTLE_FINISH_NORMAL2);
                break;
            case 2:
                PlayMessage(Message_Name.BATTLE_FINISH_NORMAL3);
                break;
        }
    }

    /// <summary>
    /// 敵からの攻撃時（攻撃演出前）
    /// </summary>
    public void Action_EnemyAttack()
    {
        // Only bosses comment on enemy attacks; for any other enemy nothing is played.
        if (Singleton<BattleManager>.Instance.targetEnemy.IsBoss)
        {
            if (0 < SaveDataManager.m_GameRestore.m_BossRushIndex)
            {
                Message_Name[,] rushAttackMsgCommonIDs = new Message_Name[,]{
					{
						Message_Name.BOSSRUSH_ATTACK_01_A,
						Message_Name.BOSSRUSH_ATTACK_01_B,
						Message_Name.BOSSRUSH_ATTACK_01_C
					},{
						Message_Name.BOSSRUSH_ATTACK_02_A,
						Message_Name.BOSSRUSH_ATTACK_02_B,
						Message_Name.BOSSRUSH_ATTACK_02_C
					}
				};
                // The row comes from the boss rush index, capped at the row count: index 1 gives
                // row 0, and index 2 or above gives row 1. The column is a random one of the three
                // lines in that row.
                int i = System.Math.Min(SaveDataManager.m_GameRestore.m_BossRushIndex, rushAttackMsgCommonIDs.GetLength(0)) - 1;
                int j = Random.Range(0, rushAttackMsgCommonIDs.GetLength(1));
                if (PlayMessage(rushAttackMsgCommonIDs[i, j]))
                {
                    return;
                }
            }
            else
            {
                // Outside a boss rush, one of the three general boss attack lines is picked with
                // equal chance.
                switch (Random.Range(0, 3))
                {
                    case 0:
                        PlayMessage(Message_Name.BOSS_ATTACK_01);
                        break;
                    case 1:
                        PlayMessage(Message_Name.BOSS_ATTACK_02);
                        break;
                    case 2:
                        PlayMessage(Message_Name.BOSS_ATTACK_03);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// メッセージを表示する
    /// </summary>
    /// <returns>
    /// 表示した場合は真、
    /// 前と同メッセージまたは表示するメッセージがない場合は偽を返す
    /// </returns>
    public bool PlayMessage(Message_Name message)
    {
        // Unforced, so a repeat of the last message is refused.
        return PlayMessage(message, false);
    }
    public bool PlayMessage(Message_Name message, bool playForce)
    {
        // Refuses a repeat of PrevMessage unless forced, and refuses any message whose text is
        // string.Empty; the Action_* priority lists rely on this false to fall through.
        if ((!playForce && PrevMessage == message) ||
            MessageList[(int)message] == string.Empty)
        {
            return false;
        }
        // True means only that Play was called. Play's own guards, such as mb_Event or the guide
        // setting, can still drop the message after this returns.
        Play(message, playForce);
        return true;
    }

    /// <summary>
    /// 攻撃前メッセージの方に必殺を伝言
    /// </summary>
    public void PlayDeadlyMessage()
    {
        // Forces the deadly line, then records BATTLE_DAMAGE30 as the last message. The next
        // unforced BATTLE_DAMAGE30 is then treated as a repeat, so Action_BattlePhase moves on to
        // its soul check.
        PlayMessage(Message_Name.EnemyLogic_Deadly, true);
        PrevMessage = Message_Name.BATTLE_DAMAGE30;
    }
    /// <summary>
    /// イベントガイドメッセージ取得
    /// </summary>
    public string GetGuidMsgStr(Message_Name msg)
    {
        // Returns the raw entry with any header still in place, without the parsing Play does. It
        // throws if Init has not filled the table.
        return MessageList[(int)msg];
    }
}
