/*
 * Gathers the accessories a unit has equipped and the stat bonuses they give, and answers lookups
 * such as element boosts, chain support and count-scaled attack gains. Init resets every total,
 * builds at most six accessories from master data through AccessoryFactory, records each
 * accessory's type in a bitset, pairs accessories through AccessoryBase.CheckMultiple, then passes
 * this object to each accessory's InitSecond and CalcFixedParams. The Add methods accumulate into
 * the totals, the Set methods overwrite a single value, and the Get methods either read those
 * totals or walk the accessory list again, mostly after a bitset check that skips the walk when no
 * matching type is equipped. Release tears down the accessories but leaves the totals as they
 * were.
 */
using UnityEngine;

/// <summary>
/// アクセサリー.
/// 装備品として拡張した.
/// </summary>
public class AccessoryEquipment
{
    /// <summary>
    /// Number of 32-bit words in the equipped-type bitset; with one word, only type values 0 to 31
    /// can be recorded.
    /// </summary>
    private const int ACCESSORY_FLAG_NUM = 1;

    /// <summary>
    /// アクセサリー群.
    /// </summary>
    public AccessoryBase[] m_Accessories;

    // 基本パラメータ.
    private int m_LifeEnhance = 0;
    private int m_LifeMag = 0;
    private int m_AtkEnhance = 0;
    private int m_AtkMag = 0;
    private int m_HealEnhance = 0;
    private int m_HealMag = 0;
    /// <summary>
    /// Indexed by the client attribute value that ConvertServerToClient.ConvertAttribute returns;
    /// allocated once in ClearParams with UnitAttribute.NUM slots and then zeroed in place on each
    /// reset.
    /// </summary>
    private int[] m_ElementEnhance;

    //　拡張パラメータ.
    private int m_DragonEnhance = 0;
    private int m_SpAttackGradeUp = 0;
    private int m_CutInGradeUp = 0;
    private int m_WeaknessEnhance = 0;
    /// <summary>
    /// Same indexing and allocation as m_ElementEnhance; a slot turns true once any call enchants
    /// that attribute and stays true until the next reset.
    /// </summary>
    private bool[] m_EnchantAttribute;
    private int m_SpDefenceRate = 0;
    private int m_FirstAtkRate = 0;
    private int m_CounterRate = 0;
    private int m_CounterAtkEnhance = 0;
    private int m_MobKillerEnhance = 0;
    private int m_AttriPanelGradeUp = 0;

    // 割合
    private int m_LifeEnhanceScale;
    private int m_AtkEnhanceScale;
    private int m_HealEnhanceScale;

	/// <summary>
	/// Each of these three holds one value, replaced by its Set method rather than summed.
	/// </summary>
	private int m_ChaseDamageEnhance = 0;		// 追撃ダメージアップ.
	private int m_CounterDamageEnhance = 0;		// カウンターダメージアップ.
	private int m_InitialSoulUp = 0;			// 初期ソウルアップ.

    /// <summary>
    /// Bitset of equipped accessory types: type value a sits in word a &gt;&gt; 5 at bit a % 32.
    /// </summary>
    private int[] m_equipFlags = new int[ACCESSORY_FLAG_NUM];
	

	/// <summary>
	/// プロパティ:ライフ加算値を取得.
	/// </summary>
	public int lifeEnhance
	{
		get{ return m_LifeEnhance; }
	}

	/// <summary>
	/// プロパティ:ライフ倍率値を取得.
	/// </summary>
	public int lifeMag
	{
		get{ return m_LifeMag; }
	}

	/// <summary>
	/// プロパティ:攻撃力加算値を取得.
	/// </summary>
	public int atkEnhance
	{
		get{ return m_AtkEnhance; }
	}

	/// <summary>
	/// プロパティ:攻撃力倍率値を取得.
	/// </summary>
	public int atkMag
	{
		get{ return m_AtkMag; }
	}

	/// <summary>
	/// プロパティ:回復力加算値を取得.
	/// </summary>
	public int healEnhance
	{
		get{ return m_HealEnhance; }
	}

	/// <summary>
	/// プロパティ:回復力倍率値を取得.
	/// </summary>
	public int healMag
	{
		get{ return m_HealMag; }
	}

	/// <summary>
	/// プロパティ:属性強化ブースト値を取得.
	/// </summary>
	public int[] elementEnhance
	{
		// Returns the internal array itself, so a caller's writes change the stored boosts, and
		// the same instance survives later resets.
		get{ return m_ElementEnhance; }
	}

