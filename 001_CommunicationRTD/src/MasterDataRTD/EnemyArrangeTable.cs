using System.Collections.Generic;

namespace MasterDataRTD
{
	/// <summary>
	/// The enemy table of the current level laid out for the battle code: enemies indexed by
	/// arrangement slot (always SLOT_NUM entries, an empty slot having enemy_id 0) and the
	/// bosses in fighting order (more than one means a boss rush).
	/// </summary>
	public class EnemyArrangeTable
	{
		/// <summary>Slots 0 (boss) to 99 (death enemy).</summary>
		public const int SLOT_NUM = 100;

		public EnemyArrange[] enemies;
		public List<BossRushArrange> bossList;

		public EnemyArrangeTable(EnemyTableMaster table)
		{
			enemies = new EnemyArrange[SLOT_NUM];
			for (int i = 0; i < SLOT_NUM; i++)
			{
				enemies[i] = new EnemyArrange();
				enemies[i].set_id = i;
			}
			bossList = new List<BossRushArrange>();

			if (table == null)
			{
				return;
			}

			if (table.enemy_list != null)
			{
				for (int i = 0; i < table.enemy_list.Length; i++)
				{
					EnemyArrange arrange = table.enemy_list[i];
					if (arrange != null && 0 <= arrange.set_id && arrange.set_id < SLOT_NUM)
					{
						enemies[arrange.set_id] = arrange;
					}
				}
			}

			if (table.boss_list != null)
			{
				for (int i = 0; i < table.boss_list.Length; i++)
				{
					if (table.boss_list[i] != null)
					{
						bossList.Add(table.boss_list[i]);
					}
				}
			}
		}

		/// <summary>
		/// The distinct enemy unit ids placed in the slots, in slot order, without 0.
		/// </summary>
		public int[] GetUniqueEnemyList()
		{
			List<int> list = new List<int>(SLOT_NUM);
			for (int i = 0; i < enemies.Length; i++)
			{
				if (enemies[i] == null || enemies[i].enemy_id == 0)
				{
					continue;
				}
				if (!list.Contains(enemies[i].enemy_id))
				{
					list.Add(enemies[i].enemy_id);
				}
			}
			return list.ToArray();
		}
	}
}
