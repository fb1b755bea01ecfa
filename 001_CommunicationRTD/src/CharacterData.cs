/*
 * Holds one unit's battle state for attack presentation. Init copies master data and stats from a
 * MasterDataRTD.UnitData, and the other methods read or adjust that state during battle. StateBit
 * flags are packed into m_StateFlag. The SealSkill bit stops the three limit-point gain methods,
 * which scale their gain by the limit skill's coefficient and cap it at LimitSkillManager's
 * maximum. IsCanAttackClass combines jump state, AllPanelAttack, the ExPanelAttack bit mask and
 * ActClass to decide which panels the unit may attack.
 */
using UnityEngine;

/// <summary>
/// 100118 攻撃演出用キャラクタデ−タ
/// </summary>
[System.Serializable]
public class CharacterData
{
    #region クラス定義
    /// <summary>
    /// 状態管理ビットコード
    /// </summary>
    public enum StateBit
    {
        /// <summary>
        /// Each member is a distinct single bit, so several can be set in m_StateFlag at once.
        /// </summary>
        UseDragonEnhance	= 0x0001,	// ドラゴン強化値を使用する
        WeakAttadckOnlyOnce	= 0x0002,	// 弱点補正はこの攻撃のみ
        SealSkill			= 0x0004,	// 封印スキル使用中
    }
    #endregion
    #region メンバ変数
    public int ID;
    public string Name;
    public MotionAssign.AssignID category;
    public string PrefabName;
    public int Level;
    public int dicID;
    public MasterDataRTD.UnitData	  	m_UnitData;
	public MasterDataRTD.UnitMaster	  	m_UnitMaster;
	public MasterDataRTD.ActiveSkillMaster m_AsMaster;
	public MasterDataRTD.PartySkillMaster m_PtMaster;
	public MasterDataRTD.PanelSkillMaster m_PanelSkillMaster;
    public MasterDataRTD.LimitSkillMaster m_LimitSkillMaster;
    public MasterDataRTD.ActiveSkillMaster[] m_LsAsMaster;
	public int AttributeCnt;

    // 累積値
    public int AttackUp;
    public int HealUp;

	// フラグ群
	public bool TimeStopFlg;
	public bool EnemyScan;
	public bool StrongStyle;
	public bool SlotOfZero;
	public bool AllPanelAttack;

	// 属性変換
	public int VertualAttributeTurn;
	public PlayerUnitData.UnitAttribute VertualMainAttribute;
	public PlayerUnitData.UnitAttribute VertualSubAttribute;


	// State
	public int m_StateFlag;
	/// <summary>
	/// Only ever raised by SetDragonEnhance, which keeps the larger value.
	/// </summary>
	public int m_DragonEnhance;

	// 追加攻撃
	public int MultiAttackNum;
	public string m_MultiAttackName;
	public int m_MultiAttackSkillMasterId;

	public int CounterAttackUp;

	// パネル攻撃
	public int ExPanelAttack;

	// チェインパネル強化
	public bool CheckPanelChainEnhance;

	// ターンコスト0スキルのフラグ
	public bool m_TurnCostZeroFlag = false;

	// 次の敵へ向けたバフ
	public int NextAttackUp;
	public int NextChainSupport;
	
	// ジャンプアタック
	public int JumpAttackTurn = -1;	// ジャンプするときにターン数を入れる

	// ---
	private PlayerUnitData.UnitAttribute  SubAttribute;

    #region パラメータアクセッサ
    public int Life
    {
        get;
        set;
    }
    public int RecoveryVolume
    {
        get;
        set;
    }
    public int Attack
    {
        get;
        set;
    }
    private PlayerUnitData.UnitAttribute Attribute
	{
		get;
		set;
	}
    public PlayerUnitData.Class ActClass
    {
        get;
        set;
    }
    #endregion

    // attackStyle
    public int AttributeExp;

    // 演出
    public bool IsSkillCutin;
    public bool IsMotionFlg;

