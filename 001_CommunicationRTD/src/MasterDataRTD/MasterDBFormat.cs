namespace MasterDataRTD
{
	/// <summary>
	/// Which payload format each master table travels in. get_master is asked for JSON
	/// (response_use_json, the request's default) unless the table is one of the tree tables,
	/// which come as MessagePack like the level data; the readers (ComManager, ClientData,
	/// DownLoadMasterDB) take the reply from the string or the bytes accordingly.
	/// </summary>
	public static class MasterDBFormat
	{
		public static bool IsUseJSON(MASTERDB masterId)
		{
			switch (masterId)
			{
			case MASTERDB.SPIRITS_TREE:
			case MASTERDB.SPIRITS_TREE_NUTS:
			case MASTERDB.SPIRITS_TREE_NUTS_POS:
			case MASTERDB.SPIRITS_TREE_ADD:
			case MASTERDB.SPIRITS_TREE_COLLECTION:
			case MASTERDB.SPIRITS_TREE_ACTION:
			case MASTERDB.SPIRITS_TREE_CHIBI_POS:
			case MASTERDB.SPIRITS_TREE_PARAM:
			case MASTERDB.SPIRITS_TREE_NUTS_QUEUE:
				return false;
			default:
				return true;
			}
		}
	}
}
