/*
 * Records what happened in a quest for its challenge checks: flags for attacking, continuing,
 * taking damage and using skills, and counts of defeated enemies and treasure.
 * Add_KnockDown_EnemyCount reads the enemy BattleManager is targeting at call time, so it must run
 * before that target changes. CopyChallengeData rebuilds the arrays at fixed lengths, so saved
 * data of another size still loads.
 */
namespace Challenge
{
	/// <summary>
	/// クエスト中のチャレンジ(ミッション)判定用の記録. 冒険再開データにも保存する
	/// </summary>
	[System.Serializable]
	public class ChallengeData
	{
		/// <summary>
		/// 敵の格の数 (QuestChallengeMaster.grade: 0 通常, 1 ユニット敵, 2 ボス)
		/// </summary>
		private const int GRADE_NUM = 3;

		public bool Attack;						// 攻撃した
		public bool Continue;					// コンティニューした
		public bool Damage;						// ダメージを受けた
		public bool Skill;						// アクティブスキルを使った
		public int KnockDownTotalCount;			// 倒した敵の数
		public int[] KnockDownCount = new int[GRADE_NUM];						// 格ごとの倒した敵の数
		public int TreasureCount;				// 取った宝箱の数
		public int[] ActiveSkillUseCount = new int[GlobalDefines.PartyMemberMax];	// メンバーごとのアクティブスキル使用回数

		public void Init()
		{
			Attack = false;
			Continue = false;
			Damage = false;
			Skill = false;
			KnockDownTotalCount = 0;
			KnockDownCount = new int[GRADE_NUM];
			TreasureCount = 0;
			ActiveSkillUseCount = new int[GlobalDefines.PartyMemberMax];
		}

		public void CopyChallengeData(ChallengeData src)
		{
			if (src == null)
			{
				Init();
				return;
			}
			Attack = src.Attack;
			Continue = src.Continue;
			Damage = src.Damage;
			Skill = src.Skill;
			KnockDownTotalCount = src.KnockDownTotalCount;
			KnockDownCount = CopyArray(src.KnockDownCount, GRADE_NUM);
			TreasureCount = src.TreasureCount;
			ActiveSkillUseCount = CopyArray(src.ActiveSkillUseCount, GlobalDefines.PartyMemberMax);
		}

		/// <summary>
		/// 今戦っている敵を倒した
		/// </summary>
		public void Add_KnockDown_EnemyCount()
		{
			// The total grows even when no target enemy is found, so it can exceed the sum of
			// KnockDownCount.
			KnockDownTotalCount++;

			Enemy enemy = (Singleton<BattleManager>.Instance != null) ? Singleton<BattleManager>.Instance.targetEnemy : null;
			if (enemy == null)
			{
				return;
			}
			int grade = 0;
			if (enemy.IsBoss)
			{
				grade = 2;
			}
			else if (enemy.m_EnemyData != null && enemy.m_EnemyData.IsUnitEnemy())
			{
				grade = 1;
			}
			// Data loaded from a save may hold a null or shorter array; it is widened first,
			// keeping the old counts.
			if (KnockDownCount == null || KnockDownCount.Length < GRADE_NUM)
			{
				KnockDownCount = CopyArray(KnockDownCount, GRADE_NUM);
			}
			KnockDownCount[grade]++;
		}

		public void Add_TreasureCount(int count)
		{
			TreasureCount += count;
		}

		private static int[] CopyArray(int[] src, int length)
		{
			// Example: a src of length 2 with length 3 gives {src[0], src[1], 0}; a longer src is
			// cut to length.
			int[] dst = new int[length];
			if (src != null)
			{
				for (int i = 0; i < src.Length && i < length; i++)
				{
					dst[i] = src[i];
				}
			}
			return dst;
		}
	}
}
