using UnityEngine;

/// <summary>
/// パーティ全体で合算するアクセサリー効果.
/// クエスト中のパーティメンバーの装備(AccessoryEquipment)を合計して返す.
/// </summary>
public static class AccessoryParty
{
	private delegate void ActionEquip(AccessoryEquipment equip);

	/// <summary>
	/// 装備を持つパーティメンバー全員に処理を行う.
	/// </summary>
	private static void ForEachEquipment(ActionEquip action)
	{
		Party.ForEachUnit(delegate (Character unit)
		{
			if (unit.CharaData.m_UnitData != null && unit.CharaData.m_UnitData.acceEquip != null)
			{
				action(unit.CharaData.m_UnitData.acceEquip);
			}
		});
	}

	/// <summary>
	/// カウンター発動率の加算値(%)
	/// </summary>
	public static int GetCounterRate()
	{
		int rate = 0;
		ForEachEquipment((equip) => { rate += equip.counterRate; });
		return rate;
	}

	/// <summary>
	/// 先制(敵の行動遅延)発生率の加算値(%)
	/// </summary>
	public static int GetFirstAtkRate()
	{
		int rate = 0;
		ForEachEquipment((equip) => { rate += equip.firstAtkRate; });
		return rate;
	}

	/// <summary>
	/// スーパー防御発生率の加算値. 装備の値は 1/10 % 単位で、呼び出し側が 0.1 倍して使う.
	/// </summary>
	public static float GetSuperDefenceRate()
	{
		float rate = 0f;
		ForEachEquipment((equip) => { rate += equip.spDefenceRate; });
		return rate;
	}

	/// <summary>
	/// 宝箱取得時に得るソウルの加算値
	/// </summary>
	public static int GetTreasureSoul()
	{
		int soul = 0;
		ForEachEquipment((equip) => { soul += equip.GetTreasureSoul(); });
		return soul;
	}

	/// <summary>
	/// クエスト開始時(冒険再開ではない時)の処理: 初期ソウルアップを付与する.
	/// </summary>
	public static void OnQuestStart()
	{
		int soul = 0;
		ForEachEquipment((equip) => { soul += equip.initialSoulUp; });
		if (soul > 0)
		{
			// FluctuationSoul spends a positive value and grants a negative one.
			Party.FluctuationSoul(-soul);
		}
	}
}
