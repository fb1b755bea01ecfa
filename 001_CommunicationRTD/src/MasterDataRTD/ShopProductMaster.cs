namespace MasterDataRTD
{
	/// <summary>
	/// Row of the shop product table.
	/// </summary>
	[System.Serializable]
	public class ShopProductMaster
	{
		public int id;
	}
}
