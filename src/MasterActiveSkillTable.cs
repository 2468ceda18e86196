using System.Collections.Generic;

/// <summary>
/// Active skills, found by the id a unit rarity row names.
/// </summary>
[System.Serializable]
public class MasterActiveSkillTable : MasterTable<MasterActiveSkillRecord>
{
	public const string JSON_KEY = "ActiveSkillMaster";

	public MasterActiveSkillTable()
	{
	}

	public MasterActiveSkillRecord Find(int active_skill_id)
	{
		return this.list.Find((MasterActiveSkillRecord m) => m.active_skill_id == active_skill_id);
	}

	public static MasterActiveSkillTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the ActiveSkillMaster section is absent.
		if (!DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			return null;
		}
		MasterActiveSkillTable table = new MasterActiveSkillTable();
		Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log("ActiveSkillMaster: " + table.list.Count);
		return table;
	}

	private static MasterActiveSkillRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterActiveSkillRecord record = new MasterActiveSkillRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
