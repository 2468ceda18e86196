using System.Collections.Generic;

/// <summary>
/// Defense ranks: the text shown for a DP value.
/// </summary>
[System.Serializable]
public class MasterDefenseTable : MasterTable<MasterDefenseRecord>
{
	public const string JSON_KEY = "DefenseMaster";

	public MasterDefenseTable()
	{
	}

	/// <summary>
	/// The row with the highest defense not above dp, e.g. rows 0, 20 and 40 give 20 for dp 35;
	/// null when dp is below every row.
	/// </summary>
	public MasterDefenseRecord Find(int dp)
	{
		MasterDefenseRecord found = null;
		foreach (MasterDefenseRecord m in this.list)
		{
			if (m.defense <= dp && (found == null || m.defense > found.defense))
			{
				found = m;
			}
		}
		return found;
	}

	public static MasterDefenseTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefenseMaster section is absent.
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterDefenseTable table = new MasterDefenseTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("DefenseMaster: " + table.list.Count);
		return table;
	}

	private static MasterDefenseRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterDefenseRecord record = new MasterDefenseRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