	/// <summary>
	/// プロパティ:ドラゴン強化ブースト値を取得.
	/// </summary>
	public int dragonEnhance
	{
		get{ return m_DragonEnhance; }
	}

	/// <summary>
	/// プロパティ:スキルLVアップ値を取得.
	/// </summary>
	public int spAttackGradeUp
	{
		get{ return m_SpAttackGradeUp; }
	}

	/// <summary>
	/// プロパティ:カットインLVアップ値を取得.
	/// </summary>
	public int cutInGradeUp
	{
		get{ return m_CutInGradeUp; }
	}

	/// <summary>
	/// プロパティ:弱点強化値を取得.
	/// </summary>
	public int weaknessEnhance
	{
		get{ return m_WeaknessEnhance; }
	}

	/// <summary>
	/// プロパティ:属性付与フラグ値を取得.
	/// </summary>
	public bool[] enchantAttribute
	{
		// Like elementEnhance, this hands out the live internal array, not a copy.
		get{ return m_EnchantAttribute; }
	}

	/// <summary>
	/// プロパティ:SP防御力倍率値を取得.
	/// </summary>
	public int spDefenceRate
	{
		get{ return m_SpDefenceRate; }
	}

	/// <summary>
	/// プロパティ:先行攻撃倍率値を取得.
	/// </summary>
	public int firstAtkRate
	{
		get{ return m_FirstAtkRate; }
	}

	/// <summary>
	/// プロパティ:カウンター攻撃倍率値を取得.
	/// </summary>
	public int counterRate
	{
		get{ return m_CounterRate; }
	}

	/// <summary>
	/// プロパティ:カウンター攻撃加算値を取得.
	/// </summary>
	public int counterAtkEnhance
	{
		get{ return m_CounterAtkEnhance; }
	}

	/// <summary>
	/// プロパティ:モブキラー加算値を取得.
	/// </summary>
	public int mobKillerEnhance
	{
		get{ return m_MobKillerEnhance; }
	}

	/// <summary>
	/// プロパティ:ステータスLVアップ値を取得.
	/// </summary>
	public int attriPanelGradeUp
	{
		get{ return m_AttriPanelGradeUp; }
	}

	/// <summary>
	/// プロパティ:ライフ倍率値を取得.
	/// </summary>
	public int lifeEnhanceScale
	{
		get{ return m_LifeEnhanceScale; }
	}

	/// <summary>
	/// プロパティ:攻撃力倍率値を取得.
	/// </summary>
	public int atkEnhanceScale
	{
		get{ return m_AtkEnhanceScale; }
	}

	/// <summary>
	/// プロパティ:回復力倍率値を取得.
	/// </summary>
	public int healEnhanceScale
	{
		get{ return m_HealEnhanceScale; }
	}

	/// <summary>
	/// プロパティ:追撃時ダメージ値を取得.
	/// </summary>
	public int chaseDamageEnhance
	{
		get { return m_ChaseDamageEnhance; }
	}

	/// <summary>
	/// プロパティ:カウンター時ダメージ値を取得.
	/// </summary>
	public int counterDamageEnhance
	{
		get { return m_CounterDamageEnhance; }
	}

	/// <summary>
	/// プロパティ:初期ソウル値を取得.
	/// </summary>
	public int initialSoulUp
	{
		get { return m_InitialSoulUp; }
	}

	/// <summary>
	/// ライフ上昇値を足す.
	/// </summary>
	/// <param name="val">増加エンハンス値.</param>
	public void AddLifeEnhance(int val)
	{
		// Every Add method sums into its total with no upper bound, and a negative val lowers the
		// total.
		m_LifeEnhance += val;
	}

	/// <summary>
	/// ライフ倍率を上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddLifeMag(int val)
	{
		m_LifeMag += val;
	}

	/// <summary>
	/// 攻撃力上昇値を足す.
	/// </summary>
	/// <param name="val">増加エンハンス値.</param>
	public void AddAtkEnhance(int val)
	{
		m_AtkEnhance += val;
	}

	/// <summary>
	/// 攻撃力を倍率で上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddAtkMag(int val)
	{
		m_AtkMag += val;
	}

	/// <summary>
	/// 回復力上昇値を足す.
	/// </summary>
	/// <param name="val">増加エンハンス値.</param>
	public void AddHealEnhance(int val)
	{
		m_HealEnhance += val;
	}

