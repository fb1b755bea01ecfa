using System.Collections.Generic;
using UnityEngine;

namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 特技封印: the enemy acts first and its first attack seals the party's skills.
	/// AttackParam0 is the number of turns (0 means 3) and AttackParam1 how many units are sealed,
	/// picked at random (0 means the whole party).
	/// </summary>
	public class AtkLogic_SealSkill : AtkLogicFirstActionBase
	{
		private const int DEFAULT_SEAL_TURN = 3;

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking || !IsEnemyAlive() || Party.Life <= 0 || !UseFirstAttack() )
			{
				return;
			}

			int turn = ( m_AttackParam0 > 0 ) ? m_AttackParam0 : DEFAULT_SEAL_TURN;

			List<Character> units = new List<Character>( 6 );
			Party.ForEachUnit( delegate( Character unit ) {
				if( unit != null )
				{
					units.Add( unit );
				}
			} );

			// Picks AttackParam1 units at random by dropping random others.
			if( 0 < m_AttackParam1 )
			{
				while( units.Count > m_AttackParam1 )
				{
					units.RemoveAt( Random.Range( 0, units.Count ) );
				}
			}

			bool sealed_any = false;
			for( int i = 0; i < units.Count; i++ )
			{
				sealed_any |= units[i].SetBadStatus_SealSkill( turn );
			}

			if( sealed_any )
			{
				RequestPlayerUI();
			}
		}
	}
}
