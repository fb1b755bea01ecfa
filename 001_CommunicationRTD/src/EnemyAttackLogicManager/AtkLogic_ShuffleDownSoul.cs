namespace EnemyAttackLogicManager
{
	/// <summary>
	/// ソウルシャッフル: each attack that lands takes soul and scrambles the colours of the
	/// player's panels, and during the party's next attack the heart panels do not heal.
	/// AttackParam0 is the soul taken (at least 1), AttackParam1 how many panels are scrambled
	/// (0 means all). RestoreParam is 1 while the disturbed player turn is pending.
	/// </summary>
	public class AtkLogic_ShuffleDownSoul : AtkLogicBase
	{
		private const int SHUFFLE_CLASS_ONLY = 3;	// SelectPanelManager: 属性だけが違うパネル

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking || !IsEnemyAlive() || Party.Life <= 0 )
			{
				return;
			}

			int down = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 1;
			if( down > Party.Soul )
			{
				down = Party.Soul;
			}
			if( down > 0 )
			{
				Party.FluctuationSoul( down );
				UICounterFactory.SoulSubCreate( down, true );
			}

			SelectPanelManager panels = Singleton<SelectPanelManager>.Instance;
			if( panels != null )
			{
				if( m_AttackParam1 > 0 )
				{
					panels.RandomChangePanelNum( m_AttackParam1, SHUFFLE_CLASS_ONLY );
				}
				else
				{
					panels.RandomChangePanel( SHUFFLE_CLASS_ONLY );
				}
			}

			PlayMessage( CommentManager.Message_Name.EnemyLogic_ShuffleSoulDown );
			RequestPlayerUI();
			m_RestoreParam = 1;
		}

		protected override void OnTurnLast()
		{
			// The turn's death check has cleared the previous shuffle; the one just made lasts
			// through the party's coming attack.
			if( m_RestoreParam != 0 && Singleton<BattleManager>.Instance != null )
			{
				Singleton<BattleManager>.Instance.RunShuffleAttack();
				m_RestoreParam = 0;
			}
		}
	}
}
