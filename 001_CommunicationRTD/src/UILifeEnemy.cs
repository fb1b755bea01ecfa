/*
 * Drives an enemy's HP bar. Init colours it by attribute and sizes both LifeBar objects to
 * Life/MaxLife, StartAnimation shrinks them toward the damaged value over ProcessFrame Update
 * calls, and UpdateLifeBar snaps them to the enemy's real life. m_CalcLife carries the expected
 * life across damage calls, and every Update MoveCursol keeps PreDamage at the end of the first
 * slice sprite.
 */
using System;
using UnityEngine;

/// <summary>
/// エネミーライフバークラス.
/// </summary>
public class UILifeEnemy : MonoBehaviour
{
	/// <summary>
	/// ステータス.
	/// </summary>
	public enum STATUS
	{
		STOP,    //処理中断.
		PLAY,    //処理実行.
	}

	/// <summary>
	/// エネミーHPゲージアニメーションフレーム数.
	/// </summary>
	public const int ProcessFrame = 5;

	/// <summary>
	/// 参照用エネミー.
	/// </summary>
	private Enemy m_targetEnemy;

	/// <summary>
	/// HPゲージサイズ.
	/// </summary>
	private float m_LifeScale;

	/// <summary>
	/// HPゲージオブジェクト.
	/// </summary>
	public GameObject[] LifeBar;

	/// <summary>
	/// HPゲージスプライト.
	/// </summary>
	public UISlicedSprite[] SliceSprite;

	/// <summary>
	/// 過去ダメージゲージ.
	/// </summary>
	public UISprite PreDamage;

	/// <summary>
	/// 前の座標.
	/// </summary>
	private Vector3 PrePosition;

	/// <summary>
	/// HPゲージスプライトアニメーション.
	/// </summary>
	public Animation m_Animation;

	/// <summary>
	/// 処理実行ステータス.
	/// </summary>
	public STATUS m_Status = STATUS.STOP;

	/// <summary>
	/// ダメージ差分.
	/// </summary>
	public float m_DamageSpeed = 0f;

	/// <summary>
	/// 処理フレームカウント.
	/// </summary>
	public int m_FrameCount = 0;

	/// <summary>
	/// 現在HPゲージ設定.
	/// </summary>
	public int m_EnemyLife = 0;

	/// <summary>
	/// 現在HPゲージ計算用.
	/// </summary>
	private int m_CalcLife = 0;

	/// <summary>
	/// 実行前に初期化.
	/// </summary>
	private void Awake()
	{
		// 過去ダメージゲージは最前面の位置を設定する
		if( PreDamage != null )
		{
			Vector3 localpos;
			localpos 	= PreDamage.transform.localPosition;
			localpos.z 	= -10f;
			PreDamage.transform.localPosition = localpos;
		}
	}

	/// <summary>
	/// 毎フレーム更新処理.
	/// </summary>
	private void Update()
	{
		MoveCursol();
		switch( m_Status )
		{
		case STATUS.STOP:

			break;

		case STATUS.PLAY:

			// With ProcessFrame 5, PlayAnimation runs on frames 0 to 4 and the sixth Update stops,
			// so the bar moves by m_DamageSpeed five times.
			if( m_FrameCount >= ProcessFrame )
			{
				StopAnimation();
			}
			//アニメーション実行.
			else
			{
				PlayAnimation();
			}
			m_FrameCount++;
			break;
		}
	}

	/// <summary>
	/// アニメーション実行.
	/// </summary>
	public void PlayAnimation()
	{
		// HPゲージサイズを徐々に小さくする
		m_LifeScale -= m_DamageSpeed;
		// ０以下にならないようにする
		if( m_LifeScale <= 0f )
		{
			// Damage beyond the remaining life makes m_DamageSpeed push past zero; this holds the
			// bar at empty.
			m_LifeScale = 0f;
		}
		// HPゲージにサイズを適応
		LifeBar[0].transform.localScale = new Vector3( m_LifeScale, 1f, 1f );
		LifeBar[1].transform.localScale = new Vector3( m_LifeScale, 1f, 1f );
	}