    // 攻撃ターン
    public int m_AttackTurnCount;

    // リミットスキル
    public float m_LimitPoint;
    [UnityEngine.HideInInspector]
    public int[] m_LimitSkillCount;

	// ドラゴン
	public int m_DvGNormalSkillNum;

	// 封印スキル
	private int m_SealSkillEffectiveTurn;			// 封印スキル有効ターン
    #endregion
    #region プロパティ
	/// <summary>
	/// Truncates the float point total, so 37.9 reads as 37.
	/// </summary>
	public int limitPoint
	{
		get { return (int)m_LimitPoint; }
	}
    #endregion
    #region メソッド
    //! 初期化
    public void Init(MasterDataRTD.UnitData unitData)
	{
		// マスターデータ
		m_UnitData		= unitData;
		m_UnitMaster	= unitData.master;
		m_AsMaster		= unitData.activeSkill;
		m_PtMaster		= unitData.partySkill;
		m_PanelSkillMaster = unitData.panelSkill;
		m_LimitSkillMaster = unitData.limitSkill;

        // リミットスキル
        if (HasLimitSkill())
        {
            // アクティブスキルを取得
            int lsMax = 3;
            // Fixed at three entries, filled for SkillIndex values 0, 1 and 2; GetLSActiveSkill
            // bounds-checks against this length.
            m_LsAsMaster = new MasterDataRTD.ActiveSkillMaster[lsMax];
            for (int i = 0; i < lsMax; ++i)
            {
                m_LsAsMaster[i] = ClientData.GetActiveSkillMaster(m_LimitSkillMaster, (LimitSkillManager.SkillIndex)i);
            }
        }
        else
        {
            // Null here makes GetLSActiveSkill and GetActiveSkillInLimitSkill return null.
            m_LsAsMaster = null;
        }

		// 攻撃ターン
		m_AttackTurnCount = unitData.attackTurnCount;

		// キャラクタデータ
		ID				= m_UnitMaster.id;
		Name			= m_UnitMaster.name;
		Attribute		= ConvertServerToClient.ConvertAttribute( m_UnitMaster.attribute );
		ActClass		= ConvertServerToClient.ConvertStyleToClass( m_UnitMaster.style );
		// EffectAssignUtil.GetMotionID works from the unit kind, and its result is cast to the
		// motion assign ID.
		category		= (MotionAssign.AssignID)EffectAssignUtil.GetMotionID(m_UnitMaster.kind);
		PrefabName		= m_UnitMaster.model;
		Level			= unitData.level;
		dicID			= m_UnitMaster.flag_no;
		// When sub_a1 is 0 the sub attribute is reset to its default value, as on a new instance.
		if(m_UnitMaster.sub_a1 != 0) SubAttribute = ConvertServerToClient.ConvertAttribute( m_UnitMaster.sub_a1 );
		else SubAttribute = default(PlayerUnitData.UnitAttribute);
		Life			= unitData.hp;
		RecoveryVolume	= unitData.heal;
		Attack			= unitData.attack;

		// Created last and only here, so Init must run before GetLimitSkillCount or
		// IncrementLimitSkillCount. Re-running Init resets every count to zero.
		m_LimitSkillCount = new int[3];
	}
	
	//! フラグの設定
	public void SetState( StateBit bit, bool isOn )
	{
		// Turns the bit on or off according to isOn; other bits in m_StateFlag are passed through
		// to Util.SET_BIT_IF unchanged.
		Util.SET_BIT_IF( ref m_StateFlag, (int)bit, isOn );
	}
	
	//! フラグのチェック
	public bool CheckState( StateBit bit )
	{
		return Util.CHK_BIT( m_StateFlag, (int)bit );
	}
	
	//! フラグのクリア
	public void ClearState()
	{
        // Clears every StateBit at once, including SealSkill and UseDragonEnhance.
        m_StateFlag = 0;
	}

