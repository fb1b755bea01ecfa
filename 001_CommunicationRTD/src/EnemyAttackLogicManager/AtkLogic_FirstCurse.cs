namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 呪文防御無効(呪いの固定値): the enemy acts first and its first attack is a curse of fixed
	/// damage that no defence reduces. AttackParam0 is the damage (0 means the enemy's base attack).
	/// </summary>
	public class AtkLogic_FirstCurse : AtkLogicFirstActionBase
	{
		public override bool CalcSpecialAttackDamage( ref float damage )
		{
			if( m_Enemy == null || !UseFirstAttack() )
			{
				return false;
			}
			damage = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : m_Enemy.GetAttackOriginal();
			return true;
		}
	}
}
