using System;

/// <summary>
/// A quest map (QuestMapMaster).
/// </summary>
[Serializable]
public class MasterQuestMapRecord : MasterRecordBase
{
	public int map_id;
	public int text_id;
	public string name = string.Empty;

	public MasterQuestMapRecord()
	{
	}

	/// <summary>
	/// CSV columns; weight is dropped.
	/// </summary>
	public MasterQuestMapRecord(int map_id, string name, int weight)
	{
		this.map_id = map_id;
		this.name = name;
	}
}