	//! 装備のステータスアップを反映する
	public void UpdateStatusByAccessory()
	{
		// Re-reads hp, heal and attack from the stored unit data; does nothing before Init or
		// after UnLoad.
		if( m_UnitData != null )
		{
			Life				= m_UnitData.hp;
			RecoveryVolume		= m_UnitData.heal;
			Attack				= m_UnitData.attack;
		}
	}

    //! クリア
	public void UnLoad()
	{
		// After this, HasActiveSkill and HasLimitSkill return false, and UpdateStatusByAccessory
		// no longer changes stats.
		m_UnitData = null;
		m_UnitMaster = null;
		m_AsMaster = null;
		m_PtMaster = null;
		m_PanelSkillMaster = null;
        m_LimitSkillMaster = null;
	}

	//! メイン属性
	public PlayerUnitData.UnitAttribute GetMainAttribute( bool UseRevision )
	{
		// With UseRevision false the base attribute is returned even while a virtual attribute is
		// active.
		if( !UseRevision ) return Attribute;
		if( VertualAttributeTurn > 0 )
		{
			return VertualMainAttribute;
		}
		return Attribute;
	}

	//! サブ属性
	public PlayerUnitData.UnitAttribute GetSubAttribute( bool UseRevision )
	{
		if( !UseRevision ) return SubAttribute;
		if( VertualAttributeTurn > 0 )
		{
			return VertualSubAttribute;
		}
		return SubAttribute;
	}
	
	//! ジャンプしているかどうかをチェックする
	public bool IsJumpping()
	{
		if( JumpAttackTurn >= 0 ) return true;
		return false;
	}

	//! 累積攻撃UPをセットする
	public void SetAttackEnhance( int enhance )
	{
		// Keeps the largest value: with AttackUp 30, SetAttackEnhance(20) leaves 30, unlike
		// AddAttackEnhance, which would give 50.
		if( AttackUp < enhance ) AttackUp = enhance;
	}
	
	//! 累積攻撃UPを足しこむ
	public void AddAttackEnhance( int enhance )
	{
		AttackUp += enhance;
	}
	
	//! ドラゴン強化値のセット
	public void SetDragonEnhance( int enhance )
	{
		if( m_DragonEnhance < enhance ) m_DragonEnhance = enhance;
		// The bit is set even when the new value is not larger.
		SetState( StateBit.UseDragonEnhance, true );
	}
	
	//! リミットスキルの発動回数を取得
	public int GetLimitSkillCount(LimitSkillManager.SkillIndex skillIdx)
	{
		// skillIdx is cast straight to an array index into the three-entry counter array.
		return m_LimitSkillCount[(int)skillIdx];
	}
	
	//! リミットスキルの発動回数がプラス
	public void IncrementLimitSkillCount(LimitSkillManager.SkillIndex skillIdx)
	{
		++m_LimitSkillCount[(int)skillIdx];
	}
    
    //! リミットスキルのアクティブスキル取得
    public MasterDataRTD.ActiveSkillMaster GetLSActiveSkill(LimitSkillManager.SkillIndex skillIdx)
    {
        if (m_LsAsMaster == null) return null;

        int i = (int)skillIdx;
        if (i >= m_LsAsMaster.Length) return null;

        return m_LsAsMaster[i];
    }
	
	//! アクティブスキルチェック
	public bool HasActiveSkill(ActiveSkillManager.ActiveSkillTypes type)
	{
		if (m_AsMaster != null && m_AsMaster.type == (int)type)
		{
			return true;
		}
		return false;
	}

    //! アクティブスキルチェック
    public bool HasActiveSkill()
    {
        // Requires a positive id, not just a loaded master.
        if (m_AsMaster != null && m_AsMaster.id > 0)
        {
            return true;
        }
        return false;
    }

	//! リミットスキルチェック
	public bool HasLimitSkill()
	{
		if (m_LimitSkillMaster != null && m_LimitSkillMaster.id > 0)
		{
			return true;
		}
		return false;
	}
    
