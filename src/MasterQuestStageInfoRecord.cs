using System;

/// <summary>
/// One enemy spawn of a stage (QuestStageInfoMaster and the keys of the other quest kinds).
/// </summary>
[Serializable]
public class MasterQuestStageInfoRecord : MasterRecordBase
{
	public int stage_info_id;
	public int stage_id;
	public int spawn_no;
	public int level;
	public int rarity;
	public string unit_prefab_name = string.Empty;
	public float spawn_interval;
	public float spawn_x;
	public float spawn_y;
	public bool is_boss;
	public int defense_type;
	public int overwrite_passive_skill_type;

	public MasterQuestStageInfoRecord()
	{
	}

	/// <summary>
	/// CSV columns: time is the spawn interval, spawn the spawn number, xy the x position,
	/// stitch_name the unit, LastBoss the boss flag; the others are dropped.
	/// </summary>
	public MasterQuestStageInfoRecord(int csv_id, int stage_id, float time, int spawn, int xy, string stitch_name, int round_number, int pop_type, int pop, int delete_type, bool LastBoss, string uri)
	{
		this.stage_info_id = csv_id;
		this.stage_id = stage_id;
		this.spawn_interval = time;
		this.spawn_no = spawn;
		this.spawn_x = xy;
		this.unit_prefab_name = stitch_name;
		this.is_boss = LastBoss;
	}

	public DefenseType DefenseType
	{
		get { return (DefenseType)defense_type; }
	}

	public PassiveSkillType OverwritePassiveSkillType
	{
		get { return (PassiveSkillType)overwrite_passive_skill_type; }
	}
}
