namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 行動遅延: when its attack is due, the enemy holds back one more turn and charges up.
	/// AttackParam0 is the attack added per delay in percent of its base attack, AttackParam1 how
	/// many times in a row it may delay (0 means once). The charge is spent by the next attack.
	/// RestoreParam counts the delays since the last attack.
	/// </summary>
	public class AtkLogic_Delay : AtkLogicBase
	{
		protected override Enemy.AttackPattern InitialPattern()
		{
			return Enemy.AttackPattern.NORMAL;
		}

		public override void OnWaitFinishCount()
		{
			if( !IsEnemyAlive() || Party.Life <= 0 )
			{
				return;
			}
			// Only when the enemy would attack right after this player turn.
			if( m_Enemy.IsRemainActionCnt() )
			{
				return;
			}
			int maxDelay = ( m_AttackParam1 > 0 ) ? m_AttackParam1 : 1;
			if( m_RestoreParam >= maxDelay )
			{
				return;
			}

			m_RestoreParam++;
			// Example: base attack 200 and a param of 30 charges 60 per delay.
			int charge = (int)( m_Enemy.GetAttackOriginal() * m_AttackParam0 * 0.01f );
			if( charge < 0 )
			{
				charge = 0;
			}
			m_AttackEnhance += charge;

			RequestExtendedPhase( 1 );
			m_ContinuousPattern = Enemy.AttackPattern.DELAY;
		}

		protected override void OnExtendedPhase()
		{
			if( m_AttackEnhance > 0 && Singleton<BattleManager>.Instance != null )
			{
				Singleton<BattleManager>.Instance.PlayEffectEnemyPowerUp();
			}
			RequestEnemyUI();
		}

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking )
			{
				return;
			}
			// The charged attack has gone out; the next cycle starts fresh.
			m_RestoreParam = 0;
			m_ContinuousPattern = Enemy.AttackPattern.NORMAL;
		}

		public override void OnContinue()
		{
			m_RestoreParam = 0;
			m_ContinuousPattern = Enemy.AttackPattern.NORMAL;
		}
	}
}
