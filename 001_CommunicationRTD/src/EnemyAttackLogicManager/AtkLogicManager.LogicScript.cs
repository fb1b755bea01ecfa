/*
 * Keeps the attack-behavior objects attached to one enemy and passes every battle event on to
 * them. AddAtkLogic turns a numeric pattern code into a logic object and stores it. ClearAtkLogics
 * releases and drops them all, so a change of behavior is a clear followed by adds. Each Exec
 * method calls the matching hook on every stored logic, in the order they were added. The Get/Set
 * restore pairs export and reimport per-logic state by list index, so a restore must rebuild the
 * list in the same order before reapplying the saved arrays.
 */
#define VERSION_00044_20150616_LEFT_COMBO_EXTENTION

using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 大まかな流れ
/// 
/// １．0. ExecOnBattleStart：　戦闘開始時の各アタック動作の初期処理
/// 　　１．3. ExecReceiveDamage：　ダメージ受けたとき処理
/// 　　１．4. ExecAttackPhaseLast：　最後の攻撃処理（援護とか）
/// 　　１．5. ExecTurnLast：　ターンの最後の行動（ターン数カウントとか）
/// 　　１．6. ExecCalcSpecialAttackDamage：　攻撃ダメージから計算するカウント
/// 　２．0. ExecOnContinue
/// 　　２．1. ExecBeforeAttackPhase
/// 　　２．2. ExecOnWaitFinishCount
/// 　３．0. ExecEndPlayerTurn
/// </summary>
namespace EnemyAttackLogicManager
{
	public class AtkLogicManager
	{
		/// <summary>
		/// Initial capacity 2 matches the at most two actions SetupLogicData adds per logic entry.
		/// Entries keep insertion order, which the index-based restore methods rely on.
		/// </summary>
		private List<AtkLogicBase> m_AtkLogics = new List<AtkLogicBase>(2);	// 攻撃

		#region BaseFunction

		public AtkLogicManager()
		{
		}

		public void AddAtkLogic(Enemy enemy, int AtkPtn, int AtkPrm0, int AtkPrm1)
		{
			AtkLogicBase logicPack = null;
			
			// Codes 0, 11 and any unlisted value leave logicPack null, so nothing is added. Codes
			// 7 and 10 get a plain AtkLogicBase rather than a subclass.
			switch (AtkPtn) {
			case 0:		// 通常攻撃
				logicPack = null;
				break;
			case 1:	// 素早さ
				logicPack = new AtkLogic_Quick();
				break;
			case 2:	// 行動遅延
				logicPack = new AtkLogic_Delay();
				break;
			case 3:	// ソウル減少
				logicPack = new AtkLogic_DownSoul();
				break;
			case 4:	// 減少HPパワーアップ
				logicPack = new AtkLogic_PowupByLife();
				break;
			case 5:	// 一撃必殺(HP5%)の判定
				logicPack = new AtkLogic_FirstDeadly();
				break;
			case 6:	// 呪文防御無効(呪いの固定値)
				logicPack = new AtkLogic_FirstCurse();
				break;
			case 7:	// 2回攻撃
				logicPack = new AtkLogicBase();
				break;
			case 8:	// 透明状態
				logicPack = new AtkLogic_Invisible();
				break;
			case 9:	// パネルの色に反射させる
				logicPack = new AtkLogic_Reflect();
				break;
			case 10:	// ゴールド減少
				logicPack = new AtkLogicBase();
				break;
			case 12:	// ソウルシャッフル
				logicPack = new AtkLogic_ShuffleDownSoul();
				break;
			case 13:	// 特技封印
				logicPack = new AtkLogic_SealSkill();
				break;
			case 14:	// パネルとパーティ属性違う時
				logicPack = new AtkLogic_PanelDifferCounter();
				break;
			}

            if (null != logicPack)
            {
                // The raw code is cast straight to Enemy.AttackPattern, so the pattern
                // GetAttackPatterns later reports is this same number.
                logicPack.Setup(enemy, (Enemy.AttackPattern)AtkPtn, AtkPrm0, AtkPrm1);
                this.m_AtkLogics.Add(logicPack);
            }
		}

