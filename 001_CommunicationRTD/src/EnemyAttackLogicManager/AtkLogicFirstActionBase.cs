namespace EnemyAttackLogicManager
{
	/// <summary>
	/// Base of the logics whose enemy acts first and whose first attack is special (FirstCurse,
	/// FirstDeadly, SealSkill). The logic is in effect until that attack; RestoreParam is 1 once it
	/// has been used, so a restored battle does not ask for the first action again.
	/// </summary>
	public class AtkLogicFirstActionBase : AtkLogicBase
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

		/// <summary>
		/// Marks the special first attack as used and the logic as no longer in effect; false when
		/// it was used already.
		/// </summary>
		protected bool UseFirstAttack()
		{
			if( m_RestoreParam != 0 )
			{
				return false;
			}
			m_RestoreParam = 1;
			m_ContinuousPattern = Enemy.AttackPattern.NORMAL;
			return true;
		}
	}
}
