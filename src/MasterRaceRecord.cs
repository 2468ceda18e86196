using System;

/// <summary>
/// A race (RaceMaster); race_id is the RaceType value, display_name a text id.
/// </summary>
[Serializable]
public class MasterRaceRecord : MasterRecordBase
{
	public int race_id;
	public string name = string.Empty;
	public int display_name;

	public MasterRaceRecord()
	{
	}

	/// <summary>
	/// CSV columns; effective and ineffective are dropped.
	/// </summary>
	public MasterRaceRecord(int race_id, string name, int effective, int ineffective)
	{
		this.race_id = race_id;
		this.name = name;
	}
}
