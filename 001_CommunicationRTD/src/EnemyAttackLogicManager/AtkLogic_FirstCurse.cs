namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 呪文防御無効(呪いの固定値): the enemy acts first and its first attack is a curse of fixed
	/// damage that no defence reduces. AttackParam0 is the damage (0 means the enemy's base attack).
	/// RestoreParam is 1 once the curse has been cast.
	/// </summary>
	public class AtkLogic_FirstCurse : AtkLogicBase
	{
		public override void OnBattleStart( bool isRestore )
		{
			if( !isRestore )
			{
				m_RestoreParam = 0;
				m_ContinuousPattern = m_AttackPattern;
			}
			RequestFirstAction();
		}

		public override void OnStartLogic()
		{
			RequestFirstAction();
		}

		private void RequestFirstAction()
		{
			if( m_RestoreParam == 0 && m_Enemy != null )
			{
				m_Enemy.SetMiscFlagBit( Enemy.MiscFlagBit.FIRST_ACTION, true );
			}
		}

		public override bool CalcSpecialAttackDamage( ref float damage )
		{
			if( m_RestoreParam != 0 || m_Enemy == null )
			{
				return false;
			}
			m_RestoreParam = 1;
			m_ContinuousPattern = Enemy.AttackPattern.NORMAL;

			int curse = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : m_Enemy.GetAttackOriginal();
			damage = curse;
			return true;
		}
	}
}