		public void ClearAtkLogics()
		{
			// Each logic gets its Release call before the list drops its reference.
			foreach( var logic in this.m_AtkLogics ) {
				if (null != logic) logic.Release();
			}
			this.m_AtkLogics.Clear();
		}

		#endregion
		

		// 取得する
		public Enemy.AttackPattern[] GetAttackPatterns()
		{
			// Returns null rather than an empty array when no logics are stored, so callers must
			// check for null.
			if (this.m_AtkLogics.Count > 0) {
				Enemy.AttackPattern[] tmpAtkPtn = new Enemy.AttackPattern[ this.m_AtkLogics.Count ];
				for (int ix = 0; ix < this.m_AtkLogics.Count; ++ix) {
					tmpAtkPtn[ix] = this.m_AtkLogics[ix].AttackPattern;
				}
				return tmpAtkPtn;
			}
			return null;
		}
		// 見つかったかどうか
		public bool IsFindAttackPattern( Enemy.AttackPattern pattern )
		{
			if (this.m_AtkLogics.Count > 0) {
				for (int ix = 0; ix < this.m_AtkLogics.Count; ++ix) {
					// Compares the pattern each logic was set up with. IsAttackPatternActive below
					// compares GetContinuousAttakPattern instead.
					if (pattern == this.m_AtkLogics[ix].AttackPattern) {
						return true;
					}
				}
			}
			return false;
		}
		// かかっているかどうか
		public bool IsAttackPatternActive( Enemy.AttackPattern pattern )
		{
			if (this.m_AtkLogics.Count > 0) {
				for (int ix = 0; ix < this.m_AtkLogics.Count; ++ix) {
					if (pattern == this.m_AtkLogics[ix].GetContinuousAttakPattern()) {
						return true;
					}
				}
			}
			return false;
		}

		#region LogicScript

