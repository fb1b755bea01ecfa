/// <summary>
/// アクセサリー共通処理
/// </summary>
public static class AccessoryUtils
{
	/// <summary>
	/// アクセサリーの対象スタイルが指定クラスと一致しているか.
	/// パーティスキルと同じく、スタイル 5 は全クラスが対象.
	/// </summary>
	public static bool IsEqualStlyeAndClass(MasterDataRTD.AccessoryMaster master, PlayerUnitData.Class unitClass)
	{
		if (master == null)
		{
			return false;
		}
		return PartySkillUtil.IsEqualStlyeAndClass(master.style, unitClass);
	}
}
