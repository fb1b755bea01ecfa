using UnityEngine;

/// <summary>
/// プレイヤーライフバークラス.
/// </summary>
public class UILifePlayer : Singleton<UILifePlayer>
{
	/// <summary>
	/// ライフゲージ高さ.
	/// </summary>
	private float m_Life_Cur;

	/// <summary>
	/// ライフ最大値.
	/// </summary>
	private int m_Life_Max;

	/// <summary>
	/// HPゲージオブジェクト.
	/// </summary>
	public GameObject LifeBer;

	/// <summary>
	/// ライフスコア.
	/// </summary>
	[SerializeField] private UILifeCounter m_Counter;

	/// <summary>
	/// ライフバー表示の更新.
	/// </summary>
	private void Update()
	{
		if( Party.InitializeFlg == true )
		{
			SetLife( Party.Life, Party.MaxLife );
		}
	}

	/// <summary>
	/// プレイヤーライフバー表示の初期化
	/// </summary>
	/// <param name="life">Life.</param>
	/// <param name="maxLife">Max life.</param>
	public void Init(int life, int maxLife)
	{
		// Skips the redraw when the values already match.
		if ((m_Life_Cur != life) || (m_Life_Max != maxLife))
		{
			m_Life_Cur = life;
			m_Life_Max = maxLife;
			UpdateLife();
		}
	}

	/// <summary>
	/// ライフバー表示の更新.
	/// </summary>
	/// <param name="life">現在のライフ</param>
	/// <param name="maxLife">最大ライフ</param>
	public void SetLife(int life, int maxLife)
	{
		bool isUpdate = false;

		// 最大ライフが異なる場合は更新
		if (m_Life_Max != maxLife)
		{
			m_Life_Max = maxLife;
			isUpdate = true;
		}

		int castLife = (int)m_Life_Cur;
		// Healing jumps to the new value at once and plays the recovery effect.
		if (castLife < life)
		{
			//HP回復時のエフェクト
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.RECOVERY_BAR, LifeBer.transform.position, false);

			m_Life_Cur = life;
			isUpdate = true;

		}
		else if (castLife > life)
		{
			// Damage eases toward the new life at a rate of 5 per second, so the bar drains over
			// several frames rather than snapping.
			m_Life_Cur = Mathf.Lerp(m_Life_Cur, life, 5.0f * Time.deltaTime);
			if( m_Life_Cur < 0.0f )
			{
				m_Life_Cur = 0.0f;
			}
			isUpdate = true;
		}
		else
		{
			// The fractional leftover is cut to a whole number once the truncated value reaches
			// the target, which stops the easing.
			m_Life_Cur = castLife;
		}

		if (isUpdate)
		{
			UpdateLife();
		}
	}

	/// <summary>
	/// ライフバーの更新.
	/// </summary>
	private void UpdateLife()
	{
		// Max life must be non-zero; the ratio is written into the x scale, so the bar shrinks
		// horizontally.
		float yScale = m_Life_Cur / m_Life_Max;
		Vector3 localPos = transform.localScale;
		localPos.x = yScale;
		transform.localScale = localPos;
		m_Counter.UpdateSprite();	
	}
}
