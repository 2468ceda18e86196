/*
 * Loads race definitions from CSV text or from the RaceMaster entry of a parsed dictionary, and
 * finds them by id or name. ImportCsv reads four columns per row. Load passes each row, together
 * with the shared key names, through ConvertFakeJson and then into LoadRecord.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterRaceTable : MasterTable<MasterRaceRecord>
{
	public const string JSON_KEY = "RaceMaster";

	public MasterRaceTable () : base () { }

	/// <summary>
	/// Returns the first race with this id in table order, or null when none matches.
	/// </summary>
	public MasterRaceRecord Find(int race_id)
	{
	    return list.Find (
	        delegate (MasterRaceRecord m) {
                return m.race_id == race_id;
	        }
	    );
	}
	/// <summary>
	/// Name matching uses ==, so it is ordinal and case-sensitive.
	/// </summary>
	public MasterRaceRecord FindByName(string name)
	{
	    return list.Find (
	        delegate (MasterRaceRecord m) {
                return m.name == name;
	        }
	    );
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterRaceTable ImportCsv(string csvText)
	{
		MasterRaceTable table = new MasterRaceTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			int race_id = record.GetInt(1);
			string name = record.GetString(2);
			int effective = record.GetInt(3);
			int ineffective = record.GetInt(4);
			MasterRaceRecord data = new MasterRaceRecord(race_id, name, effective, ineffective);
			table.Add(data);
		}
		return table;
	}

	public static MasterRaceTable Load(Dictionary<string, object> dic)
	{
		// When RaceMaster is absent, the result is null, not an empty table.
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterRaceTable table = new MasterRaceTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterRaceRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			// The log label is a literal, so renaming JSON_KEY leaves this text unchanged.
			Debug.Log("RaceMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	private static MasterRaceRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary gives a null record; otherwise FieldUpdate is applied once for each
		// key/value pair on a new record.
		if (dic == null) return null;
		MasterRaceRecord record = new MasterRaceRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