		/// <summary>
		/// 戦闘開始時の各動作の初期処理
		/// </summary>
		public void ExecOnBattleStart( bool isRestore )
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.OnBattleStart(isRestore);
			}
		}

		/// <summary>
		/// ロジックスタート時に一回呼び出し
		/// </summary>
		public void ExecOnStartLogic()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.OnStartLogic();
			}
		}

		/// <summary>
		/// ゲームオーバー後、リトライ時にプレイヤー側のカウントを初期化する
		/// </summary>
		public void ExecOnContinue()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.OnContinue();
			}
		}

		/// <summary>
		/// パーティがダメージ受けた時のロジック。攻撃側が防御主語としなければならないかも。
		/// </summary>
		public void ExecReceiveDamage( ref int damage )
		{
			// damage passes by ref through each logic in turn, so each one sees the value left by
			// the ones before it. For example, if the first sets 100 to 50, the second receives
			// 50.
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.ReceiveDamage(ref damage);
			}
		}

		/// <summary>
		/// プレイヤーのターンが終わった時に一回呼び出しするやつ
		/// </summary>
		public void ExecEndPlayerTurn()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.EndPlayerTurn();
			}
		}

		/// <summary>
		/// WaitCount計算が終わった時に通るロジック？
		/// </summary>
		public void ExecOnWaitFinishCount()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.OnWaitFinishCount();
			}
		}

		/// <summary>
		/// 攻撃フェイズ直前
		/// </summary>
		public void ExecBeforeAttackPhase()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.BeforeAttackPhase();
			}
		}

		/// <summary>
		/// 攻撃フェイズ最後
		/// </summary>
		public void ExecAttackPhaseLast()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.AttackPhaseLast();
			}
		}


		/// <summary>
		/// 処理の最後に引っかかる物　ターン数カウントとか？
		/// </summary>
		public void ExecTurnLast()
		{
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) logic.TurnLast();
			}
		}

		public bool ExecCalcSpecialAttackDamage( ref float damage )
		{
			bool bResult = false;
			foreach( var logic in this.m_AtkLogics ) {
				// The |= operator does not short-circuit, so every logic still runs and may change
				// damage after one has returned true. The result is true if any logic returned
				// true.
				if (logic != null) bResult |= logic.CalcSpecialAttackDamage( ref damage );
			}
			return bResult;
		}
		
		/// <summary>
		/// 援護判定で使用、最も多い方のカウントを返す
		/// </summary>
		/// <returns></returns>
		public int GetIgnorePartyAttackCountLess()
		{
			int count = 0;
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) {
					// Keeps the largest AttackParam0 among GUARD_COMBO_LESS logics: params 3 and 5
					// give 5. With no such logic it returns 0.
					if ( logic.AttackPattern == Enemy.AttackPattern.GUARD_COMBO_LESS && count < logic.AttackParam0 ) {
						count = logic.AttackParam0;
					}
				}
			}
			return count;
		}

		public int GetIgnorePartyAttackCountMore()
		{
			int count = 0;
			foreach( var logic in this.m_AtkLogics ) {
				if (logic != null) {
					if (logic.AttackPattern == Enemy.AttackPattern.GUARD_COMBO_MORE ) {
						// The first GUARD_COMBO_MORE match always sets count. Later ones replace
						// it when smaller, or while count is still 0. Params 5 then 3 give 3, and
						// no match gives 0.
						if (count > logic.AttackParam0 || count == 0) {
							count = logic.AttackParam0;
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// カウントリストア時にとっておくための奴
		/// </summary>
		/// <returns></returns>
		public int[] GetContinuousAttakPatternsRestore()
		{
			if( this.m_AtkLogics.Count > 0 ){
				int[] tmpPtn = new int[ this.m_AtkLogics.Count ];
				for( int ix = 0; ix < this.m_AtkLogics.Count; ++ix)
				{
					// One entry per logic in list order, meant to be fed back through
					// SetCountinuousAttackPatternsOnRestore. Returns null when the list is empty.
					tmpPtn[ ix ] = (int) (this.m_AtkLogics [ix].GetContinuousAttakPattern ());
				}
				return tmpPtn;
			}
			return null;
		}

		/// <summary>
		/// [VERSION_00043]ロジックのパラメータもリストアで取ってくる
		/// </summary>
		/// <returns>The atk logic restore paramas.</returns>
		public int[] GetAttackLogicRestoreParams()
		{
			// Only the first two logics are saved, and with no logics this returns an empty array,
			// not null.
			int len = Mathf.Min(2, this.m_AtkLogics.Count);
			int[] resultParam = new int[len];
			if(0 < len)
			{
				for(int i = 0; i < len; ++i)
				{
					resultParam[i] = this.m_AtkLogics[i].RestoreParam;
				}
			}
			return resultParam;
		}

		/// <summary>
		/// カウントリストア時にとっておくための奴（隠された攻撃して処理に使う物
		/// </summary>
		/// <param name="patterns">Patterns.</param>
		public void SetCountinuousAttackPatternsOnRestore( int[] patterns, int[] param )
		{
			if (this.m_AtkLogics.Count > 0) {
				for (int ix = 0; ix < this.m_AtkLogics.Count; ++ix) {
					// Arrays are matched to logics by index, and patterns must be non-null
					// whenever logics exist. A shorter patterns array leaves the remaining logics
					// untouched. param may be null or shorter without stopping the pattern
					// restore.
					if (ix >= patterns.Length) break;
					this.m_AtkLogics [ix].SetCountinuousAttackPatternOnRestore( (Enemy.AttackPattern)patterns [ix] );

					// [VERSION_00043]パラメータも取ってくる
					if(param != null)
					{
						if(ix < param.Length)
						{
							this.m_AtkLogics[ix].RestoreParam = param[ix];
						}
					}
				}
			}
		}

		/// <summary>
		/// [VERSION_00044_20150616_LEFT_COMBO_EXTENTION]追加攻撃値取得
		/// </summary>
		/// <returns>The attack enhances.</returns>
		public int GetAttackEnhances()
		{
			int resultVal = 0;
			if(0 < this.m_AtkLogics.Count)
			{
				for(int i = 0; i < this.m_AtkLogics.Count; ++i)
				{
					// Sums the values over all logics: enhancements 2 and 3 give 5. With no logics
					// the sum is 0.
					resultVal += this.m_AtkLogics[i].AttackEnhance;
				}
			}

			return resultVal;
		}

		public void ResetAttackEnhances()
		{
			if(0 < this.m_AtkLogics.Count)
			{
				for(int i = 0; i < this.m_AtkLogics.Count; ++i)
				{
					this.m_AtkLogics[i].ResetAttackEnhance();
				}
			}
		}
		
		/// <summary>
		/// [VERSION_00044_20150616_LEFT_COMBO_EXTENTION]攻撃追加値取得
		/// </summary>
		/// <returns>The attack enhances on restore.</returns>
		public int[] GetAttackEnhancesOnRestore()
		{
			if(0 < this.m_AtkLogics.Count)
			{
				// Per-logic values in list order for SetAttackEnhancesOnRestore, whereas
				// GetAttackEnhances returns their sum. Returns null when there are no logics.
				int[] result = new int[this.m_AtkLogics.Count];
				for(int i = 0; i < this.m_AtkLogics.Count; ++i )
				{
					result[i] = this.m_AtkLogics[i].AttackEnhance;
				}
				return result;
			}
			return null;
		}
		
		/// <summary>
		/// [VERSION_00044_20150616_LEFT_COMBO_EXTENTION]攻撃追加値のリストア
		/// </summary>
		/// <param name="enhances">Enhances.</param>
		public void SetAttackEnhancesOnRestore( int[] enhances )
		{
			if(0 < this.m_AtkLogics.Count)
			{
				for(int ix = 0; ix < this.m_AtkLogics.Count; ++ix)
				{
					// Stops at the shorter of enhances and the list. enhances must be non-null
					// whenever logics exist.
					if(ix >= enhances.Length) break;
					
					this.m_AtkLogics[ ix ].SetAttackEnhancesOnRestore(enhances[ix]);
				}
			}
			
		}

		#endregion


		#region ExtendedPhase

		/// <summary>エクステンド初期化</summary>
		public void ExtendedPhaseClear()
		{
			if( 0 < m_AtkLogics.Count )
			{
				for(int ix = 0; ix < m_AtkLogics.Count; ++ix)
				{
					m_AtkLogics[ ix ].ExtendedPhaseClear();
				}
			}
		}

		/// <summary>エクステンド実行</summary>
		public void ExecExtendedPhase()
		{
			if( 0 < m_AtkLogics.Count )
			{
				for(int ix = 0; ix < m_AtkLogics.Count; ++ix)
				{
					// Only logics that report an extended phase run it. The manager-level
					// IsExistExtendedPhase lets a caller check for any before calling this.
					if(!m_AtkLogics[ ix ].IsExistExtendedPhase()) continue;
					
					m_AtkLogics[ ix ].ExecExtendedPhase();
				}
			}
		}
		
		/// <summary>エクステンド実行対象あるかどうか</summary>
		public bool IsExistExtendedPhase()
		{
			if(0 < m_AtkLogics.Count)
			{
				for(int ix = 0; ix < m_AtkLogics.Count; ++ix)
				{
					if(m_AtkLogics[ ix ].IsExistExtendedPhase())
					{
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#region OffenceDamageFloat
		
		/// <summary>行動回数加算対象が居るかどうか</summary>
		public bool IsActionCntVal()
		{
			if(0 < m_AtkLogics.Count)
			{
				for(int ix = 0; ix < m_AtkLogics.Count; ++ix)
				{
					// Returns true as soon as any logic reports a nonzero action-count addition,
					// whatever its sign.
					if(0 != m_AtkLogics[ ix ].GetActionCntAddVal())
					{
						return true;
					}
				}
			}
			return false;
		}


		#endregion

	}

}
