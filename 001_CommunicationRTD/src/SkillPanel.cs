/*
 * Queues up to four skill messages on a panel and reveals them one by one, timed by frame counts
 * in Update. An Open call on a panel that is not in its opening wait clears the four slots, shows
 * the background sprite with "skill_in" and stores the message. Further calls during the opening
 * wait append more messages and skip duplicates. Update waits WaitingTime frames, then reveals
 * slot i at exec frame i*ExecWaitingTime, formatting keyed entries through GameText. It holds the
 * messages for 60 frames, plays "skill_out", and disables the panel when that clip ends.
 */
using UnityEngine;
using System;

public sealed class SkillPanel : MonoBehaviour 
{
	/// <summary>
	/// Each entry's integer value is used as an index into TextKey, so inserting or reordering
	/// entries changes which text key is looked up.
	/// </summary>
	public enum UI_TEXT
	{
		NONE	= 0, //消去文言
		QUICK,			// クイックスキル
		DRAGON_KILL,	// ドラゴンスキル
		DEATH_KILL,		// デスキルスキル
		DEFENCE,		// ガードスキル
		CRITICAL,		// クリティカルスキル
		COUNTER,		// カウンタースキル
		CHASE_ATTACK,	// 追撃スキル
		TWO_SWORD,		// 2連続攻撃スキル
		TIME_STOP,		// ターン減少スキル
		TIME_START,		// ターン増加スキル
		SKILL_ZERO,		// スロットゼロスキル
		GRAVITY_ATTACK,	// Gravityスキル
		FIRE_KILL,		// 炎属性特攻スキル
		WATER_KILL,		// 水属性特攻スキル
		DARK_KILL,		// 闇属性特攻スキル
		LIGHT_KILL,		// 光属性特攻スキル
		NONE_KILL,		// 無属性特攻スキル
		RECOVER,		// SP回復スキル
		SOUL_HUNT,		// 魂ハンティングスキル
		MOVING_PANEL,	// 鋼の足スキル
		QUICK_BRAST,	// クイックブラストスキル
		SERIAL_KILLER_UI,// 連続特攻スキル (OOOキラー)
		SLOT_ZERO1_UI,	// ゼロ組1 音符押し戻し
		SLOT_ZERO2_UI,	// ゼロ組2 House Output代わりに十字キー追加
		LIFE_GUARD_UI,	// ターンエンド時 HP満タン×火スキル
		GUARDIAN_UI,	// (防御系スキル)Health50%ガードスキル
		DRAGON_INJ1_UI,	// クリAPの永久に消えない傷
		RESURRECTION1_UI,// (防御系スキル)死んだらHP向上リザレクション
		GOD_REFLECT_UI,	// (防御系スキル)Stun無効ゴッドリフレクト
		DRAGON_SLAYER_UI,// ドラゴンスレイヤー 光or闇でドラゴン撃破
		SKILL_ABSORB_UI,// スキルアブソーブ
		SP_EXEC,		// SPスキル発動
		SP_DEFENCE_DOWN,// 防御力ダウンスキルAP5回消す
		SP_LIFE_RECOVER,// 体力回復スキルAP7回消す
		SP_SOUL_GET,	// SOUL取得スキルSOUL7種そろえる
		SP_GRAVITY,		// 魂：グラビティスキル
		SP_ATTACK_UP,	// 攻撃力アップスキル
		PANEL_HEALER_UI,// ヒーラー
		DELAY_ATTACK,	// ディレイアタック
		DELAY_HEAL,		// ディレイ回復
		ATTRIBUTE_SOUL,	// 属性魂
		SP_SHUFFLE,		// スロットシャッフル
		SP_ATTRIBUTE_UP,// 属性アップスキル
		SP_DAMAGE,		// ビギニングダメージ
		SP_CURSE,		// ビギニングカース
		SP_ARCANE,		// 魔法陣スキル
		CHASE_SUPPORT,	// 追撃サポート
		SERIAL_LIFE,	// 連続体力回復
		TWO_PLATOONS,	// フォーメーション切り替え
		ELEMENT_FORCE,	// Grenn,Red,Blue属性強化スキル
		SP_LIMIT_ENHANCE_S,		// SP専用リミット強化スキル：開始文言
		SP_LIMIT_ENHANCE_E,		// SP専用リミット強化スキル：終了文言
		SP_LIMIT_SUPERATTACK_S,	// SP専用リミットアタックスキル：開始文言
		SP_LIMIT_SUPERATTACK_E,	// SP専用リミットアタックスキル：終了文言
		SP_BATTLE_EVASION,	// ギフトスライム:戦闘回避スキル(壷)
		TREASURE_HUNT_UI,	// 宝箱発見率アップ
		SP_LIMIT_LIFERECOVER_FIX_S,	//金5ターン毎　リミット時以外もHP回復(SP専用梅)
		SP_LIMIT_LIFERECOVER_FIX_E,	//金5ターン毎　リミット時以外もHP回復(SP専用梅)
		ATTRIBUTE_CHANGE_S,			//琥珀属性限定スキル開始
		ATTRIBUTE_CHANGE_E,			//琥珀属性限定スキル終了文言

