using System;

/// <summary>
/// Vehicle stat multipliers and power-up cost per level (VehicleLevelMagnificationMaster).
/// </summary>
[Serializable]
public class MasterVehicleLevelMagnificationRecord : MasterRecordBase
{
	public int unit_master_id;
	public int level;
	public int cost;
	public float max_hp_mag;
	public float attack_mag;
	public float move_speed_mag;

	public MasterVehicleLevelMagnificationRecord()
	{
	}

	/// <summary>
	/// CSV columns; the per-rarity multipliers have no field here and are dropped.
	/// </summary>
	public MasterVehicleLevelMagnificationRecord(int unit_magnification_id, int unit_master_id, float rarity3_magnification, float rarity4_magnification, float rarity5_magnification, int level)
	{
		this.unit_master_id = unit_master_id;
		this.level = level;
	}
}
