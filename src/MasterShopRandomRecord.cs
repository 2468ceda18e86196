using System;

/// <summary>
/// A line the random shop may offer (ShopRandomMaster); the same columns as a shop line.
/// </summary>
[Serializable]
public class MasterShopRandomRecord : MasterRecordBase
{
	public int shoprandom_id;
	public int shopitem_type;
	public int shopitem_type_id;
	public int amount;
	public int price;
	public int currency;
	public int rarity;
	public int level;

	public MasterShopRandomRecord()
	{
	}

	/// <summary>
	/// CSV columns; only the id is kept.
	/// </summary>
	public MasterShopRandomRecord(int shoprandom_id, int black_multi_num, int black_max_num, int all_num, int kaisu_upper_limit, int need_kiseki_num, int present_times_num, int bonus_count_num, int bonus_kiseki_num, string open, string close)
	{
		this.shoprandom_id = shoprandom_id;
	}
}
