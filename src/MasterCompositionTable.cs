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
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterCompositionTable table = new MasterCompositionTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("CompositionMaster: " + table.list.Count);
		return table;
	}

	private static MasterCompositionRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterCompositionRecord record = new MasterCompositionRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
