using UnityEngine;

namespace EnemyAttackLogicManager
{
	/// <summary>
	/// 透明状態: the enemy's turn counter is hidden from the player, and after each attack its next
	/// wait grows by a random 0 to AttackParam0 turns, so the player cannot count on it.
	/// </summary>
	public class AtkLogic_Invisible : AtkLogicBase
	{
		public override void OnBattleStart( bool isRestore )
		{
			SetCounterHidden( true );
		}

		public override void OnStartLogic()
		{
			SetCounterHidden( true );
		}

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking || !IsEnemyAlive() )
			{
				return;
			}
			int extra = ( m_AttackParam0 > 0 ) ? Random.Range( 0, m_AttackParam0 + 1 ) : 0;
			// The phase runs even for 0, so the counter is hidden again and the warning plays.
			RequestExtendedPhase( extra );
		}

		public override void Release()
		{
			if( m_Enemy != null )
			{
				SetCounterHidden( false );
			}
			base.Release();
		}

		private void SetCounterHidden( bool hidden )
		{
			BattleManager battle = Singleton<BattleManager>.Instance;
			if( battle != null && m_Enemy != null && battle.targetEnemy == m_Enemy )
			{
				battle.SetInvisibleTurn( hidden );
			}
		}
	}
}
