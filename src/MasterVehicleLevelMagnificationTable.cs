/*
 * Holds per-unit, per-level magnification records, which are looked up by linear scan. Find needs
 * both unit id and level, and FindAllByUnitId returns every level row for one unit. Records come
 * from CSV columns or from the VehicleLevelMagnificationMaster entry of a parsed dictionary, where
 * each value row is zipped with the shared key list before its fields are applied.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MasterVehicleLevelMagnificationTable : MasterTable<MasterVehicleLevelMagnificationRecord>
{
	public const string JSON_KEY = "VehicleLevelMagnificationMaster";

	public MasterVehicleLevelMagnificationTable()
	{
	}

	/// <summary>
	/// Returns the first row matching both unit id and level, for example unit 7 at level 3, or
	/// null when that pair is absent.
	/// </summary>
	public MasterVehicleLevelMagnificationRecord Find(int unit_master_id, int level)
	{
		return this.list.Find((MasterVehicleLevelMagnificationRecord m) => m.unit_master_id == unit_master_id && m.level == level);
	}

	public List<MasterVehicleLevelMagnificationRecord> FindAllByUnitId(int unit_master_id)
	{
		return this.list.FindAll((MasterVehicleLevelMagnificationRecord m) => m.unit_master_id == unit_master_id);
	}

	public static MasterVehicleLevelMagnificationTable ImportCsv(string csvText)
	{
		MasterVehicleLevelMagnificationTable result = new MasterVehicleLevelMagnificationTable();
		CsvUtil.CsvReader csvReader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for (int i = 0; i < csvReader.Length; i++)
		{
			CsvUtil.Record record = csvReader.GetRecord(i);
			int unit_magnification_id = record.GetInt(1);
			int unit_master_id = record.GetInt(2);
			// Columns 3 to 5 are parsed as floats, and the level comes from column 6 even though
			// it is the last constructor argument.
			float rarity3_magnification = record.GetFloat(3);
			float rarity4_magnification = record.GetFloat(4);
			float rarity5_magnification = record.GetFloat(5);
			int level = record.GetInt(6);
			MasterVehicleLevelMagnificationRecord record2 = new MasterVehicleLevelMagnificationRecord(unit_magnification_id, unit_master_id, rarity3_magnification, rarity4_magnification, rarity5_magnification, level);
			result.Add(record2);
		}
		return result;
	}

	public static MasterVehicleLevelMagnificationTable Load(Dictionary<string, object> dic)
	{
		if (!DictionaryUtility.ContainsStringKey("VehicleLevelMagnificationMaster", dic))
		{
			return null;
		}
		MasterVehicleLevelMagnificationTable masterVehicleLevelMagnificationTable = new MasterVehicleLevelMagnificationTable();
		Dictionary<string, object> dictionary = dic["VehicleLevelMagnificationMaster"] as Dictionary<string, object>;
		List<object> key_ = dictionary[MasterTable<MasterVehicleLevelMagnificationRecord>.KEY_NAME] as List<object>;
		List<object> list = dictionary[MasterTable<MasterVehicleLevelMagnificationRecord>.VALUE_NAME] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			List<object> value_ = list[i] as List<object>;
			// Every row is converted against the same key list, so rows are expected to list
			// values in that key order.
			MasterVehicleLevelMagnificationRecord record = MasterVehicleLevelMagnificationTable.LoadRecord(MasterTable<MasterVehicleLevelMagnificationRecord>.ConvertFakeJson(key_, value_));
			masterVehicleLevelMagnificationTable.Add(record);
		}
		Debug.Log("VehicleLevelMagnificationMaster: " + masterVehicleLevelMagnificationTable.list.Count);
		return masterVehicleLevelMagnificationTable;
	}

	private static MasterVehicleLevelMagnificationRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterVehicleLevelMagnificationRecord masterVehicleLevelMagnificationRecord = new MasterVehicleLevelMagnificationRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			masterVehicleLevelMagnificationRecord.FieldUpdate(pair);
		}
		return masterVehicleLevelMagnificationRecord;
	}
}
