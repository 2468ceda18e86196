using System;

/// <summary>
/// A gacha (GachaMaster): name matches the shop title; text_id names it on screen.
/// </summary>
[Serializable]
public class MasterGachaRecord : MasterRecordBase
{
	public int gacha_id;
	public string name = string.Empty;
	public int text_id;

	public MasterGachaRecord()
	{
	}

	/// <summary>
	/// CSV columns; count_type and discount_special_campaign are dropped.
	/// </summary>
	public MasterGachaRecord(int gacha_id, string name, int count_type, int discount_special_campaign)
	{
		this.gacha_id = gacha_id;
		this.name = name;
	}
}
