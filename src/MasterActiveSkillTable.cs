using System.Collections.Generic;

/// <summary>
/// Active skills, found by the id a unit rarity row names.
/// </summary>
[System.Serializable]
public class MasterActiveSkillTable : MasterTable<MasterActiveSkillRecord>
{
	public const string JSON_KEY = "ActiveSkillMaster";

	public MasterActiveSkillTable()
	{
	}

	public MasterActiveSkillRecord Find(int active_skill_id)
	{
		return this.list.Find((MasterActiveSkillRecord m) => m.active_skill_id == active_skill_id);
	}

	public static MasterActiveSkillTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the ActiveSkillMaster section is absent.
		return LoadRows<MasterActiveSkillTable>(JSON_KEY, dic);
	}
}
