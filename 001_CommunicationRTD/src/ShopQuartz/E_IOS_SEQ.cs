namespace ShopQuartz
{
	/// <summary>
	/// Steps of the iOS store flow: start the store, then fetch the products.
	/// </summary>
	public enum E_IOS_SEQ
	{
		INIT = 0,
		GET_PRODUCT,
	}
}
