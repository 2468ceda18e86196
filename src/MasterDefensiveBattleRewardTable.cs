using System.Collections.Generic;

/// <summary>
/// Defensive battle rewards, several per game week.
/// </summary>
[System.Serializable]
public class MasterDefensiveBattleRewardTable : MasterTable<MasterDefensiveBattleRewardRecord>
{
	public const string JSON_KEY = "DefensiveBattleRewardMaster";

	public MasterDefensiveBattleRewardTable()
	{
	}

	/// <summary>
	/// The rewards of a GameWeek day, with the SaturdayAndSunday rows on the weekend; an empty
	/// list, not null, when there are none.
	/// </summary>
	public List<MasterDefensiveBattleRewardRecord> FindAllbyWeekday(int week)
	{
		bool weekend = week == GameWeek.Saturday || week == GameWeek.Sunday;
		return this.list.FindAll((MasterDefensiveBattleRewardRecord m) => m.week == week || (weekend && m.week == GameWeek.SaturdayAndSunday));
	}

	public static MasterDefensiveBattleRewardTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefensiveBattleRewardMaster section is absent.
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterDefensiveBattleRewardTable table = new MasterDefensiveBattleRewardTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("DefensiveBattleRewardMaster: " + table.list.Count);
		return table;
	}

	private static MasterDefensiveBattleRewardRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterDefensiveBattleRewardRecord record = new MasterDefensiveBattleRewardRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
