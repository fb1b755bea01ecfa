namespace MasterDataRTD
{
	/// <summary>
	/// One action of an enemy attack logic.
	/// </summary>
	[System.Serializable]
	public class ActionData
	{
		public int action_type;
		public int action_param_0;
		public int action_param_1;
	}
}
