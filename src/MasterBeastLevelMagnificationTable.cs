using System.Collections.Generic;

/// <summary>
/// Summon-beast multipliers by level; two tables of this kind are loaded, one for max HP
/// (MAX_HP_JSON_KEY) and one for attack (ATTACK_JSON_KEY).
/// </summary>
[System.Serializable]
public class MasterBeastLevelMagnificationTable : MasterTable<MasterBeastLevelMagnificationRecord>
{
	public const string MAX_HP_JSON_KEY = "BeastLevelMaxHPMagnificationMaster";
	public const string ATTACK_JSON_KEY = "BeastLevelAttackMagnificationMaster";

	public MasterBeastLevelMagnificationTable()
	{
	}

	public MasterBeastLevelMagnificationRecord Find(int level)
	{
		return this.list.Find((MasterBeastLevelMagnificationRecord m) => m.level == level);
	}

	public static MasterBeastLevelMagnificationTable Load(string jsonKey, Dictionary<string, object> dic)
	{
		// Returns null when the section named by jsonKey is absent.
		if (!DictionaryUtility.ContainsStringKey(jsonKey, dic))
		{
			return null;
		}
		MasterBeastLevelMagnificationTable table = new MasterBeastLevelMagnificationTable();
		Dictionary<string, object> srcDic = dic[jsonKey] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		List<object> records = srcDic[VALUE_NAME] as List<object>;
		for (int i = 0; i < records.Count; i++)
		{
			List<object> recordList = records[i] as List<object>;
			table.Add(LoadRecord(ConvertFakeJson(keyNames, recordList)));
		}
		Debug.Log(jsonKey + ": " + table.list.Count);
		return table;
	}

	private static MasterBeastLevelMagnificationRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterBeastLevelMagnificationRecord record = new MasterBeastLevelMagnificationRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
