/*
 * Builds tutorial platoon rows, either from ten-column CSV text or from the TutorialPlatoonMaster
 * entry of a parsed dictionary. Like the tutorial event table, it adds no lookups, only the two
 * loaders and LoadRecord, which fills each record.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterTutorialPlatoonTable : MasterTable<MasterTutorialPlatoonRecord>
{
	public const string JSON_KEY = "TutorialPlatoonMaster";

	public MasterTutorialPlatoonTable () : base () { }

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterTutorialPlatoonTable ImportCsv(string csvText)
	{
		MasterTutorialPlatoonTable table = new MasterTutorialPlatoonTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// All ten columns are read with GetInt, from column 1 to column 10, and passed to the
			// constructor in the same order.
			int csv_id = record.GetInt(1);
			int deck_id = record.GetInt(2);
			int troop = record.GetInt(3);
			int class_ = record.GetInt(4);
			int HP = record.GetInt(5);
			int ATK = record.GetInt(6);
			int auto_skill = record.GetInt(7);
			int active_skill = record.GetInt(8);
			int type = record.GetInt(9);
			int priority = record.GetInt(10);
			MasterTutorialPlatoonRecord data = new MasterTutorialPlatoonRecord(csv_id, deck_id, troop, class_, HP, ATK, auto_skill, active_skill, type, priority);
			table.Add(data);
		}

		return table;
	}

	/**
	 * 外部からJsonで取得する
	 */
	public static MasterTutorialPlatoonTable Load(Dictionary<string, object> dic)
	{
		// A missing key gives null, not an empty table.
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterTutorialPlatoonTable table = new MasterTutorialPlatoonTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			// Add is called once per row, in list order, and the logged count is read from the
			// table afterwards.
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterTutorialPlatoonRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("TutorialPlatoonMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	/**
	 * 外部からJsonで取得する
	 */
	private static MasterTutorialPlatoonRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields a null record; otherwise every key/value pair is handed to
		// FieldUpdate on a new record.
		if (dic == null) return null;
		MasterTutorialPlatoonRecord record = new MasterTutorialPlatoonRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
