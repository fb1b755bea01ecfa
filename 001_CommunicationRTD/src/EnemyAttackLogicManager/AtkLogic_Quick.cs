namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 素早さ: after striking, the enemy may hurry its next attack. AttackParam0 is the number of
	/// turns taken off (at least 1) and AttackParam1 the chance in percent (0 means always). The
	/// counter is never brought below 1, so the player always gets a turn in between.
	/// </summary>
	public class AtkLogic_Quick : AtkLogicBase
	{
		protected override Enemy.AttackPattern InitialPattern()
		{
			return Enemy.AttackPattern.NORMAL;
		}

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking || !IsEnemyAlive() || Party.Life <= 0 )
			{
				return;
			}
			if( !CheckRate( m_AttackParam1 ) )
			{
				return;
			}

			int reduce = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 1;
			// Example: 3 turns left and a param of 5 takes off 2, leaving 1.
			int rest = m_Enemy.currentActionCnt - 1;
			if( reduce > rest )
			{
				reduce = rest;
			}
			if( reduce <= 0 )
			{
				return;
			}

			RequestExtendedPhase( -reduce );
			m_ContinuousPattern = Enemy.AttackPattern.QUICK;
		}

		protected override void OnTurnLast()
		{
			// The warning plays during the extended phase; after the turn the hurry is spent.
			if( !m_ExistExtendedPhase )
			{
				m_ContinuousPattern = Enemy.AttackPattern.NORMAL;
			}
		}
	}
}