	/// <summary>
	/// 回復力を倍率で上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddHealMag(int val)
	{
		m_HealMag += val;
	}

	/// <summary>
	/// 属性攻撃の攻撃力を上げる.
	/// </summary>
	/// <param name="attribute">属性.</param>
	/// <param name="val">倍率値.</param>
	public void AddElementEnhance(int attribute, int val)
	{
		// Attribute values of zero or below are ignored; a positive server value is converted to
		// the client enum and used as the array index.
		if (attribute > 0)
		{
			PlayerUnitData.UnitAttribute a = ConvertServerToClient.ConvertAttribute(attribute);
			m_ElementEnhance[(byte)a] += val;
		}
	}

	/// <summary>
	/// ドラゴンの攻撃力を上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddDragonEnhance(int val)
	{
		m_DragonEnhance += val;
	}

	/// <summary>
	/// ターボを上げる,
	/// </summary>
	/// <param name="val">増加ターボ値.</param>
	public void AddSpAttackGradeUp(int val)
	{
		m_SpAttackGradeUp += val;
	}

	/// <summary>
	/// カットインを上げる.
	/// </summary>
	/// <param name="val">増加カットイン値.</param>
	public void AddCutInGradeUp(int val)
	{
		m_CutInGradeUp += val;
	}

	/// <summary>
	/// 弱点の攻撃力を上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddWeaknessEnhance(int val)
	{
		m_WeaknessEnhance += val;
	}

	/// <summary>
	/// 属性付与を行う.
	/// </summary>
	/// <param name="attribute">属性.</param>
	public void AddElementEnchant(int attribute)
	{
		if (attribute > 0)
		{
			PlayerUnitData.UnitAttribute a = ConvertServerToClient.ConvertAttribute(attribute);
			// This only sets flags; no method clears a single attribute, and only ClearParams
			// clears all of them.
			m_EnchantAttribute[(byte)a] = true;
		}
	}

	public void AddSpDefenceRate(int val)
	{
		m_SpDefenceRate += val;
	}

	/// <summary>
	/// 先方攻撃の倍率を上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddFirstAtkRate(int val)
	{
		m_FirstAtkRate += val;
	}

	/// <summary>
	/// カウンター攻撃に適応.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddCounterRate(int val)
	{
		m_CounterRate += val;
	}

	/// <summary>
	/// カウンター加算値を足す.
	/// </summary>
	/// <param name="val">増加加算値.</param>
	public void AddCounterAtkEnhance(int val)
	{
		m_CounterAtkEnhance += val;
	}

	/// <summary>
	/// モブキラー加算値を足す.
	/// </summary>
	/// <param name="val">増加加算値.</param>
	public void AddMobKillerEnhance(int val)
	{
		m_MobKillerEnhance += val;
	}

	/// <summary>
	/// ステータスLVアップを足す.
	/// </summary>
	/// <param name="val">増加LV値.</param>
	public void AddAttriPanelGradeUp(int val)
	{
		m_AttriPanelGradeUp += val;
	}

	/// <summary>
	/// ライフ倍率を上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddLifeEnhanceScale(int val)
	{
		m_LifeEnhanceScale += val;
	}

	/// <summary>
	/// 攻撃力を倍率で上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddAtkEnhanceScale(int val)
	{
		m_AtkEnhanceScale += val;
	}

	/// <summary>
	/// 回復力を倍率で上げる.
	/// </summary>
	/// <param name="val">倍率値.</param>
	public void AddHealEnhanceScale(int val)
	{
		m_HealEnhanceScale += val;
	}

	/// <summary>
	/// 属性が付与されているかの判定.
	/// </summary>
	/// <returns><c>true</c>, if element enchant was ised, <c>false</c> otherwise.</returns>
	/// <param name="attribute">属性.</param>
	public bool IsElementEnchant(int attribute)
	{
		// Mirrors AddElementEnchant: a value of zero or below counts as not enchanted and the
		// array is not read.
		if (attribute > 0)
		{
			PlayerUnitData.UnitAttribute a = ConvertServerToClient.ConvertAttribute(attribute);
			return m_EnchantAttribute[(byte)a];
		}

		return false;
	}

