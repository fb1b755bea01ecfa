namespace MasterDataRTD
{
	/// <summary>
	/// Units one gacha draw gave.
	/// </summary>
	[System.Serializable]
	public class GachaGetUnitDatas
	{
		public UnitData[] m_GetUnits;
	}
}
