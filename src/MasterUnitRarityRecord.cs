using System;

/// <summary>
/// Base stats of a unit at one rarity (UnitRarityMaster).
/// </summary>
[Serializable]
public class MasterUnitRarityRecord : MasterRecordBase
{
	public int unit_rarity_id;
	public int unit_master_id;
	public int rarity;
	public int max_hp;
	public int attack;
	public int defense;
	public int summon_cost;
	public int recovery;
	public int active_skill_type1;
	public int active_skill_type2;
	public int passive_skill_type;
	public float critical;
	public float move_speed;
	public float summon_interval;
	public float skill_interval_0;
	public float skill_interval_1;

	public MasterUnitRarityRecord()
	{
	}

	/// <summary>
	/// CSV columns; those with no field here are dropped.
	/// </summary>
	public MasterUnitRarityRecord(int unit_rarity_id, int unit_master_id, int rarity, int hp, int atk, int def, int mnd, int agi, int skill, int exceed_skill, int awa, int mov, int magic_avoid, int physical_avoid, int magic_resist, int physical_resist)
	{
		this.unit_rarity_id = unit_rarity_id;
		this.unit_master_id = unit_master_id;
		this.rarity = rarity;
		this.max_hp = hp;
		this.attack = atk;
		this.defense = def;
		this.active_skill_type1 = skill;
		this.active_skill_type2 = exceed_skill;
		this.move_speed = mov;
	}
}
