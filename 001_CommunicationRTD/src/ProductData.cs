using System;

/// <summary>
/// One product of the paid point shop as the server lists it (get_product_list). price is in
/// hundredths of the currency unit, e.g. 199 for 1.99.
/// </summary>
[Serializable]
public class ProductData
{
	public String		product_id;			// ストアの商品ID
	public uint			product_event_id;	// 販売イベントID
	public String		name;				// 商品名
	public int			price;				// 価格 (1/100単位)
	public int			paid_point;			// 購入で得られる石の数
	public int			always_buy;			// 0: 購入回数制限あり
	public int			rest_buy_count;		// 残り購入回数
	public DateTime		end_date;			// 販売終了日時 (期限なしはUNIX_EPOCH)
}
