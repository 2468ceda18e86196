using System.Collections.Generic;

/// <summary>
/// Achievements, found by achievement_id.
/// </summary>
[System.Serializable]
public class MasterAchievementTable : MasterTable<MasteAchievementRecord>
{
	public const string JSON_KEY = "AchievementMaster";

	public MasterAchievementTable()
	{
	}

	public MasteAchievementRecord Find(int achievement_id)
	{
		return this.list.Find((MasteAchievementRecord m) => m.achievement_id == achievement_id);
	}

	public static MasterAchievementTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the AchievementMaster section is absent.
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterAchievementTable table = new MasterAchievementTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("AchievementMaster: " + table.list.Count);
		return table;
	}

	private static MasteAchievementRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasteAchievementRecord record = new MasteAchievementRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
