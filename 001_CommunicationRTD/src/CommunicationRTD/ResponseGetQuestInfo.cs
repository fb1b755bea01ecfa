using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Progress of the selected quest, one entry per floor, and the asset folders of the versions
	/// the quest needs (read by AssetBundleDefine, as for the master replies).
	/// </summary>
	[Serializable]
	public class ResponseGetQuestInfo : ResponseCommon
	{
		public ServerBattleInfo[] result;
		public string[] ver_folder;
	}
}