    //! リミットスキル内のアクティブスキル取得
	public MasterDataRTD.ActiveSkillMaster GetActiveSkillInLimitSkill(ActiveSkillManager.ActiveSkillTypes type)
	{
        if (m_LsAsMaster != null)
        {
            foreach (MasterDataRTD.ActiveSkillMaster asMaster in m_LsAsMaster)
            {
                if (asMaster != null && asMaster.type == (int)type)
                {
                    return asMaster;
                }
            }
        }

		return null;
	}

	//! ダメージでリミットポイント増加
	public void AddLimitPointByDamage(int damage)
	{
		// リミットスキル未所持時
		if (!HasLimitSkill())
		{
			return;
		}

        // 封印スキル有効時
        if (CheckState(StateBit.SealSkill))
        {
            return;
        }

        int max = LimitSkillManager.GetLimitPointMax();
        float value = LimitSkillManager.GetLimitPointByDamage();

        int maxLife = Party.MaxLife;

		// With maxLife 1000, damage 150 is under 200 and gives 0, damage 600 doubles the base
		// value, and damage 800 reaches 750 and triples it.
		if( damage < maxLife * 0.2f ) value = 0;          // 20%未満：0
        else if( damage >= maxLife * 0.75f ) value *= 3;	// 75～100%：3倍
        else if( damage >= maxLife * 0.5f ) value *= 2;	// 50～75% ：2倍

        // コールバックの同時処理を防ぐため、ここで計算
        if (m_LimitSkillMaster != null) 
			value = value * m_LimitSkillMaster.coefficient / 100.0f; // (並列処理だと、確実に値が貯まらない)

		// Float scaling keeps fractions: a base of 10 with coefficient 150 adds 15.0. The total is
		// then capped at the maximum.
		m_LimitPoint = Mathf.Min(m_LimitPoint + value, max);
	}

    // リミットポイントを最大にする
    public void SetLimitPointMax()
	{
		m_LimitPoint = LimitSkillManager.GetLimitPointMax();
	}

	//! 攻撃でリミットポイント増加
	public void AddLimitPointByAttack()
	{
		// リミットスキル未所持時
		if (!HasLimitSkill())
		{
			return;
		}

        // 封印スキル有効時
        if (CheckState(StateBit.SealSkill))
        {
            return;
        }

        int max = LimitSkillManager.GetLimitPointMax();
        int value = LimitSkillManager.GetLimitPointByAttack();

        // コールバックの同時処理を防ぐため、ここで計算
        if (m_LimitSkillMaster != null) 
			value = value * m_LimitSkillMaster.coefficient / 100;	// (並列処理だと、確実に値が貯まらない)

		m_LimitPoint = Mathf.Min(m_LimitPoint + value, max);
	}

	//! 撃破でリミットポイント増加
	public void AddLimitPointByKill()
	{
		// リミットスキル未所持時
		if (!HasLimitSkill())
		{
			return;
		}

        // 封印スキル有効時
        if (CheckState(StateBit.SealSkill))
        {
            return;
        }

        int max = LimitSkillManager.GetLimitPointMax();
        int value = LimitSkillManager.GetLimitPointByKill();

        // コールバックの同時処理を防ぐため、ここで計算
        if (m_LimitSkillMaster != null) 
			value = value * m_LimitSkillMaster.coefficient / 100;	// (並列処理だと、確実に値が貯まらない)

		m_LimitPoint = Mathf.Min(m_LimitPoint + value, max);
	}

    //! リミットポイントを減らす
    public void SubLimitPoint(LimitSkillManager.SkillIndex skillIdx)
	{
        // 使用コスト
        float use_cost = LimitSkillManager.GetLimitPoint(m_LimitSkillMaster, skillIdx);

		// 減らす
        m_LimitPoint -= use_cost;
        // Clamps at zero, so a cost larger than the current points leaves 0 rather than a negative
        // total.
        if (m_LimitPoint < 0) { m_LimitPoint = 0; }
	}

