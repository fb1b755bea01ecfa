namespace ShopQuartz
{
	/// <summary>
	/// Where a retried purchase starts again. Each value is the shop screen's mode number that the
	/// retry jumps to: the product list request (5200) or the store purchase step (5400).
	/// </summary>
	public enum E_SEQ_PURCHASE
	{
		GET_PRODUCT = 5200,
		PURCHASE_AND_BEG = 5400,
	}
}
