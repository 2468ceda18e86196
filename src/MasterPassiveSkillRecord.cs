using System;

/// <summary>
/// A passive skill (PassiveSkillMaster); display_name and description are text ids.
/// </summary>
[Serializable]
public class MasterPassiveSkillRecord : MasterRecordBase
{
	public int passive_skill_id;
	public string name = string.Empty;
	public int display_name;
	public int description;

	public MasterPassiveSkillRecord()
	{
	}

	/// <summary>
	/// CSV columns; attack_ratio and fixed_damage are dropped.
	/// </summary>
	public MasterPassiveSkillRecord(int passive_skill_id, string name, int attack_ratio, int fixed_damage)
	{
		this.passive_skill_id = passive_skill_id;
		this.name = name;
	}
}