	/// <summary>
	/// アニメーション開始.
	/// </summary>
	public void StartAnimation( int damage, bool playAnime )
	{
		// A hit arriving mid-animation first runs the remaining steps at once, so the previous
		// damage is fully shown before the new one starts.
		if( m_Status == STATUS.PLAY )
		{
			while( m_FrameCount < ProcessFrame )
			{
				PlayAnimation ();
				m_FrameCount ++;
			}
			StopAnimation ();
			if( m_Animation.isPlaying )
			{
				m_Animation.Stop ();
			}
		}

		// アニメーション開始.
		if( playAnime )
		{
			// ライフ減少アニメーションオブジェクトを再生.
			m_Animation.Play();
		}




		float max_life = ( float )m_targetEnemy.MaxLife;
		
		// 現在HPを現在のライフに
		m_EnemyLife = m_CalcLife;
		
		// 現在HPを差し引く
		m_CalcLife -= damage;
		
		// フレームカウントを初期化
		m_FrameCount = 0;
		
		// 現在ライフ
		m_LifeScale = ( float )m_EnemyLife / max_life;
		
		// 対象ライフ
		float life = ( float )m_LifeScale;
		
		// ダメージ後ライフ
		float damage_life = ( float )( ( m_EnemyLife - damage ) / max_life );
		
		// 処理フレーム数で割る
		m_DamageSpeed = ( life - damage_life ) / ProcessFrame;
		
		// ステータスを変更
		m_Status = STATUS.PLAY;
	}

	/// <summary>
	/// アニメーション停止.
	/// </summary>
	public void StopAnimation()
	{
		// ダメージ差分
		m_DamageSpeed = 0f;
		
		// フレームカウントを初期化
		m_FrameCount = 0;
		
		// ステータスを変更
		m_Status = STATUS.STOP;
	}

	/// <summary>
	/// Moves SliceSprite[0] to x equal to its own x scale, reads its world position, puts PreDamage
	/// there at local z -20, then restores the original position, so PreDamage follows the bar
	/// width while the slice sprite ends where it started.
	/// </summary>
	public void MoveCursol()
	{
		// 座標を取る
		Vector3 localpos;
		localpos = SliceSprite[0].transform.localPosition;

		// ステータスバーを左に移動
		SliceSprite[0].transform.localPosition = new Vector3( SliceSprite[0].transform.localScale.x, 
		                                                     SliceSprite[0].transform.localPosition.y, 
		                                                     SliceSprite[0].transform.localPosition.z );

		// 前の座標を格納
		PrePosition = SliceSprite[0].transform.position;

		// 座標を代入
		PreDamage.transform.position = PrePosition;
		
		// 位置を調整
		Vector3 localpos2;
		localpos2 		= PreDamage.transform.localPosition;
		localpos2.z 	= -20f;

		PreDamage.transform.localPosition 	= localpos2;
		SliceSprite[0].transform.localPosition = localpos;
	}

	/// <summary>
	/// ライフバー表示の初期化.
	/// </summary>
	public void Init(Enemy targetEnemy )
	{
		m_targetEnemy = targetEnemy;
		Enemy et = m_targetEnemy;
		// targetEnemy must not be null; its attribute, converted to client form, indexes
		// EffectAttributeColor for the bar colour.
		SliceSprite[ 0 ].color = GlobalDefines.EffectAttributeColor[ ( byte )ConvertServerToClient.ConvertAttribute( et.Attribute ) ];

		float lifeScale = 1f;
		if( et != null )
		{
			lifeScale = ( float )et.Life / ( float )et.MaxLife;
		}
		
		LifeBar[0].transform.localScale = new Vector3( lifeScale, 1f, 1f );
		LifeBar[1].transform.localScale = new Vector3( lifeScale, 1f, 1f );
		m_LifeScale = lifeScale;

		m_CalcLife = et.Life;

		MoveCursol ();
	}

	/// <summary>
	/// ライフバー表示の更新.
	/// </summary>
	public void UpdateLifeBar()
	{
		Enemy et = m_targetEnemy;
		if( et == null )
		{
			return;
		}

		float lifeScale = ( float )et.Life / ( float )et.MaxLife;

		LifeBar[0].transform.localScale = new Vector3( lifeScale, 1f, 1f );
		LifeBar[1].transform.localScale = new Vector3( lifeScale, 1f, 1f );
		m_LifeScale = lifeScale;

		m_CalcLife = et.Life;

		// Snapping to the real life also ends any running damage animation.
		StopAnimation();
	}

	/// <summary>
	/// ライフバー表示の更新.
	/// </summary>
	public void UpdateLifeBar( int damage )
	{
		Enemy et = m_targetEnemy;
		if( null != et )
		{
			// Previews damage on LifeBar[0] only, clamped at zero, leaving m_CalcLife and
			// LifeBar[1] alone; e.g. life 300, damage 500 gives scale 0.
			int life = et.Life - damage;
			float lifeScale = ( float)life / ( float)et.MaxLife;
			if( lifeScale <= 0f )
			{
				lifeScale = 0f;
			}
			LifeBar[0].transform.localScale = new Vector3( lifeScale, 1f, 1f );
		}
	}

	public void SetActivePreDamage( bool isActive )
	{
		if( PreDamage != null )
		{
			PreDamage.gameObject.SetActive( isActive );
		}
	}
}
