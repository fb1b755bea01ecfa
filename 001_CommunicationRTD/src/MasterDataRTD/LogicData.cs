namespace MasterDataRTD
{
	/// <summary>
	/// One trigger of an enemy attack logic and the actions it runs.
	/// </summary>
	[System.Serializable]
	public class LogicData
	{
		public int trigger_type;
		public int trigger_param;
		public ActionData[] action_data;
	}
}
