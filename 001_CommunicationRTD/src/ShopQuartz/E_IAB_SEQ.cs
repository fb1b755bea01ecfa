namespace ShopQuartz
{
	/// <summary>
	/// Steps of the Android in-app billing flow: start the billing service, fetch the products,
	/// then either check and consume a new purchase or consume purchases still pending.
	/// </summary>
	public enum E_IAB_SEQ
	{
		INIT = 0,
		GET_PRODUCT,
		POINT_CHECK,
		POINT_BILL,
		RESTORE_BILL,
	}
}
