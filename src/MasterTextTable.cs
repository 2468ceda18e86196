/*
 * Stores text entries and resolves them by id or by name, loading from seven-column CSV text or
 * from the TextMaster entry of a parsed dictionary. GetText wraps the lookups. When no record
 * matches, it logs an error and returns an empty string; otherwise it calls the record's own
 * GetText.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/**
 * マスタテキストテーブル
 */
[System.Serializable]
public class MasterTextTable : MasterTable<MasterTextRecord>
{
	public const string JSON_KEY = "TextMaster";

	public MasterTextTable () : base () { }

	public MasterTextRecord Find(int text_master_id)
	{
	    return list.Find (
	        delegate (MasterTextRecord m) {
                return m.text_master_id == text_master_id;
	        }
	    );
	}
	/// <summary>
	/// Plain == comparison, so the case must match exactly, unlike FindByNameOrdinalIgnoreCase
	/// below.
	/// </summary>
	public MasterTextRecord FindByName(string name)
	{
	    return list.Find (
	        delegate (MasterTextRecord m) {
                return m.name == name;
	        }
	    );
	}
	/// <summary>
	/// Equality ignoring case: "shoptitle" finds "ShopTitle", and "Shop" does not.
	/// </summary>
	public MasterTextRecord FindByNameOrdinalIgnoreCase(string name)
	{
	    return list.Find (
	        delegate (MasterTextRecord m) {
                return string.Equals(m.name, name, System.StringComparison.OrdinalIgnoreCase);
	        }
	    );
	}

	/**
	 * テキストを取得する。
	 */
	public string GetText(int text_master_id)
	{
		MasterTextRecord record = Find(text_master_id);
		// A missing id is logged as an error and mapped to string.Empty, so this branch never
		// returns null.
		if (record == null)
		{
			Debug.LogError("TextID:" + text_master_id + "がみつからぬ！");
			return string.Empty;
		}

		return record.GetText();
	}
	/// <summary>
	/// Behaves the same but is keyed by name, and uses the case-sensitive FindByName.
	/// </summary>
	public string GetText(string name)
	{
		MasterTextRecord record = FindByName(name);
		if (record == null)
		{
			Debug.LogError("TextName:" + name + "がみつからぬ！");
			return string.Empty;
		}

		return record.GetText();
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterTextTable ImportCsv(string csvText)
	{
		MasterTextTable table = new MasterTextTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Column 1 is the id, column 2 the name and column 3 the field; columns 4 to 7 then
			// fill jp, en, cn and tw in that order.
			int text_master_id = record.GetInt(1);
			string name = record.GetString(2);
			string field = record.GetString(3);
			string jp = record.GetString(4);
			string en = record.GetString(5);
			string cn = record.GetString(6);
			string tw = record.GetString(7);
			MasterTextRecord data = new MasterTextRecord(text_master_id, name, field, jp, en, cn, tw);
			table.Add(data);
		}

		return table;
	}

	/**
	 * 外部からJsonで取得する
	 */
	public static MasterTextTable Load(Dictionary<string, object> dic)
	{
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterTextTable table = new MasterTextTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterTextRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("TextMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	/**
	 * 外部からJsonで取得する
	 */
	public static MasterTextRecord LoadRecord(Dictionary<string, object> dic)
	{
		// Null input yields null. Because this method is public, it can build a single record
		// outside Load, applying every pair through FieldUpdate.
		if (dic == null) return null;
		MasterTextRecord record = new MasterTextRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
