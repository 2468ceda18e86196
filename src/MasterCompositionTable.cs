using System.Collections.Generic;

/// <summary>
/// Mix costs, found by composition_id (a rarity, a limit-break count or a rarity difference).
/// </summary>
[System.Serializable]
public class MasterCompositionTable : MasterTable<MasterCompositionRecord>
{
	public const string JSON_KEY = "CompositionMaster";

	public MasterCompositionTable()
	{
	}

	public MasterCompositionRecord Find(int composition_id)
	{
		return this.list.Find((MasterCompositionRecord m) => m.composition_id == composition_id);
	}

	public static MasterCompositionTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the CompositionMaster section is absent.
		return LoadRows<MasterCompositionTable>(JSON_KEY, dic);
	}
}
