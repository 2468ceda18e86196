using System;

/// <summary>
/// A shop (ShopMaster); shop_id is the ShopType value.
/// </summary>
[Serializable]
public class MasterShopRecord : MasterRecordBase
{
	public int shop_id;
	public string name = string.Empty;

	public MasterShopRecord()
	{
	}

	public MasterShopRecord(int shop_id, string name)
	{
		this.shop_id = shop_id;
		this.name = name;
	}
}
