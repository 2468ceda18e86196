using System;

/// <summary>
/// A shop line (ShopItemMaster): shopitem_type is a ShopItemType and shopitem_type_id the item,
/// unit or gacha id; price is paid in the item currency; open/close bound the sale.
/// </summary>
[Serializable]
public class MasterShopItemRecord : MasterRecordBase
{
	public int shopitem_id;
	public int shop_id;
	public int shopitem_type;
	public int shopitem_type_id;
	public int amount;
	public int price;
	public int limit;
	public int currency;
	public int rarity;
	public int level;
	public string open = string.Empty;
	public string close = string.Empty;

	public MasterShopItemRecord()
	{
	}

	/// <summary>
	/// CSV columns; stock is the limit and pay_num the price, the others are dropped.
	/// </summary>
	public MasterShopItemRecord(int shopitem_id, int shop_id, int shopitem_type_id, int payment_id, int stock, int count_num, int pay_num, int normal_get_item_max, int special_get_item_max, int priority, string open, string close)
	{
		this.shopitem_id = shopitem_id;
		this.shop_id = shop_id;
		this.shopitem_type_id = shopitem_type_id;
		this.limit = stock;
		this.price = pay_num;
		this.open = open;
		this.close = close;
	}
}
