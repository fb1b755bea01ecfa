using UnityEngine;

namespace EnemyAttackLogicManager
{
	/// <summary>
	/// One special attack behaviour of an enemy, driven phase by phase by AtkLogicManager.
	/// The plain base logic is used for the combo guard patterns (GUARD_COMBO_LESS and
	/// GUARD_COMBO_MORE): it is always in effect and only carries its count in AttackParam0, which
	/// BattleManager reads to guard hits. Derived logics override the phase hooks.
	/// </summary>
	public class AtkLogicBase
	{
		protected Enemy					m_Enemy;
		protected Enemy.AttackPattern	m_AttackPattern		= Enemy.AttackPattern.NORMAL;
		protected int					m_AttackParam0;
		protected int					m_AttackParam1;

		/// <summary>
		/// The pattern in effect right now. NORMAL while the behaviour is idle, so
		/// AtkLogicManager.IsAttackPatternActive can tell a pending effect from a dormant one.
		/// </summary>
		protected Enemy.AttackPattern	m_ContinuousPattern	= Enemy.AttackPattern.NORMAL;

		/// <summary>The one counter a logic needs to be rebuilt after a restore.</summary>
		protected int					m_RestoreParam;

		/// <summary>Attack added to the enemy's next attack; cleared once that attack is over.</summary>
		protected int					m_AttackEnhance;

		// 拡張フェイズ(敵の行動カウンターを動かす演出)
		protected bool					m_ExistExtendedPhase;
		protected int					m_ActionCntAddVal;

		/// <summary>Set in BeforeAttackPhase when the enemy really strikes this turn.</summary>
		protected bool					m_Attacking;

		public Enemy.AttackPattern AttackPattern
		{
			get { return m_AttackPattern; }
		}

		public int AttackParam0
		{
			get { return m_AttackParam0; }
		}

		public int RestoreParam
		{
			get { return m_RestoreParam; }
			set { m_RestoreParam = value; }
		}

		public int AttackEnhance
		{
			get { return m_AttackEnhance; }
		}

		#region BaseFunction

		public void Setup( Enemy enemy, Enemy.AttackPattern pattern, int param0, int param1 )
		{
			m_Enemy				= enemy;
			m_AttackPattern		= pattern;
			m_AttackParam0		= param0;
			m_AttackParam1		= param1;
			m_RestoreParam		= 0;
			m_AttackEnhance		= 0;
			m_ExistExtendedPhase	= false;
			m_ActionCntAddVal	= 0;
			m_Attacking			= false;
			m_ContinuousPattern	= InitialPattern();
		}

		/// <summary>
		/// The pattern in effect right after Setup. The base logic (combo guard) is always in
		/// effect; logics that wait for a moment override this with NORMAL.
		/// </summary>
		protected virtual Enemy.AttackPattern InitialPattern()
		{
			return m_AttackPattern;
		}

		public virtual void Release()
		{
			m_Enemy = null;
			m_ExistExtendedPhase = false;
			m_ActionCntAddVal = 0;
		}

		#endregion

		#region LogicScript

		/// <summary>戦闘開始時。リストア時は保存されていた状態をそのまま使う</summary>
		public virtual void OnBattleStart( bool isRestore )
		{
		}

		/// <summary>体力減少トリガーで途中から有効になった時</summary>
		public virtual void OnStartLogic()
		{
		}

		/// <summary>撤退後の再戦時。プレイヤー側のカウントを戻す</summary>
		public virtual void OnContinue()
		{
		}

		/// <summary>敵が一撃受ける直前。damage を書き換えられる</summary>
		public virtual void ReceiveDamage( ref int damage )
		{
		}

		public virtual void EndPlayerTurn()
		{
		}

		public virtual void OnWaitFinishCount()
		{
		}

		public void BeforeAttackPhase()
		{
			// The skip flag is cleared when the attack finishes, so it is read here, before it.
			m_Attacking = ( m_Enemy != null && !m_Enemy.CheckMiscFlagBit( Enemy.MiscFlagBit.SKIP_ATTACK ) );
			OnBeforeAttack();
		}

