using System;

/// <summary>
/// A quest mission (QuestMissionMaster).
/// </summary>
[Serializable]
public class MasterQuestMissionRecord : MasterRecordBase
{
	public int quest_mission_id;
	public int mission_type;
	public string name = string.Empty;

	public MasterQuestMissionRecord()
	{
	}

	/// <summary>
	/// CSV columns; mission_content_type is the mission type, the rest is dropped.
	/// </summary>
	public MasterQuestMissionRecord(int quest_mission_id, string name, int mission_content_type, int map_id, int rarity, int enemy_count, string quest_id_symbol, string description)
	{
		this.quest_mission_id = quest_mission_id;
		this.name = name;
		this.mission_type = mission_content_type;
	}
}
