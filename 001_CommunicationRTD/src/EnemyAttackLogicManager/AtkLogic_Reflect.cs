using UnityEngine;

namespace EnemyAttackLogicManager
{
	/// <summary>
	/// パネルの色に反射させる: the enemy takes on one panel colour and reflects the hits of any
	/// chain that uses that colour. The reflected damage does not reach the enemy; once the party's
	/// attack is over it strikes the party instead. AttackParam0 fixes the colour (1 sword,
	/// 2 lance, 3 archer, 4 magic); 0 picks one of these at random after every enemy attack.
	/// AttackParam1 is the share reflected back in percent (0 means 100). RestoreParam holds the
	/// colour plus one (0 means none yet).
	/// </summary>
	public class AtkLogic_Reflect : AtkLogicBase
	{
		private const int ATTACK_CLASS_NUM = 4;	// 回復パネルは攻撃しないので反射の対象外

		private int m_ReflectedDamage;

		protected override Enemy.AttackPattern InitialPattern()
		{
			return Enemy.AttackPattern.NORMAL;
		}

		public override void OnBattleStart( bool isRestore )
		{
			m_ReflectedDamage = 0;
			if( !isRestore || m_RestoreParam <= 0 )
			{
				ChooseColor();
			}
			else
			{
				m_ContinuousPattern = m_AttackPattern;
			}
		}

		public override void OnStartLogic()
		{
			m_ReflectedDamage = 0;
			ChooseColor();
		}

		public override void OnContinue()
		{
			m_ReflectedDamage = 0;
		}

		private void ChooseColor()
		{
			int color;
			if( 1 <= m_AttackParam0 && m_AttackParam0 <= ATTACK_CLASS_NUM )
			{
				color = m_AttackParam0 - 1;
			}
			else
			{
				color = Random.Range( 0, ATTACK_CLASS_NUM );
			}
			m_RestoreParam = color + 1;
			m_ContinuousPattern = m_AttackPattern;
			RequestEnemyUI();
		}

		/// <summary>The reflected panel class, or -1 while none is chosen.</summary>
		public int GetReflectClass()
		{
			return m_RestoreParam - 1;
		}

		public override void ReceiveDamage( ref int damage )
		{
			if( !IsActive() || damage <= 0 )
			{
				return;
			}
			int color = GetReflectClass();
			BattleManager battle = Singleton<BattleManager>.Instance;
			if( color < 0 || battle == null || battle.classParam == null || color >= battle.classParam.Length )
			{
				return;
			}
			// Only a chain that uses the reflected colour is turned back.
			if( battle.classParam[color].AttackCnt <= 0 )
			{
				return;
			}

			int rate = ( m_AttackParam1 > 0 ) ? m_AttackParam1 : 100;
			m_ReflectedDamage += (int)( damage * rate * 0.01f );
			damage = 0;
		}

		public override void OnWaitFinishCount()
		{
			if( m_ReflectedDamage <= 0 )
			{
				return;
			}
			int reflected = m_ReflectedDamage;
			m_ReflectedDamage = 0;
			if( Party.Life <= 0 )
			{
				return;
			}

			Party.FluctuationLife( reflected, true, true );
			if( Singleton<BattleManager>.Instance != null )
			{
				Singleton<BattleManager>.Instance.PlayerDamage( reflected );
			}
			PlayMessage( CommentManager.Message_Name.EnemyLogic_Reflect );
		}

		protected override void OnAttackPhaseLast()
		{
			if( !m_Attacking || !IsEnemyAlive() )
			{
				return;
			}
			// A new colour after every attack, unless it is fixed.
			ChooseColor();
		}
	}
}
