namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 一撃必殺(HP5%): the enemy acts first and its first attack cuts the party down to a sliver of
	/// life. AttackParam0 is the life percentage left (0 means 5) and AttackParam1 the chance in
	/// percent (0 means always). Only the first attack counts, hit or miss.
	/// </summary>
	public class AtkLogic_FirstDeadly : AtkLogicFirstActionBase
	{
		public override bool CalcSpecialAttackDamage( ref float damage )
		{
			if( !UseFirstAttack() || !CheckRate( m_AttackParam1 ) )
			{
				return false;
			}

			int leftRate = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : 5;
			// Example: MaxLife 2000 at 5% keeps 100, so a party at 1500 takes 1400.
			int keep = (int)System.Math.Ceiling( Party.MaxLife * leftRate * 0.01f );
			if( keep < 1 )
			{
				keep = 1;
			}
			int deadly = Party.Life - keep;
			if( deadly < 0 )
			{
				deadly = 0;
			}
			damage = deadly;
			return true;
		}
	}
}
