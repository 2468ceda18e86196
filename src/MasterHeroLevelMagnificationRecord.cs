using System;

/// <summary>
/// Hero stat multipliers and power-up cost per level (HeroLevelMagnificationMaster).
/// </summary>
[Serializable]
public class MasterHeroLevelMagnificationRecord : MasterRecordBase
{
	public int unit_master_id;
	public int level;
	public int cost;
	public float max_hp_mag;
	public float attack_mag;
	public float recover_mag;

	public MasterHeroLevelMagnificationRecord()
	{
	}

	/// <summary>
	/// CSV columns; defense_ratio_smart and fixed_damage are dropped.
	/// </summary>
	public MasterHeroLevelMagnificationRecord(int unit_master_id, int level, float attack_ratio_smart, float hp_ratio_smart, float defense_ratio_smart, int fixed_damage)
	{
		this.unit_master_id = unit_master_id;
		this.level = level;
		this.attack_mag = attack_ratio_smart;
		this.max_hp_mag = hp_ratio_smart;
		this.recover_mag = 1.0f;
	}
}
