/*
 * Creates floating number widgets for damage, total damage, healing, experience and soul loss.
 * Each method instantiates its prefab, initializes the component and registers the object with the
 * UIManager singleton, and returns null when instantiation yields nothing. Static fields keep the
 * latest total-damage, experience and party damage counters so that later calls can reuse, finish
 * or release them. Release and ClearPartySubDamageReference drop those references.
 */
using UnityEngine;


class UICounterFactory
{
	/// <summary>
	/// TotalDamageCreate sets this to the newest counter, replacing any earlier one. Release frees
	/// it and clears it.
	/// </summary>
	public static UITotalDamage Total{ get; set; }	
	public static UIDamageCounter DamageCreate(int damage, Vector3 pos, float delay, bool weekness, bool isEnemyDamage)
	{												
		UIDamageCounter ret = null;
		GameObject			obj;
		obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/DamageCounter"), pos, Quaternion.identity) as GameObject;
		if(null != obj){
			UIDamageCounter damageCounter = obj.GetComponent<UIDamageCounter> ();
			damageCounter.Init (damage, delay, weekness, isEnemyDamage);
			Singleton<UIManager>.Instance.AddObject(damageCounter.gameObject);
            ret = damageCounter;
		}
		return ret;
	}

	public static UITotalDamage TotalDamageCreate(int damage, Vector3 pos, float delay)
	{
		GameObject			obj;
		obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/TotalDamage"), pos, Quaternion.identity) as GameObject;
		if(null != obj){
			UITotalDamage damageCounter = obj.GetComponent<UITotalDamage>();

			damageCounter.Init();
			Singleton<UIManager>.Instance.AddObject(damageCounter.gameObject);
            Total = damageCounter;
			damageCounter.SetDelay(delay);
			return damageCounter;
		}
		return null;
	}

	public static UIHealCounter HealCreate(int heal, Vector3 pos)
	{
		GameObject			obj;
		obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/HealCounter"), pos, Quaternion.identity) as GameObject;
		if(null != obj){
            UIHealCounter healCounter = obj.GetComponent<UIHealCounter>();

			healCounter.Init (heal);
			Singleton<UIManager>.Instance.AddObject(healCounter.gameObject);
            return healCounter;
		}
		return null;
	}

	public static UIExpCounter ExpCreate(int exp, Vector3 pos, bool fastLife, UIExpCounter.E_TYPE type = UIExpCounter.E_TYPE.MAX, bool single = false)
	{
        // When single is set and an earlier counter still exists, that counter is reinitialized
        // and returned, and pos is not used. Unity's null comparison treats a destroyed counter as
        // null, so a new one is created in that case.
        if (m_CounterExp != null)
        {
            if (single)
            {
                m_CounterExp.Init(exp, fastLife, type);
                return m_CounterExp;
            }
        }

		GameObject			obj;
		obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/ExpCounter"), pos, Quaternion.identity) as GameObject;
		if(null != obj){
			UIExpCounter expCounter = obj.GetComponent<UIExpCounter>();

			expCounter.Init (exp, fastLife, type);
			Singleton<UIManager>.Instance.AddObject(expCounter.gameObject);
            m_CounterExp = expCounter;
			return expCounter;
		}
		return null;
	}

    public static UISoulSubCounter SoulSubCreate(int soulSub, bool dmgEffect = false)
    {
        GameObject obj;
        // No position is given, so the object keeps the prefab's own placement.
        obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/SoulSubCounter")) as GameObject;
        if (null != obj)
        {
            UISoulSubCounter som_sub_counter = obj.GetComponent<UISoulSubCounter>();

            som_sub_counter.Init(soulSub);
            Singleton<UIManager>.Instance.AddObject(som_sub_counter.gameObject);
            if (dmgEffect)
            {
                som_sub_counter.PlayDamageEffect();
            }

            return som_sub_counter;
        }
        return null;
    }

	/// <summary>
	/// 攻撃数パーティー人数分デメージ数を出すときにつかう専用の
	/// </summary>
	public static UIDamageCounter DamageCreate_PartySub(int damage, Vector3 pos, float delay, bool weekness)
	{
		UIDamageCounter ret = null;
		GameObject			obj;
		obj = Object.Instantiate(AssetLoader.Load("Prefab/UI/DamageCounter"), pos, Quaternion.identity) as GameObject;
		if(null != obj){

			// Only one party damage counter is current at a time. The previous one is asked to end
			// quickly before the new one replaces it.
			if (null != m_PartySubDamage)
			{
				//今あるデメージを素早く表示
				m_PartySubDamage.RequestEnd ();
			}


            ret = obj.GetComponent<UIDamageCounter> ();
			// Party damage is always shown as non-enemy damage.
			ret.Init (damage, delay, weekness, false);
			Singleton<UIManager>.Instance.AddObject(ret.gameObject);


			m_PartySubDamage = ret;

		}
		return ret;
	}



	//この共通クラスがDestroy(gameObject)するまえに実行してもらうことで自分を破棄する準備
	public static void ClearPartySubDamageReference( UIDamageCounter dmgCounter )
	{
		// The field is cleared only when the caller is the current counter, so an older counter
		// ending late does not drop the newer reference.
		if (dmgCounter == m_PartySubDamage) {
			m_PartySubDamage = null;
		}
	}


	static UIDamageCounter m_PartySubDamage;
	static UIExpCounter m_CounterExp;

	public static void Release()
	{
		// Does nothing when no total counter is stored, so repeated calls release it only once.
		if (null == Total) {
			return;
		}
		Total.Release ();
		Total = null;
	}

}
