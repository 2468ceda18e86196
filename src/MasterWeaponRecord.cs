using System;

/// <summary>
/// A weapon type (WeaponMaster); weapon_id is the WeaponType value, display_name a text id.
/// </summary>
[Serializable]
public class MasterWeaponRecord : MasterRecordBase
{
	public int weapon_id;
	public string name = string.Empty;
	public int display_name;

	public MasterWeaponRecord()
	{
	}

	/// <summary>
	/// CSV columns; attribute and weapon_type_id are dropped.
	/// </summary>
	public MasterWeaponRecord(int weapon_id, string name, int attribute, int weapon_type_id)
	{
		this.weapon_id = weapon_id;
		this.name = name;
	}
}
