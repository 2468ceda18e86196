/*
 * Holds weapon records looked up by id or exact name, each by a linear scan returning the first
 * match or null. Records are built either from CSV columns 1 to 4 or from the WeaponMaster entry
 * of a parsed dictionary by applying each key-value pair to a new record.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MasterWeaponTable : MasterTable<MasterWeaponRecord>
{
	public const string JSON_KEY = "WeaponMaster";

	public MasterWeaponTable()
	{
	}

	public MasterWeaponRecord Find(int weapon_id)
	{
		return this.list.Find((MasterWeaponRecord m) => m.weapon_id == weapon_id);
	}

	public MasterWeaponRecord FindByName(string name)
	{
		// String equality makes this lookup case-sensitive. With duplicate names, only the
		// earliest record is found.
		return this.list.Find((MasterWeaponRecord m) => m.name == name);
	}

	public static MasterWeaponTable ImportCsv(string csvText)
	{
		MasterWeaponTable result = new MasterWeaponTable();
		CsvUtil.CsvReader csvReader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for (int i = 0; i < csvReader.Length; i++)
		{
			CsvUtil.Record record = csvReader.GetRecord(i);
			int weapon_id = record.GetInt(1);
			string name = record.GetString(2);
			int attribute = record.GetInt(3);
			int weapon_type_id = record.GetInt(4);
			MasterWeaponRecord record2 = new MasterWeaponRecord(weapon_id, name, attribute, weapon_type_id);
			result.Add(record2);
		}
		return result;
	}

	public static MasterWeaponTable Load(Dictionary<string, object> dic)
	{
		// The literal must match JSON_KEY. When the entry is absent, null is returned rather than
		// an empty table.
		if (!DictionaryUtility.ContainsStringKey("WeaponMaster", dic))
		{
			return null;
		}
		MasterWeaponTable masterWeaponTable = new MasterWeaponTable();
		Dictionary<string, object> dictionary = dic["WeaponMaster"] as Dictionary<string, object>;
		List<object> key_ = dictionary[MasterTable<MasterWeaponRecord>.KEY_NAME] as List<object>;
		List<object> list = dictionary[MasterTable<MasterWeaponRecord>.VALUE_NAME] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			List<object> value_ = list[i] as List<object>;
			MasterWeaponRecord record = MasterWeaponTable.LoadRecord(MasterTable<MasterWeaponRecord>.ConvertFakeJson(key_, value_));
			masterWeaponTable.Add(record);
		}
		Debug.Log("WeaponMaster: " + masterWeaponTable.list.Count);
		return masterWeaponTable;
	}

	private static MasterWeaponRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterWeaponRecord masterWeaponRecord = new MasterWeaponRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			masterWeaponRecord.FieldUpdate(pair);
		}
		return masterWeaponRecord;
	}
}
