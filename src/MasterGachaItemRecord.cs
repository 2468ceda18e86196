using System;

/// <summary>
/// One prize of a gacha (GachaItemMaster).
/// </summary>
[Serializable]
public class MasterGachaItemRecord : MasterRecordBase
{
	public int gachaitem_id;
	public int gacha_id;

	public MasterGachaItemRecord()
	{
	}

	/// <summary>
	/// CSV columns; only the two ids are read by the game.
	/// </summary>
	public MasterGachaItemRecord(int gachaitem_id, int gacha_id, int type, int item_master_id, int num, int rarity, string item_id_symbol, string is_limit)
	{
		this.gachaitem_id = gachaitem_id;
		this.gacha_id = gacha_id;
	}
}
