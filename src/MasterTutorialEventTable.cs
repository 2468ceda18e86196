/*
 * Holds tutorial event rows, built either from eight-column CSV text or from the
 * TutorialEventMaster entry of a parsed dictionary. The class defines no lookup methods of its
 * own, only the two loaders and LoadRecord.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterTutorialEventTable : MasterTable<MasterTutorialEventRecord>
{
	public const string JSON_KEY = "TutorialEventMaster";

	public MasterTutorialEventTable () : base () { }

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterTutorialEventTable ImportCsv(string csvText)
	{
		MasterTutorialEventTable table = new MasterTutorialEventTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Columns 1 to 8 go to the constructor in the same order; dialogue is the only string
			// column.
			int mission_id = record.GetInt(1);
			int req_val_1 = record.GetInt(2);
			int req_val_2 = record.GetInt(3);
			int text_id = record.GetInt(4);
			int cost_type = record.GetInt(5);
			string dialogue = record.GetString(6);
			int next_id = record.GetInt(7);
			int unlockbattle = record.GetInt(8);
			MasterTutorialEventRecord data = new MasterTutorialEventRecord(mission_id, req_val_1, req_val_2, text_id, cost_type, dialogue, next_id, unlockbattle);
			table.Add(data);
		}

		return table;
	}

	/**
	 * 外部からJsonで取得する
	 */
	public static MasterTutorialEventTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the key is missing; otherwise it keeps the row order of the values
		// list.
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterTutorialEventTable table = new MasterTutorialEventTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			// Each row is paired with the single shared list of key names before LoadRecord fills
			// the record.
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterTutorialEventRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("TutorialEventMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	/**
	 * 外部からJsonで取得する
	 */
	private static MasterTutorialEventRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields null; otherwise each key/value pair is applied to a new record
		// through FieldUpdate.
		if (dic == null) return null;
		MasterTutorialEventRecord record = new MasterTutorialEventRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
