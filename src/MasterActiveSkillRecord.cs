using System;

/// <summary>
/// An active skill (ActiveSkillMaster): display_name and description are text ids, icon_name the
/// skill button sprite, resource_key the effect asset.
/// </summary>
[Serializable]
public class MasterActiveSkillRecord : MasterRecordBase
{
	public int active_skill_id;
	public int display_name;
	public int description;
	public string icon_name = string.Empty;
	public string resource_key = string.Empty;

	public MasterActiveSkillRecord()
	{
	}
}