		protected virtual void OnBeforeAttack()
		{
		}

		public void AttackPhaseLast()
		{
			OnAttackPhaseLast();
			m_Attacking = false;
		}

		protected virtual void OnAttackPhaseLast()
		{
		}

		public void TurnLast()
		{
			OnTurnLast();
			// The add value stays readable (IsActionCntVal) through the extended phase and the
			// death check of this turn, and is dropped here at the end of it.
			if( !m_ExistExtendedPhase )
			{
				m_ActionCntAddVal = 0;
			}
		}

		protected virtual void OnTurnLast()
		{
		}

		/// <summary>
		/// Returns true when this logic decided the damage itself; the normal formula, defence and
		/// final passives are then skipped.
		/// </summary>
		public virtual bool CalcSpecialAttackDamage( ref float damage )
		{
			return false;
		}

		#endregion

		#region ContinuousPattern

		public Enemy.AttackPattern GetContinuousAttakPattern()
		{
			return m_ContinuousPattern;
		}

		public void SetCountinuousAttackPatternOnRestore( Enemy.AttackPattern pattern )
		{
			m_ContinuousPattern = pattern;
		}

		protected bool IsActive()
		{
			return ( m_ContinuousPattern != Enemy.AttackPattern.NORMAL );
		}

		#endregion

		#region AttackEnhance

		public void ResetAttackEnhance()
		{
			m_AttackEnhance = 0;
		}

		public void SetAttackEnhancesOnRestore( int enhance )
		{
			m_AttackEnhance = enhance;
		}

		#endregion

		#region ExtendedPhase

		/// <summary>Called before each enemy attack: a pending turn change is dropped.</summary>
		public void ExtendedPhaseClear()
		{
			m_ExistExtendedPhase = false;
			m_ActionCntAddVal = 0;
		}

		public bool IsExistExtendedPhase()
		{
			return m_ExistExtendedPhase;
		}

		public int GetActionCntAddVal()
		{
			return m_ActionCntAddVal;
		}

		/// <summary>
		/// Moves the enemy's turn counter by the requested amount, with the counter's effect, and
		/// marks the phase as done.
		/// </summary>
		public void ExecExtendedPhase()
		{
			if( !m_ExistExtendedPhase )
			{
				return;
			}
			m_ExistExtendedPhase = false;

			OnExtendedPhase();

			BattleManager battle = Singleton<BattleManager>.Instance;
			if( battle != null && m_Enemy != null && battle.targetEnemy == m_Enemy )
			{
				battle.PlayEffectUpdateTurnCounter( m_ActionCntAddVal );
			}
			else if( m_Enemy != null )
			{
				m_Enemy.AddActionCnt( m_ActionCntAddVal );
			}
		}

		protected virtual void OnExtendedPhase()
		{
		}

		/// <summary>Asks for an extended phase that adds addVal to the enemy's remaining turns.</summary>
		protected void RequestExtendedPhase( int addVal )
		{
			m_ExistExtendedPhase = true;
			m_ActionCntAddVal = addVal;
		}

		#endregion

		#region Helper

		/// <summary>A percentage chance; 0 or less, or 100 or more, always passes.</summary>
		protected static bool CheckRate( int percent )
		{
			if( percent <= 0 || percent >= 100 )
			{
				return true;
			}
			return ( Random.Range( 0, 100 ) < percent );
		}

		protected bool IsEnemyAlive()
		{
			return ( m_Enemy != null && m_Enemy.IsAlive() );
		}

		protected static void PlayMessage( CommentManager.Message_Name name )
		{
			if( Singleton<CommentManager>.Instance != null )
			{
				Singleton<CommentManager>.Instance.PlayMessage( name, true );
			}
		}

		protected static void RequestEnemyUI()
		{
			if( Singleton<UIStatusManager>.Instance != null )
			{
				Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
			}
		}

		protected static void RequestPlayerUI()
		{
			if( Singleton<UIStatusManager>.Instance != null )
			{
				Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			}
		}

		#endregion
	}
}
