/*
 * Animates a number on a UISkillCounter like a slot reel, and Init must run first to assign the
 * counter. AnimationSlot is called repeatedly and advances the number on every fifth call,
 * wrapping to 0 instead of showing 9, with a sound. AnimationFinish then chooses and shows the
 * final multiplier.
 */
using UnityEngine;

// スロットアニメーションを動かします
// 演出をするスクリプト
public sealed class SlotAnimation : MonoBehaviour
{
	public const int MaxAttackCount = 9;

	private UISkillCounter m_UICounter = null;
	public int m_CurrentNumber = 0;				// 現在の表示位置
	public int m_ResultNumber = 0;				// 最終的な目標位置

	public const int UpdateTime = 5;			// 更新速度
	public int m_CurrentUpdateCounter = 0;		// 現在の更新速度カウント

	// 初期化
	public void Init( UISkillCounter counter )
	{
		m_CurrentNumber = 0;
		m_ResultNumber = 0;
		m_CurrentUpdateCounter = 0;
		m_UICounter = counter;
		m_UICounter.Init( UISkillCounter.CounterMode.SINGLE_COUNTER, 0 );
	}

	// スロットアニメーションを行う
	public void AnimationSlot()
	{
		m_CurrentUpdateCounter++;
		if( m_CurrentUpdateCounter < UpdateTime )
		{
			return;
		}

		// 更新速度に達してたら初期化
		m_CurrentUpdateCounter = 0;

		// スロット的な感じで現在地に+1して再描画
		m_CurrentNumber++;
		
		// もし、9に達したら戻してやれ
		if( m_CurrentNumber >= MaxAttackCount )
		{
			m_CurrentNumber = 0;
		}

		//描画する
		m_UICounter.SetCounterNum( m_CurrentNumber, false );
		
		// SE再生
		SoundManager.Instance.PlaySE( SoundManager.SEID.SEIDPanelAlign );
	}
	
	// スロットアニメーションの終了
	public int AnimationFinish()
	{
		// SPスキル発動時
		if( Party.Soul == 7 || Party.Soul == 77 )
		{
			// グラビティは必ず9倍
			m_CurrentNumber = MaxAttackCount;
		}
		else
		{
			// 3～8倍
			m_CurrentNumber = UnityEngine.Random.Range( 3,MaxAttackCount );
		}

		//描画
		m_UICounter.SetCounterNum( m_CurrentNumber, true );
		return m_CurrentNumber;
	}

	public void Exit()
	{
		m_UICounter.Exit();
		m_CurrentNumber = 0;
		m_ResultNumber = 0;
	}
}
