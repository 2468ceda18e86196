using System.Collections.Generic;

/// <summary>
/// Advent events, found by advent_id; list is in map order.
/// </summary>
[System.Serializable]
public class MasterAdventTable : MasterTable<MasterAdventRecord>
{
	public const string JSON_KEY = "AdventMaster";

	public MasterAdventTable()
	{
	}

	public MasterAdventRecord Find(int advent_id)
	{
		return this.list.Find((MasterAdventRecord m) => m.advent_id == advent_id);
	}

	public static MasterAdventTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the AdventMaster section is absent.
		return LoadRows<MasterAdventTable>(JSON_KEY, dic);
	}
}
