/*
 * Wraps a one-shot particle effect whose per-frame logic comes from its creator. Awake stops the
 * root particle system, caches every child particle system including inactive ones, and turns
 * Update off. Init stores the handler, turns Update on and registers the effect with EffectData
 * under its id; OnDestroy unregisters it. Update only runs the handler, which decides when to play
 * and when to destroy the object.
 */
using UnityEngine;

/// <summary>
/// 使い捨てエフェクト用MonoBehaviourクラス
/// </summary>
public class Effect : MonoBehaviour
{
	///	更新処理。粒子ごとのものは各ParticleSystem
	///	要はデストロイするかどうか。
	private Handler UpdateHandler = () => { };
    private ParticleSystem[] m_PartSys;

	/// <summary>
	/// -1 marks an effect that has no id yet or has already been destroyed.
	/// </summary>
	EffectData.EffectID m_EffectID = (EffectData.EffectID)(-1);

	#region Parameter
	public EffectData.EffectID effectId{ get{ return m_EffectID; } }
	#endregion

	public void Awake()
	{
		particleSystem.Stop();

        m_PartSys = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);

		enabled = false;
	}
	
	public void Start()
	{
	}
	
	/// <summary>
	/// 初期化。必ず呼んでください。
	/// </summary>		
	/// <param name="update">更新ハンドラ。</param>
	/// <param name="id">エフェクトのID</param>
	public void Init(Handler update, EffectData.EffectID id)
    {
		UpdateHandler = update;

        enabled = true;

		m_EffectID = id;
		EffectData.IncrementEffect(this);
	}
	
	private void Update()
	{
		UpdateHandler();
	}
	
	private void OnDestroy()
	{
		EffectData.DecrementEffect(this);
        m_EffectID = (EffectData.EffectID)(-1);

		if (m_PartSys != null)
        {
            int max = m_PartSys.Length;
            for (int i = 0; i < max; i++)
			    m_PartSys[i] = null;
			m_PartSys = null;
		}
	}

    /// <summary>
    /// エフェクト内で再生中のものがあるか調べる
    /// </summary>
    /// <returns>再生中のものがある場合：true</returns>
    public bool IsPlaying()
    {
        bool ret = false;

		if (m_PartSys != null)
        {
            int max = m_PartSys.Length;
            for (int i = 0; i < max; i++)
            {
                if (m_PartSys[i].isPlaying)
                {
                    ret = true;
                    break;
                }
            }
		}

        return ret;
    }

}
