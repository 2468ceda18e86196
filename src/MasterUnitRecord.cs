using System;

/// <summary>
/// A unit (UnitMaster): name is also the prefab and icon name; text_id names it on screen.
/// </summary>
[Serializable]
public class MasterUnitRecord : MasterRecordBase
{
	public int unit_master_id;
	public string name = string.Empty;
	public int text_id;
	public int unit_type;
	public int weapon_type;
	public int defense_type;
	public int race_type;
	public int attack_span_wait_type;

	public MasterUnitRecord()
	{
	}

	/// <summary>
	/// CSV columns; only the id, the name and the class are read by the game.
	/// </summary>
	public MasterUnitRecord(int unit_master_id, string name, int attribute, int unit_type, int rarity, int unit_category_id, int cost, int standard_skill_id, int exceed_skill_id)
	{
		this.unit_master_id = unit_master_id;
		this.name = name;
		this.unit_type = unit_type;
	}

	public UnitClassType UnitClassType
	{
		get { return (UnitClassType)unit_type; }
	}
}
