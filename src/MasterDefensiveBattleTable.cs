using System.Collections.Generic;

/// <summary>
/// Defensive battles, one per game week.
/// </summary>
[System.Serializable]
public class MasterDefensiveBattleTable : MasterTable<MasterDefensiveBattleRecord>
{
	public const string JSON_KEY = "DefensiveBattleMaster";

	public MasterDefensiveBattleTable()
	{
	}

	/// <summary>
	/// The battle of a GameWeek day; Saturday and Sunday fall back to a SaturdayAndSunday row.
	/// </summary>
	public MasterDefensiveBattleRecord Find(int week)
	{
		MasterDefensiveBattleRecord record = this.list.Find((MasterDefensiveBattleRecord m) => m.week == week);
		if (record == null && (week == GameWeek.Saturday || week == GameWeek.Sunday))
		{
			record = this.list.Find((MasterDefensiveBattleRecord m) => m.week == GameWeek.SaturdayAndSunday);
		}
		return record;
	}

	public static MasterDefensiveBattleTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefensiveBattleMaster section is absent.
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterDefensiveBattleTable table = new MasterDefensiveBattleTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("DefensiveBattleMaster: " + table.list.Count);
		return table;
	}

	private static MasterDefensiveBattleRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterDefensiveBattleRecord record = new MasterDefensiveBattleRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