		POWER_OF_LOVE_S,					// 愛のスキル開始文言
		POWER_OF_LOVE_E,					// 愛のスキル終了文言
		DAMAGE_DRAIN_UI,					// ダメージドレイン
		SERIAL_HEAL_UI,						// A赤連続回復
		SP_LIFE_UP,							// 体力重ね掛け無敵スキル
		TURN_ENHANCE_S,						// のこりターン数強化開始
		TURN_ENHANCE_E,						// のこりターン数強化終了
		DAMAGE_ENHANCE_S,					// ダメージ強化開始
		DAMAGE_ENHANCE_E,					// ダメージ強化終了
		ATTACK_ENHANCE_S,					// 攻撃強化開始
		ATTACK_ENHANCE_E,					// 攻撃強化終了
		HEART_CALL_S,						// ハートコール開始
		HEART_CALL_E,						// ハートコール終了
		MOVE_ENHANCE_UI,					// 移動強化
		UNITENEMT_KILL,						// ユニットエネミー撃破強化
		SOUL_ZERO1_UI,						// アブレラ魂停止スキル
		SOUL_ZERO2_UI,						// アブレラ魂停止スキルタップ位置追加
		PANEL_CHAIN_ENHANCE_UI,				// チェイン操作強化

		SP_DEFENCE_UP,						// 防御強化スキル
		SP_LIMIT_ATK_UP_COLOR_S,			// 色リミット色攻撃発動開始
		SP_LIMIT_ATK_UP_COLOR_E,			// 色リミット色攻撃発動終了
		SP_ANAPHYLAXIS_STOCK,				// アクションポイント優先権スキル
		SP_PANEL_CHANGE,					// 他属性パネル変化スキル
		
		SKILL_NAME_S,	//スキルの名前表示_開始文言用(スキル名)
		SKILL_NAME_E,	//スキルの名前表示_終了文言用(スキル名)
		SP_SKILLNAME_S,	//スキルの名前表示_開始文言用(鈍器コンボのみ)
		SP_SKILLNAME_E,	//スキルの名前表示_終了文言用(鈍器コンボのみ)
		SP_SKILLNAME_EXEC,	//スキルの名前表示_終了文言用(鈍器コンボのみ)
	}

	/// <summary>
	/// WAIT is idle, OPEN_WAITING counts frames before the first reveal, EXEC reveals slots,
	/// CLOSE_WAITING holds them on screen, and CLOSE waits for the out animation.
	/// </summary>
	enum STATUS
	{
		WAIT	= 0,
		OPEN_WAITING,
		EXEC,
		CLOSE_WAITING,
		CLOSE,
	};

	public UILabel[]	m_Texts;
	public UISprite m_Sprite;
	public bool Active;
	/// <summary>
	/// These are four parallel slots; m_Count is both the number of filled slots and the index the
	/// next Open writes to.
	/// </summary>
	public UI_TEXT[]	m_TextKey = new UI_TEXT [4];
	public string[]	m_TextStr = new string[4];
	/// <summary>
	/// True for slots filled by Open(string), whose text is shown as given instead of being
	/// formatted through GameText.
	/// </summary>
	private bool[]		m_FormatThrough = new bool[4];
	public int m_Count;
	/// <summary>
	/// Both constants count Update calls, so they measure frames, not seconds.
	/// </summary>
	public const int 	WaitingTime			= 5;
	public const int 	ExecWaitingTime		= 4;
	public int			m_WaitingCount;
	public int			m_ExecCount;

	public UIPanel m_Panel;

	private STATUS m_Status;





