/*
 * Holds unit records and finds them by id or by exact name through linear search, returning the
 * first match or null. ImportCsv builds records by column position, and Load builds them from the
 * UnitMaster entry of a parsed dictionary by applying each key-value pair to an empty record.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MasterUnitTable : MasterTable<MasterUnitRecord>
{
	public const string JSON_KEY = "UnitMaster";

	public MasterUnitTable()
	{
	}

	public MasterUnitRecord Find(int unit_master_id)
	{
		return this.list.Find((MasterUnitRecord m) => m.unit_master_id == unit_master_id);
	}

	public MasterUnitRecord FindByName(string name)
	{
		// The name comparison uses string equality, so it is case-sensitive and must match
		// exactly.
		return this.list.Find((MasterUnitRecord m) => m.name == name);
	}

	public static MasterUnitTable ImportCsv(string csvText)
	{
		MasterUnitTable result = new MasterUnitTable();
		CsvUtil.CsvReader csvReader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for (int i = 0; i < csvReader.Length; i++)
		{
			CsvUtil.Record record = csvReader.GetRecord(i);
			int unit_master_id = record.GetInt(1);
			string name = record.GetString(2);
			int attribute = record.GetInt(3);
			// The class type column is parsed as a UnitClassType enum and then stored as its
			// integer value.
			int unit_type = (int)record.GetEnum<UnitClassType>(4);
			int rarity = record.GetInt(5);
			int unit_category_id = record.GetInt(6);
			int cost = record.GetInt(7);
			int standard_skill_id = record.GetInt(8);
			int exceed_skill_id = record.GetInt(9);
			MasterUnitRecord record2 = new MasterUnitRecord(unit_master_id, name, attribute, unit_type, rarity, unit_category_id, cost, standard_skill_id, exceed_skill_id);
			result.Add(record2);
		}
		return result;
	}

	public static MasterUnitTable Load(Dictionary<string, object> dic)
	{
		// Must stay equal to JSON_KEY. A missing entry returns null, so callers must handle the
		// absent table.
		if (!DictionaryUtility.ContainsStringKey("UnitMaster", dic))
		{
			return null;
		}
		MasterUnitTable masterUnitTable = new MasterUnitTable();
		Dictionary<string, object> dictionary = dic["UnitMaster"] as Dictionary<string, object>;
		List<object> key_ = dictionary[MasterTable<MasterUnitRecord>.KEY_NAME] as List<object>;
		List<object> list = dictionary[MasterTable<MasterUnitRecord>.VALUE_NAME] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			List<object> value_ = list[i] as List<object>;
			MasterUnitRecord record = MasterUnitTable.LoadRecord(MasterTable<MasterUnitRecord>.ConvertFakeJson(key_, value_));
			masterUnitTable.Add(record);
		}
		Debug.Log("UnitMaster: " + masterUnitTable.list.Count);
		return masterUnitTable;
	}

	private static MasterUnitRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterUnitRecord masterUnitRecord = new MasterUnitRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			masterUnitRecord.FieldUpdate(pair);
		}
		return masterUnitRecord;
	}
}
