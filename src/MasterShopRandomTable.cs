/*
 * Reads ShopRandomMaster entries, either from 11-column CSV text or from a parsed dictionary, and
 * finds one by id. Load looks up JSON_KEY and pairs the shared key names with each row through
 * ConvertFakeJson. It then fills one new record per row through LoadRecord, keeping the row order.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterShopRandomTable : MasterTable<MasterShopRandomRecord>
{
	public const string JSON_KEY = "ShopRandomMaster";

	public MasterShopRandomTable () : base () { }

	/// <summary>
	/// Returns the first entry with this id, or null; with duplicate ids, the earliest row wins.
	/// </summary>
	public MasterShopRandomRecord Find(int shoprandom_id)
	{
	    return list.Find (
	        delegate (MasterShopRandomRecord m) {
                return m.shoprandom_id == shoprandom_id;
	        }
	    );
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterShopRandomTable ImportCsv(string csvText)
	{
		MasterShopRandomTable table = new MasterShopRandomTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Columns 1 to 11 feed the constructor in the same order, and open and close are kept
			// as strings.
			int shoprandom_id = record.GetInt(1);
			int black_multi_num = record.GetInt(2);
			int black_max_num = record.GetInt(3);
			int all_num = record.GetInt(4);
			int kaisu_upper_limit = record.GetInt(5);
			int need_kiseki_num = record.GetInt(6);
			int present_times_num = record.GetInt(7);
			int bonus_count_num = record.GetInt(8);
			int bonus_kiseki_num = record.GetInt(9);
			string open = record.GetString(10);
			string close = record.GetString(11);
			MasterShopRandomRecord data = new MasterShopRandomRecord(shoprandom_id, black_multi_num, black_max_num, all_num, kaisu_upper_limit, need_kiseki_num, present_times_num, bonus_count_num, bonus_kiseki_num, open, close);
			table.Add(data);
		}
		return table;
	}

	public static MasterShopRandomTable Load(Dictionary<string, object> dic)
	{
		// A dictionary without ShopRandomMaster yields null instead of an empty table.
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterShopRandomTable table = new MasterShopRandomTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			// Each element of the values list is cast to a list of values, and the rows are added
			// in list order.
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterShopRandomRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("ShopRandomMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	private static MasterShopRandomRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields null; otherwise every key/value pair is applied to a new record
		// through FieldUpdate.
		if (dic == null) return null;
		MasterShopRandomRecord record = new MasterShopRandomRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
