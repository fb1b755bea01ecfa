/*
 * Queues enemy damage for each party slot, then plays it back one hit at a time as damage numbers
 * and hit particles. SetDamageEffect prepares a slot with its hit count and colours, AddDamage
 * fills its damage values in order, and StartDamageEffect rewinds every slot's cursor and turns
 * Update on. Update walks the slots in index order and the hits within each slot, spacing hits
 * with a countdown. After the last hit it calls InitEffectInfos, which clears all slots and turns
 * Update off.
 */
using UnityEngine;

public class DamageEffectManager : Singleton<DamageEffectManager>
{
    /// <summary>
    /// 記録した情報
    /// </summary>
    public class DamageEffectInfo
    {
        /// <summary>
        /// Number of hits registered for the slot; zero or less means playback skips the slot.
        /// </summary>
        public int AttackCnt;
        /// <summary>
        /// Shared cursor: AddDamage uses it as the next index to fill, and after StartDamageEffect
        /// resets it, Update uses it as the next hit to show.
        /// </summary>
        public int NowAttackCnt;

        /// <summary>
        /// One value per hit; entries that AddDamage never fills stay 0 and are shown as 0.
        /// </summary>
        public int[] DamageList;
        public bool weeknessFlg;

        public Color HitColor;
        public Color DamageColor;

        public DamageEffectInfo()
        {
        }

        public void Init()
        {
            AttackCnt = 0;
            NowAttackCnt = 0;

            DamageList = null;
            weeknessFlg = false;

            HitColor = Color.white;
            DamageColor = Color.white;
        }
    }

    /// <summary>
    /// One entry per party slot; each entry is created once in Awake and afterwards only reset by
    /// Init.
    /// </summary>
    public DamageEffectInfo[] m_DamageEffects = new DamageEffectInfo[GlobalDefines.PartyMemberMax];

    /// <summary>
    /// Slot being played back; -1 while idle, set to 0 by StartDamageEffect.
    /// </summary>
    int NowId = -1;

    /// <summary>
    /// Seconds left before the next hit is shown.
    /// </summary>
    public float m_EffectCount;

    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < m_DamageEffects.Length; i++)
        {
            m_DamageEffects[i] = new DamageEffectInfo();
        }

        InitEffectInfos();
    }

    /// <summary>
    /// 敵のダメージ演出制御に使われるダメージなどの情報の初期化
    /// </summary>
    public void InitEffectInfos()
    {
        NowId = -1;

        for (int i = 0; i < m_DamageEffects.Length; i++)
        {
            m_DamageEffects[i].Init();
        }

        // Stops Update, so playback stays ended until StartDamageEffect runs again.
        enabled = false;
    }

    /// <summary>
    /// 敵の攻撃情報登録
    /// </summary>
    public void SetDamageEffect(int id, int num, bool week, Color hit, Color dam)
    {
        // Out-of-range ids are ignored.
        if (id < 0 || id >= m_DamageEffects.Length)
            return;

        m_DamageEffects[id].AttackCnt = num;
        // A fresh array replaces any earlier damage values for this slot, and the cursor restarts
        // at 0.
        m_DamageEffects[id].DamageList = new int[num];
        m_DamageEffects[id].weeknessFlg = week;
        m_DamageEffects[id].HitColor = hit;
        m_DamageEffects[id].DamageColor = dam;
        m_DamageEffects[id].NowAttackCnt = 0;
    }

    /// <summary>
    /// ダメージをセットする
    /// </summary>
    public bool AddDamage(int id, int damage)
    {
        if (id < 0 || id >= m_DamageEffects.Length)
            return false;

        // Returns false once the slot is full, so at most AttackCnt values are stored; with num 2,
        // the third call fails.
        if (m_DamageEffects[id].AttackCnt <= m_DamageEffects[id].NowAttackCnt)
            return false;

        m_DamageEffects[id].DamageList[m_DamageEffects[id].NowAttackCnt] = damage;
        m_DamageEffects[id].NowAttackCnt++;

        return true;
    }

    /// <summary>
    /// 演出をスタートさせる
    /// </summary>
    public void StartDamageEffect()
    {
        NowId = 0;

        // The first hit waits for the start delay; each later hit waits BattleEffectDelay.
        m_EffectCount = GlobalDefines.BattleEffectStartDelay;

        for (int i = 0; i < m_DamageEffects.Length; i++)
        {
            // Rewinds the fill cursor so that playback starts at each slot's first hit.
            m_DamageEffects[i].NowAttackCnt = 0;
        }

        enabled = true;
    }

    /// <summary>
    /// 演出
    /// </summary>
    public void Update()
    {
        // Only one hit is shown per frame, however far below zero the countdown has gone.
        m_EffectCount -= Time.deltaTime;

        if (m_EffectCount <= 0.0f)
        {
            // From an empty slot, skips forward to the next slot that has hits; if none remain,
            // playback is finished.
            if (m_DamageEffects[NowId].AttackCnt <= 0)
            {
                bool isDo = false;

                while (NowId < m_DamageEffects.Length)
                {
                    if (m_DamageEffects[NowId].AttackCnt > 0)
                    {
                        isDo = true;
                        break;
                    }
                    NowId++;
                }

                if (!isDo)
                {
                    InitEffectInfos();
                    return;
                }
            }

            Vector3 targetPos;
            Singleton<BattleManager>.Instance.GetDamagePos(out targetPos);

            // The damage number is placed at the unshifted position.
            UIDamageCounter CreateDamage = UICounterFactory.DamageCreate(m_DamageEffects[NowId].DamageList[m_DamageEffects[NowId].NowAttackCnt],
                targetPos,
                0.0f,
                m_DamageEffects[NowId].weeknessFlg, true);
            CreateDamage.SetColor(m_DamageEffects[NowId].DamageColor);

            // ダメージ数値エフェクト

            //　エフェクトの出現中心点とダメージ表示中心点のズレ調整
            targetPos.x = targetPos.x - 0.2f;

            // The particle uses the position shifted 0.2 to the left. Weakness hits use HIT2
            // instead of HIT, and in both cases every child particle system gets the slot's
            // HitColor.
            Effect CreatePart;
            if (!m_DamageEffects[NowId].weeknessFlg)
            {
                CreatePart = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, targetPos);
                // 色変更
                foreach (ParticleSystem each in CreatePart.GetComponentsInChildren<ParticleSystem>())
                {
                    each.startColor = m_DamageEffects[NowId].HitColor;
                }
            }
            else
            {
                CreatePart = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT2, targetPos);
                // 色変更
                foreach (ParticleSystem each in CreatePart.GetComponentsInChildren<ParticleSystem>())
                {
                    each.startColor = m_DamageEffects[NowId].HitColor;
                }
            }

            m_DamageEffects[NowId].NowAttackCnt++;
            if (m_DamageEffects[NowId].AttackCnt <= m_DamageEffects[NowId].NowAttackCnt)
            {
                // Moves to the next slot once all hits of the current slot are shown.
                NowId++;
            }

            if (NowId >= m_DamageEffects.Length)
            {
                InitEffectInfos();
                return;
            }

            // Adding keeps any overshoot: if the countdown reached -0.03 and the delay is 0.2, the
            // next hit comes after 0.17 seconds.
            m_EffectCount += GlobalDefines.BattleEffectDelay;
        }
    }
}