	/// <summary>
	/// アクセサリー全てに指定関数を実行する.
	/// </summary>
	/// <param name="action">実行関数.</param>
	public void ForEachAccessory(ActionAcce action)
	{
		// Skips a null array and null slots, so the callback only ever receives a non-null
		// accessory.
		if(m_Accessories == null){ return; }
		int len = m_Accessories.Length;
		for(int i = 0; i < len; ++i){
			AccessoryBase acce = m_Accessories[i];
			if(acce != null) {
				action(acce);
			}
		}
	}

	/// <summary>
	/// 初期処理.
	/// </summary>
	/// <param name="acces">アクセサリー情報.</param>
	public void Init(MasterDataRTD.AccessoryData[] acces)
	{
        // Totals and equip flags are reset first, so a repeated Init starts from clean values;
        // with null input only this reset takes place.
        ClearParams();

		if(acces == null){
			return;
		}

		int num = acces.Length;
		// Entries past the sixth are dropped: for 8 entries only indices 0 to 5 become
		// accessories.
		const int maxEquip = 6;
		if (num > maxEquip) {
			num = maxEquip;
		}
		m_Accessories = new AccessoryBase[num];
		for(int i = 0; i < num; ++i){
			if(acces[i] != null){
				m_Accessories[i] = AccessoryFactory.Create(acces[i].master);
			}
			else{
				m_Accessories[i] = null;
			}

			if(m_Accessories[i] != null){
				// The flag comes from the created accessory's master type, so an entry that
				// produced no accessory sets no flag.
				SetEquipment((AccessoryType)m_Accessories[i].m_AcceMaster.type);
			}
		}

		// The outer loop stops one short of the end because the last slot has no later partner;
		// each non-null accessory not yet reported by IsMultiple is paired with every later slot,
		// empty ones included.
		for(int i = 0; i < num - 1; ++i){
			AccessoryBase acce = m_Accessories[i];
			if(acce != null
			&& !acce.IsMultiple()){
				for(int j = i + 1; j < num; ++j){
					AccessoryBase   nextAcce = m_Accessories[j];
					AccessoryBase.CheckMultiple(acce, nextAcce);
				}
			}
		}

        // Runs only after every pair has gone through CheckMultiple, so each accessory's multiple
        // state is settled before InitSecond receives this object.
        for (int i = 0; i < num; ++i)
        {
            if (m_Accessories[i] != null)
            {
                m_Accessories[i].InitSecond(this);
            }
        }

        // The fixed-value pass comes last, after every InitSecond has run.
        CalcFixedParams();
	}

    /// <summary>
    /// Returns every total to its starting value: 0 for sums, 100 for the three scales, false for
    /// all enchant slots, and an empty equip bitset.
    /// </summary>
    public void ClearParams()
    {
        m_LifeEnhance = 0;
        m_LifeMag = 0;
        m_AtkEnhance = 0;
        m_AtkMag = 0;
        m_HealEnhance = 0;
        m_HealMag = 0;
        m_DragonEnhance = 0;
        m_SpAttackGradeUp = 0;
        m_CutInGradeUp = 0;
        m_SpDefenceRate = 0;
        m_FirstAtkRate = 0;
        m_WeaknessEnhance = 0;
        m_CounterRate = 0;
        m_CounterAtkEnhance = 0;
        m_MobKillerEnhance = 0;
        m_AttriPanelGradeUp = 0;
        m_LifeEnhanceScale = 100;
        m_AtkEnhanceScale = 100;
        m_HealEnhanceScale = 100;
        int num = (int)PlayerUnitData.UnitAttribute.NUM;

        // The arrays are created only on the first reset; later resets reuse them, so references
        // handed out by the array properties stay valid.
        if (m_ElementEnhance == null)
        {
            m_ElementEnhance = new int[num];
        }
        if (m_EnchantAttribute == null)
        {
            m_EnchantAttribute = new bool[num];
        }
        for (int i = 0; i < num; ++i)
        {
            m_ElementEnhance[i] = 0;
            m_EnchantAttribute[i] = false;
        }

        m_ChaseDamageEnhance = 0;
        m_CounterDamageEnhance = 0;
        m_InitialSoulUp = 0;

        ClearEquipFlags();
    }

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Release()
	{
		// Each accessory gets its own Release before its slot is cleared; the stat totals and
		// equip flags are left untouched, so IsEquipment still reports the old types until the
		// next ClearParams.
		if(m_Accessories != null)
		{
			int num = m_Accessories.Length;
			for(int i = 0; i < num; ++i){
				if(m_Accessories[i] != null){
					m_Accessories[i].Release();
				}
				m_Accessories[i] = null;
			}
			m_Accessories = null;
		}
	}