	private String[] TextKey = new String[]	
	{	
		"NONE"							,	// なし
		"QUICK_UI"						,	// クイックスキル 
		"DRAGONKILL_UI"					,	// ドラゴンスキル
		"DEATHKILL_UI"					,	// デスキルスキル
		"DEFENCE_UI"					,	// ガードスキル
		"CRITICAL_UI"					,	// クリティカルスキル
		"COUNTER_UI"					,	// カウンタースキル
		"CHASEATTACK_UI"				,	// 追撃スキル
		"TWOSWORD_UI"					,	// 2連続攻撃スキル
		"TIME_STOP_UI"					,	// ターン減少スキル
		"TIME_START_UI"					,	// ターン増加スキル
		"SKILL_ZERO_UI"					,	// (艦隊)全員のスロット停止スキル
		"GRAVITY_ATK_UI"				,	
		"FIRE_KILL_UI"					,	
		"WATER_KILL_UI"					,	
		"DARK_KILL_UI"					,	
		"LIGHT_KILL_UI"					,	
		"NONE_KILL_UI"					,	
		"RECOVER_UI"					,	// SP回復スキル

		"SOUL_HUNT_UI"					,	// 魂ハンティングスキル
		"MOVING_PANEL_UI"				,	// 鋼の足スキル
		"QUICK_BRAST_UI"				,	// クイックブラストスキル
		"SERIAL_KILLER_UI"				,	// 連続特攻スキル (OOOキラー)
		"SLOT_ZERO1_UI"					,	// 音符押し戻し
		"SLOT_ZERO2_UI"					,	// Hause Output代わりに十字キー追加
		"LIFE_GUARD_UI"					,	// ターンエンド時 HP満タン×火スキル
		"GUARDIAN_UI"					,	// (防御系スキル)Health50%ガードスキル
		"DRAGON_INJ1_UI"				,	// クリAPの永久に消えない傷
		"RESURRECTION1_UI"				,	// (防御系スキル)死んだらHP回復スキル
		"GOD_REFLECT_UI"				,	// (防御系スキル)Stun無効スキル
		"DRAGON_SLAYER_UI"				,	// ドラゴンスレイヤー 光or闇でドラゴン撃破

		"SKILL_ABSORB_UI"				,	// スキルアブソーブ
		"SP_EXEC"						,	// SPスキル発動
		"SP_DEFENCE_DOWN"				,	// 防御力ダウンスキルAP5回消す
		"SP_LIFE_RECOVER"				,	// 体力回復スキルAP7回消す
		"SP_SOUL_GET"					,	// SOUL取得スキルSOUL7種そろえる
		"SP_GRAVITY"					,	// 魂：グラビティスキル
		"SP_ATTACK_UP"					,	// 攻撃力アップスキル
		"PANEL_HEALER_UI"				,	// ヒーラー
		"DELAY_ATTACK"					,	// ディレイアタック
		"DELAY_HEAL"					,	// ディレイ回復
		"ATTRIBUTE_SOUL"				,	// 属性魂

		"SP_SHUFFLE"					,	// スロットシャッフル
		"SP_ATTRIBUTE_UP"				,	// 属性アップスキル
		"SP_DAMAGE"						,	// ビギニングダメージ
		"SP_CURSE"						,	// ビギニングカース
		"SP_ARCANE"						,	// 魔法陣スキル
		"CHASE_SUPPORT"					,	// 追撃サポート
		"SERIAL_LIFE_UI"				,	// 連続体力回復
		"TWO_PLATOONS_UI"				,	// フォーメーション切り替え
		"ELEMENT_FORCE_UI"				,	// Grenn,Red,Blue属性強化スキル
		
		"SP_LIMIT_ENHANCE_S"			,	// SP専用リミット強化スキル：開始文言
		"SP_LIMIT_ENHANCE_E"			,	// SP専用リミット強化スキル：終了文言
		"SP_LIMIT_SUPERATTACK_S"		,	// SP専用リミットアタックスキル：開始文言
		"SP_LIMIT_SUPERATTACK_E"		,	// SP専用リミットアタックスキル：終了文言
		"SP_BATTLE_EVASION"				,	// ギフトスライム:戦闘回避スキル(壷)

		"TREASURE_HUNT_UI"				,	// 宝箱発見率アップ
		"SP_LIMIT_LIFERECOVER_FIX_S"	,	//金5ターン毎　リミット時以外もHP回復(SP専用梅)
		"SP_LIMIT_LIFERECOVER_FIX_E"	,	//金5ターン毎　リミット時以外もHP回復(SP専用梅)
		"ATTRIBUTE_CHANGE_S"				,	//琥珀属性限定スキル開始文言
		"ATTRIBUTE_CHANGE_E"				,	//琥珀属性限定スキル終了文言　
		"POWER_OF_LOVE_S"               ,   //愛のスキル開始文言
		"POWER_OF_LOVE_E"               ,   //愛のスキル終了文言

		"DAMAGE_DRAIN_UI"               ,   // ダメージドレイン

		"SERIAL_HEAL_UI"                ,   // A赤連続回復
		"SP_LIFE_UP"                    ,   // 体力重ね掛け無敵スキル

		"TURN_ENHANCE_S"                ,   // のこりターン数強化開始
		"TURN_ENHANCE_E"                ,   // のこりターン数強化終了

		"DAMAGE_ENHANCE_S"              ,   // ダメージ強化開始
		"DAMAGE_ENHANCE_E"              ,   // ダメージ強化終了

		"ATTACK_ENHANCE_S"              ,   // 攻撃強化開始
		"ATTACK_ENHANCE_E"              ,   // 攻撃強化終了

		"HEART_CALL_S"                  ,   // ハートコール開始 
		"HEART_CALL_E"                  ,   // ハートコール終了

		"MOVE_ENHANCE_UI"               ,	// 移動スペース強化

		"UNITENEMYKILL_UI"              ,  // ユニットエネミー撃破強化

        "SOUL_ZERO1_UI"                  ,  // 魂スキル停止　八の字
        "SOUL_ZERO2_UI"                  ,  // 魂スキル停止　追加タップ
        "PANEL_CHAIN_ENHANCE_UI"         ,  // パネルチェイン強化

        "SP_DEFENCE_UP"                  ,  // 防御強化スキル
        "SP_LIMIT_ATK_UP_COLOR_S"        ,  // 色リミット色攻撃強化スキル：開始文言
        "SP_LIMIT_ATK_UP_COLOR_E"        ,  // 色リミット色攻撃強化スキル：終了文言
        "SP_ANAPHYLAXIS_STOCK"           ,  // アクションポイント優先権スキル

		"SP_PANEL_CHANGE",	// 他属性パネル変化スキル
		
		"HEART_CALL_S",						// ハートコール開始
		"HEART_CALL_E",						// ハートコール終了
		
		"SP_SKILLNAME_S",			//スキルの名前表示_開始文言
		"SP_SKILLNAME_E",			//スキルの名前表示_終了文言
		"SP_SKILLNAME_EXEC"			//スキルの名前表示_終了文言用(鈍器コンボのみ)
	};

