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
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterAdventTable table = new MasterAdventTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("AdventMaster: " + table.list.Count);
		return table;
	}

	private static MasterAdventRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterAdventRecord record = new MasterAdventRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
