namespace EnemyAttackLogicManager
{
	/// <summary>
	/// ソウル減少: each attack that lands also takes soul from the party. AttackParam0 is the soul
	/// taken (at least 1) and AttackParam1 the chance in percent (0 means always).
	/// </summary>
	public class AtkLogic_DownSoul : AtkLogicBase
	{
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

			int down = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 1;
			// Soul does not go below zero.
			if( down > Party.Soul )
			{
				down = Party.Soul;
			}
			if( down <= 0 )
			{
				return;
			}

			Party.FluctuationSoul( down );
			UICounterFactory.SoulSubCreate( down, true );
			PlayMessage( CommentManager.Message_Name.EnemyLogic_SoulDown );
			RequestPlayerUI();
		}
	}
}