	/// <summary>
	/// アクセサリーを装備しているかの判定.
	/// </summary>
	/// <param name="type">判定アクセサリータイプ.</param>
	public bool IsEquipment(AccessoryType type)
	{
        int a = (int)type;
        // Example: type 17 reads word 0 and tests the bit 1 << 17.
        return (m_equipFlags[a >> 5] & (1 << (a % 32))) != 0;
	}

    private void SetEquipment(AccessoryType type)
    {
        int a = (int)type;
        // For a non-negative a, (a % 32) & 31 equals a % 32, so this writes the same bit that
        // IsEquipment reads.
        m_equipFlags[a >> 5] |= (1 << ((a % 32) & 31));
    }

    private void ClearEquipFlags()
    {
        int c = ACCESSORY_FLAG_NUM;
        for (int i = 0, num = c; i < num; ++i)
        {
            m_equipFlags[i] = 0;
        }
    }

	/// <summary>
	/// Each non-null accessory receives this object; m_Accessories must already be set, as Init
	/// does before calling this.
	/// </summary>
	public void CalcFixedParams()
	{
		int len = m_Accessories.Length;
		for(int i = 0; i < len; ++i){
			if(m_Accessories[i] != null){
				m_Accessories[i].CalcFixedParams(this);
			}
		}
	}
    
    public int GetElementEnhance(int enemyAttr)
    {
		int res = 0;
		// The enemy's server attribute is converted to the client enum and read straight from the
		// array that AddElementEnhance fills.
		PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(enemyAttr);
		res = m_ElementEnhance[(byte)attr];
        return res;
    }

