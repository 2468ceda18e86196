using UnityEngine;

/// <summary>
/// 購入商品情報
/// </summary>
public class PLPurchaseProduct
{
	/// <summary>
	/// 商品ID
	/// </summary>
	public string Id;

	/// <summary>
	/// 価格
	/// </summary>
	public string Price;

	/// <summary>
	/// Both fields stay null until assigned; the constructor sets nothing.
	/// </summary>
	public PLPurchaseProduct()
	{
	}
}
