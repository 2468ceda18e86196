using System;

/// <summary>
/// A unit of the tutorial party (TutorialPlatoonMaster): hero, vehicle, then the summons.
/// </summary>
[Serializable]
public class MasterTutorialPlatoonRecord : MasterRecordBase
{
	public int unit_master_id;
	public int level;
	public int rarity;
	public int hp_level;
	public int attack_level;
	public int defense_level;
	public int critical_level;
	public int move_speed_level;
	public int recovery_level;

	public MasterTutorialPlatoonRecord()
	{
	}

	/// <summary>
	/// CSV columns; none of them matches a field the game reads.
	/// </summary>
	public MasterTutorialPlatoonRecord(int csv_id, int deck_id, int troop, int class_, int HP, int ATK, int auto_skill, int active_skill, int type, int priority)
	{
	}
}
