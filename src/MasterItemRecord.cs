using System;

/// <summary>
/// An item (ItemMaster): name is the atlas sprite name; text_id names it on screen.
/// </summary>
[Serializable]
public class MasterItemRecord : MasterRecordBase
{
	public int item_master_id;
	public string name = string.Empty;
	public int text_id;
	public int hard_limit;
	public int item_effect_type;
	public int unique_item_type;

	public MasterItemRecord()
	{
	}

	/// <summary>
	/// CSV columns; max_possession is the hard limit, the others are dropped.
	/// </summary>
	public MasterItemRecord(int item_master_id, string name, int item_kind, int enhanced_chara_id, int max_possession, int icon, int select_kind)
	{
		this.item_master_id = item_master_id;
		this.name = name;
		this.hard_limit = max_possession;
	}

	public ItemEffectType ItemEffectType
	{
		get { return (ItemEffectType)item_effect_type; }
	}

	public UniqueItemType UniqueItemType
	{
		get { return (UniqueItemType)unique_item_type; }
	}
}