	void	Update()	
	{
		switch( m_Status )
		{
			case STATUS.WAIT:
					break;

			case STATUS.OPEN_WAITING:
					// The counter rises on five frames, the sixth frame switches to EXEC, and slot
					// 0 appears on the seventh.
					if( m_WaitingCount < WaitingTime )
					{
						m_WaitingCount++;
					}
					else
					{
						m_Status = STATUS.EXEC;
					}
					break;

			case STATUS.EXEC:
					{
						for( int i=0;i<4;i++ )
						{
							// Example: three filled slots appear at exec frames 0, 4 and 8. The
							// state leaves EXEC once m_ExecCount reaches 4 times m_Count, so empty
							// slots are never shown.
							if( m_ExecCount == i*ExecWaitingTime )
							{
								if( m_FormatThrough[i] )
								{
									m_Texts[i].text = m_TextStr[i];
								}
								else
								{
									// For a keyed entry, the GameText string is the format pattern
									// and m_TextStr is argument {0}; Open(UI_TEXT) passes an empty
									// argument.
									m_Texts[i].text = string.Format( GameText.Get( TextKey[(int)m_TextKey[i]] ),m_TextStr[i] );
								}
								// Clearing the slot once it is shown means Open's duplicate checks
								// no longer match it.
								m_TextKey[i] = UI_TEXT.NONE;
								m_TextStr[i] = string.Empty;
								m_FormatThrough[i] = false;
								m_Texts[i].gameObject.SetActive( true );
								// Each slot has its own clip: slot 0 plays "skill_label_in_01" and
								// slot 3 plays "skill_label_in_04".
								m_Texts[i].gameObject.animation.Play( "skill_label_in_0"+(i+1).ToString() );
							}
						}
						m_ExecCount++;
						// Example: with two slots the wait is 8, so EXEC runs 8 frames before the
						// hold begins.
						int wait = ExecWaitingTime * m_Count;
						if( m_ExecCount >= wait )
						{
							m_Status = STATUS.CLOSE_WAITING;
							// m_ExecCount is reused here as a countdown that keeps the messages up
							// for 60 more frames.
							m_ExecCount = 60;
						}
					}
					break;

			case STATUS.CLOSE_WAITING:
					m_ExecCount-= 1;
					if( m_ExecCount <= 0 )
					{
						// The labels are hidden and the counters reset here, so the next Open
						// starts from an empty panel.
						m_Sprite.gameObject.animation.Play( "skill_out" );
						m_Texts[0].gameObject.SetActive( false );
						m_Texts[1].gameObject.SetActive( false );
						m_Texts[2].gameObject.SetActive( false );
						m_Texts[3].gameObject.SetActive( false );
						m_Count = 0;
						m_ExecCount = 0;
						m_WaitingCount = 0;
						m_Status = STATUS.CLOSE;
					}
					break;

			case STATUS.CLOSE:
					// The panel is disabled only after "skill_out" has finished on the sprite.
					if( m_Sprite.animation.isPlaying == false )
					{
						m_Panel.enabled = false;
						m_Sprite.gameObject.SetActive( false );
						m_Status = STATUS.WAIT;
					}
					break;
		}
	}


