namespace EnemyAttackLogicManager
{
	/// <summary>
	/// パネルとパーティ属性違う時: the enemy answers chains that mix panel colours. Each player
	/// turn whose chain mixed colours counts down AttackParam0 (0 means 1); at zero the enemy
	/// strikes back at once, its attack raised by AttackParam1 percent of its base attack, and the
	/// count starts over. RestoreParam is the count left, shown by the battle's counter icon.
	/// </summary>
	public class AtkLogic_PanelDifferCounter : AtkLogicBase
	{
		private int GetPatience()
		{
			return ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 1;
		}

		public override void OnBattleStart( bool isRestore )
		{
			if( !isRestore || m_RestoreParam <= 0 )
			{
				m_RestoreParam = GetPatience();
			}
			UpdateIcon();
		}

		public override void OnStartLogic()
		{
			m_RestoreParam = GetPatience();
			UpdateIcon();
		}

		public override void OnContinue()
		{
			m_RestoreParam = GetPatience();
			UpdateIcon();
		}

		public override void OnWaitFinishCount()
		{
			SelectPanelManager panels = Singleton<SelectPanelManager>.Instance;
			if( panels == null || !panels.m_IsEnemyLogicCounter )
			{
				return;
			}
			if( !IsEnemyAlive() || Party.Life <= 0 )
			{
				return;
			}

			m_RestoreParam--;
			if( m_RestoreParam <= 0 )
			{
				m_RestoreParam = GetPatience();

				// Brings the counter to zero so the enemy attacks in this turn's death check.
				int rest = m_Enemy.currentActionCnt;
				if( rest > 0 )
				{
					RequestExtendedPhase( -rest );
				}
				if( m_AttackParam1 > 0 )
				{
					m_AttackEnhance = (int)( m_Enemy.GetAttackOriginal() * m_AttackParam1 * 0.01f );
					RequestEnemyUI();
				}
			}
			UpdateIcon();
		}

		public override void Release()
		{
			// The icon belongs to the enemy in battle; it is hidden when that enemy's logic goes.
			if( IsTargetEnemy() )
			{
				BattleManager.SetPanelDifferCounterTurn( 0 );
			}
			base.Release();
		}

		private void UpdateIcon()
		{
			if( IsTargetEnemy() )
			{
				BattleManager.SetPanelDifferCounterTurn( m_RestoreParam );
			}
		}

		private bool IsTargetEnemy()
		{
			return ( m_Enemy != null && Singleton<BattleManager>.Instance != null &&
			         Singleton<BattleManager>.Instance.targetEnemy == m_Enemy );
		}
	}
}
