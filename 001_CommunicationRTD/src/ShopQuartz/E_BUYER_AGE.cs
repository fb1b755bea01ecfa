namespace ShopQuartz
{
	/// <summary>
	/// The buyer's age band chosen before a purchase; the monthly limit depends on it. Until the
	/// player answers, the youngest band (the strictest limit) applies.
	/// </summary>
	public enum E_BUYER_AGE
	{
		E_BUYER_AGE_16UNDER = 0,
		E_BUYER_AGE_FROM_16_DURING_19,
		E_BUYER_AGE_20ABOVE,
	}
}