	public void	Open( UI_TEXT eText )
	{
		// Passes an empty argument with duplicate checking on, so the same key queued twice in one
		// batch shows once.
		Open( eText,"",true );
	}


	public void	Open( UI_TEXT eText, String str, bool bOverlap )
	{
		// Only the first message of a batch plays the background "skill_in" animation.
		if( m_Count == 0 )
		{
			m_Panel.enabled = true;
			m_Sprite.gameObject.SetActive( true );
			m_Sprite.gameObject.animation.Play( "skill_in" );
		}

		// While idle, revealing, holding or closing, a new message discards the current slots and
		// starts a new batch. During the opening wait it is appended, unless four are already
		// queued.
		if( m_Status != STATUS.OPEN_WAITING )
		{
			for( int i=0;i<4;i++ )
			{
				m_Texts[i].gameObject.SetActive( false );
				m_TextKey[i] = UI_TEXT.NONE;
				m_TextStr[i] = string.Empty;
				m_FormatThrough[i] = false;
			}
			m_Count = 0;
			m_ExecCount = 0;
			m_WaitingCount = 0;
		}
		else if( m_Count >= 4 )
		{
			return;
		}

		if( bOverlap == true )
		{
			for( int i=0;i<4;i++ )
			{
				if( eText == m_TextKey[i] )
				{
					// A duplicate needs both the same key and the same argument; the same key with
					// a different argument is still queued.
					if( str.CompareTo( m_TextStr[i] ) == 0 )
					{
						return;
					}
				}
			}
		}

		// The state is set only for the first slot, so appending messages does not restart the
		// opening wait.
		if( m_Count == 0 )
		{
			m_Status = STATUS.OPEN_WAITING;
		}
		m_TextKey[m_Count] = eText;
		m_TextStr[m_Count] = str;
		m_FormatThrough[m_Count] = false;
		m_Count++;
	}


	public void	Open( String message )
	{
		if( m_Count == 0 )
		{
			m_Panel.enabled = true;
			m_Sprite.gameObject.SetActive( true );
			m_Sprite.gameObject.animation.Play( "skill_in" );
		}

		if( m_Status != STATUS.OPEN_WAITING )
		{
			for( int i=0;i<4;i++ )
			{
				m_Texts[i].gameObject.SetActive( false );
				m_TextKey[i] = UI_TEXT.NONE;
				m_TextStr[i] = string.Empty;
				m_FormatThrough[i] = false;
			}
			m_Count = 0;
			m_ExecCount = 0;
			m_WaitingCount = 0;
		}
		else if( m_Count >= 4 )
		{
			return;
		}

		// 重複する表記を無視する
		for( int i=0; i<4; i++ )
		{
			// This compares the raw message with the text key of each slot's UI_TEXT, and empty
			// slots and raw-text slots both have key NONE.
			if( message == TextKey[(int)m_TextKey[i]] )
			{
				return;
			}
		}

		if( m_Count == 0 )
		{
			m_Status = STATUS.OPEN_WAITING;
		}
		m_TextKey[m_Count] = UI_TEXT.NONE;
		m_TextStr[m_Count] = message;
		m_FormatThrough[m_Count] = true;
		m_Count++;
	}
}
