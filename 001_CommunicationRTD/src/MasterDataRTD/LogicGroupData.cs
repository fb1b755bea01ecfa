namespace MasterDataRTD
{
	/// <summary>
	/// The attack logic group an enemy unit refers to by logic_group_id.
	/// </summary>
	[System.Serializable]
	public class LogicGroupData
	{
		public uint logic_group_id;
		public LogicData[] logic_data;
	}
}