    //! リミットポイントをコストが賄えるか
    public bool IsEnoughLimitPoint(LimitSkillManager.SkillIndex skillIdx)
	{
        // 使用コスト
        float use_cost = LimitSkillManager.GetLimitPoint(m_LimitSkillMaster, skillIdx);

        // Uses >=, so points exactly equal to the cost are enough.
        return m_LimitPoint >= use_cost;
	}

    //! 攻撃できるパネルか？
    public bool IsCanAttackClass( GlobalDefines.PANEL_ACTION_CLASS panel)
	{
		// All is never treated as attackable, and this check runs before every other rule.
		if( panel == GlobalDefines.PANEL_ACTION_CLASS.All ) return false;
		// A jumping unit attacks no panel, even with AllPanelAttack or extra classes set.
		if( IsJumpping() ) return false;

		if( AllPanelAttack == true )
		{
			// AllPanelAttack covers every class except Heal; a Heal panel falls through to the
			// checks below.
			if( panel != GlobalDefines.PANEL_ACTION_CLASS.Heal )
			{
				return true;
			}
		}
		
		if( ExPanelAttack != 0)
		{
			// The panel value selects the bit: panel 2 tests mask value 4.
			if( (ExPanelAttack & (1 << (byte)panel)) != 0 )
			{
				return true;
			}
		}
		
		// The unit's own class matches when its byte value equals the panel's.
		if( ( byte )ActClass == ( byte )panel )
		{
			return true;
		}

		return false;
	}
	
	//! 攻撃可能クラスを追加
	public void AddCanAttackClass( int style )
	{
		// 職のビットは1から始まっていたので、それ用に修正した
		ExPanelAttack |= (1 << ((style-1)&0x1f));
	}

	//! 連続攻撃クリア
	public void ClearMultiAttack()
	{
		// Zeroing the count lets any later skill with a positive num win in
		// SetUnconditionMultiAttack.
		MultiAttackNum = 0;
		m_MultiAttackName = null;
		m_MultiAttackSkillMasterId = 0;
	}
	
	//! 連続攻撃セット::スキルが指定したスタイルに合ったとき
	public void SetMultiAttack(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		MasterDataRTD.UnitMaster master = m_UnitMaster;
		// Compares the server-side style values directly, without conversion.
		if( master.style == asMaster.style )
		{
			SetUnconditionMultiAttack( asMaster );
		}
	}
	
	//! 連続攻撃セット::スキルが味方に合ったとき
	public void SetElementMultiAttack(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		// Uses the base main attribute and ignores any virtual attribute.
		PlayerUnitData.UnitAttribute attr = GetMainAttribute(false);
		PlayerUnitData.UnitAttribute checker = ConvertServerToClient.ConvertAttribute(asMaster.attribute);
		if( attr == checker )
		{
			SetUnconditionMultiAttack( asMaster );
		}
	}
	
	//! 連続攻撃セット::無条件に上書き
	public void SetUnconditionMultiAttack(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		int num = asMaster.num;
		// A strictly larger num is required, so an equal num keeps the earlier skill's name and
		// id.
		if(  num > MultiAttackNum )
		{
			MultiAttackNum = num;
			m_MultiAttackName = asMaster.name;
			m_MultiAttackSkillMasterId = asMaster.id;
		}
	}

	//! 封印スキル
	public void SetSealSkillEffectiveTurn(int effectiveTurn)
	{
		m_SealSkillEffectiveTurn = effectiveTurn;
		// A zero or negative turn count is stored as 0 and clears the SealSkill bit. A positive
		// count does not set the bit.
		if (m_SealSkillEffectiveTurn <= 0)
		{
			m_SealSkillEffectiveTurn = 0;
			SetState(StateBit.SealSkill, false);
		}
	}
	public int GetSealSkillEffectiveTurn()
	{
		return m_SealSkillEffectiveTurn;
	}
    #endregion
}