    public int GetChainSupport(PlayerUnitData.Class unitClass)
    {
        // The bitset test comes first, so the list is walked only when one of the two chain
        // support types is equipped.
        if (IsEquipment(AccessoryType.CHAIN_SUPPORT) == false
        &&  IsEquipment(AccessoryType.CHAIN_SUPPORT_ELE_ENH_PARAM) == false)
        { return 0; }
        int value = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if(master != null)
            {
                // CHAIN_SUPPORT adds num_01 while CHAIN_SUPPORT_ELE_ENH_PARAM adds su_a1, and
                // either counts only when AccessoryUtils.IsEqualStlyeAndClass accepts the unit
                // class; two matching accessories with 10 and 5 give 15.
                if (master.type == (int)AccessoryType.CHAIN_SUPPORT)
                {
                    if (AccessoryUtils.IsEqualStlyeAndClass(master, unitClass))
                    {
                        value += master.num_01;
                    }
                }
                else if (master.type == (int)AccessoryType.CHAIN_SUPPORT_ELE_ENH_PARAM)
                {
                    if (AccessoryUtils.IsEqualStlyeAndClass(master, unitClass))
                    {
                        value += master.su_a1;
                    }
                }
            }
            
        });
        return value;
    }

    public bool IsAppendAttribute(PlayerUnitData.UnitAttribute isAttribute)
    {
        // Takes the client attribute directly, with no server conversion and no check for zero,
        // unlike IsElementEnchant.
        return m_EnchantAttribute[(byte)isAttribute];
    }

    public int GetAttackEnemyDelayRate()
    {
        // After the bitset check, num_01 is summed over every equipped ATTACK_ENEMY_DELAY
        // accessory.
        if (IsEquipment(AccessoryType.ATTACK_ENEMY_DELAY) == false)
        { return 0; }
        int equipEffectDellayRate = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master.type == (int)AccessoryType.ATTACK_ENEMY_DELAY)
            {
                equipEffectDellayRate += master.num_01;
            }
        });
        return equipEffectDellayRate;
    }

    public int ExecAttackLifeRecover()
    {
        // Same pattern: bitset check, then num_01 summed over each ATTACK_LIFE_RECOVER accessory.
        if (IsEquipment(AccessoryType.ATTACK_LIFE_RECOVER) == false) { return 0; }
        int equipEffectLifeRecover = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master.type == (int)AccessoryType.ATTACK_LIFE_RECOVER)
            {
                equipEffectLifeRecover += master.num_01;
            }
        });
        return equipEffectLifeRecover;
    }

    public int GetAttackPowerRise(int AtackTurnCount)
    {

        // A turn count of zero returns 0 before the list is walked.
        if (AtackTurnCount == 0) { return 0; }
        if (IsEquipment(AccessoryType.ATTACK_POWER_RISE) == false) { return 0; }

        int attackMax = 0;
        int attackEnhance = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master != null)
            {
                // Matching uses the raw type value 13; the per-turn gains add up, while the cap is
                // the largest num_02 among them, not their sum.
                if (master.type == 13)
                {
                    attackEnhance += master.num_01;
                    if (master.num_02 > attackMax)
                    {
                        attackMax = master.num_02;
                    }
                }
            }
        });

        // Example: gains 5 and 3 with caps 20 and 30 give 8 per turn and a cap of 30, so 3 turns
        // yield 24 and 5 turns yield 40, cut to 30.
        int value = attackEnhance * AtackTurnCount;
        if (value > attackMax) {
            value = attackMax;
        }

        return value;
    }

    public int GetAttributeCorrectionsStartUp()
    {
        // There is no bitset check here, so the list is always walked; num_01 is summed for type
        // 15.
        int equipEffectCorrectionCount = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master.type == 15)
            {
                equipEffectCorrectionCount += master.num_01;
            }
        });
        return equipEffectCorrectionCount;
    }

    public int GetTreasureSoul()
    {
        // Once the bitset shows TREASURE_SOUL, num_01 is summed over accessories of type 16.
        if (IsEquipment(AccessoryType.TREASURE_SOUL) == false) { return 0; }
        int equipEffectGetSoul = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master.type == 16)
            {
                equipEffectGetSoul += master.num_01;
            }
        });
        return equipEffectGetSoul;
    }

    public int GetStepsAtkEnhance(int StepCount)
    {
        // Same sum-and-cap rule as GetAttackPowerRise for type 17: num_01 is summed and multiplied
        // by the step count, then capped at the largest num_02; a step count of 0 gives 0.
        if (IsEquipment(AccessoryType.ATTACK_ENHANCE_STEPS) == false) { return 0; }
        int attackMax = 0;
        int attackEnhance = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master != null)
            {
                if (master.type == 17)
                {
                    attackEnhance += master.num_01;
                    if (master.num_02 > attackMax)
                    {
                        attackMax = master.num_02;
                    }
                }
            }
        });

        int value = StepCount * attackEnhance;
        if (value > attackMax)
        {
            value = attackMax;
        }
        return value;
    }

    public int GetKnockDownAtkEnhance(int knockDownCount)
    {
        // Same sum-and-cap rule for type 18 with the knockdown count as multiplier; gains 4 and 4
        // with cap 25 give 8 per knockdown, so 4 knockdowns yield 32, cut to 25.
        if (IsEquipment(AccessoryType.ATTACK_ENHANCE_KNOCKDOWN) == false) { return 0; }

        int attackMax = 0;
        int equipEffectAtkEnhance = 0;
        ForEachAccessory((acce) =>
        {
            var master = acce.m_AcceMaster;
            if (master.type == 18)
            {
                equipEffectAtkEnhance += master.num_01;
                if (master.num_02 > attackMax)
                {
                    attackMax = master.num_02;
                }
            }
        });
        int totalEnhance = equipEffectAtkEnhance * knockDownCount;
        if (totalEnhance > attackMax)
        {
            totalEnhance = attackMax;
        }
        return totalEnhance;
    }

    // モブキラー.
    public int GetMobKillerEnhance(bool isBoss)
    {
        // Bosses get no bonus; any other target gets the stored mobKillerEnhance total.
        if (isBoss == false)
        {
            return mobKillerEnhance;
        }
        return 0;
    }

	// 追撃ダメージアップ値を保持.
	public void SetChaseDamageUp(int damage)
	{
		// Overwrites the stored value, so only the last call counts until ClearParams sets it back
		// to 0.
		m_ChaseDamageEnhance = damage;
	}

	// カウンターダメージアップ値を保持.
	public void SetCounterDamageUp(int damage)
	{
		m_CounterDamageEnhance = damage;
	}

	// 初期ソウル値をアップ.
	public void SetInitialSoulUp(int soul)
	{
		m_InitialSoulUp = soul;
	}

    /// <summary>
    /// Callback type that ForEachAccessory invokes for each non-null accessory.
    /// </summary>
    public delegate void ActionAcce(AccessoryBase acce);
};
