namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 減少HPパワーアップ: the enemy hits harder the more life it has lost. AttackParam0 is the
	/// attack added at zero life in percent of its base attack (0 means 100), growing in step with
	/// the life lost; AttackParam1, when above 0, is the life percentage at or below which the
	/// power-up starts. Example: base 100, param 50, half life lost gives +25.
	/// </summary>
	public class AtkLogic_PowupByLife : AtkLogicBase
	{
		protected override Enemy.AttackPattern InitialPattern()
		{
			return Enemy.AttackPattern.NORMAL;
		}

		public override void OnBattleStart( bool isRestore )
		{
			UpdatePowerUp( false );
		}

		public override void OnStartLogic()
		{
			UpdatePowerUp( true );
		}

		protected override void OnBeforeAttack()
		{
			UpdatePowerUp( true );
		}

		protected override void OnTurnLast()
		{
			UpdatePowerUp( true );
		}

		private void UpdatePowerUp( bool showEffect )
		{
			if( m_Enemy == null || m_Enemy.MaxLife <= 0 )
			{
				return;
			}

			float lifeRate = (float)m_Enemy.Life / m_Enemy.MaxLife;
			if( lifeRate < 0f ) lifeRate = 0f;
			if( lifeRate > 1f ) lifeRate = 1f;

			int enhance = 0;
			bool below = ( m_AttackParam1 <= 0 || lifeRate * 100f <= m_AttackParam1 );
			if( below )
			{
				int rate = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 100;
				enhance = (int)( m_Enemy.GetAttackOriginal() * rate * 0.01f * ( 1f - lifeRate ) );
			}

			if( enhance != m_AttackEnhance )
			{
				m_AttackEnhance = enhance;
				RequestEnemyUI();
			}

			if( m_AttackEnhance > 0 )
			{
				m_ContinuousPattern = Enemy.AttackPattern.POWUP_BY_LIFE;
				// The power-up is announced once per enemy.
				if( showEffect && !m_Enemy.CheckMiscFlagBit( Enemy.MiscFlagBit.POWUP_EFFECT ) )
				{
					m_Enemy.SetMiscFlagBit( Enemy.MiscFlagBit.POWUP_EFFECT, true );
					if( Singleton<BattleManager>.Instance != null )
					{
						Singleton<BattleManager>.Instance.PlayEffectEnemyPowerUp();
					}
					PlayMessage( CommentManager.Message_Name.EnemyLogic_PowupByLife );
				}
			}
			else
			{
				m_ContinuousPattern = Enemy.AttackPattern.NORMAL;
			}
		}
	}
}
