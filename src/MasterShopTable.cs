/*
 * Keeps the list of shops, each with an id and a name, loaded either from two-column CSV text or
 * from the ShopMaster entry of a parsed dictionary. Shops can be found by id or by name.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterShopTable : MasterTable<MasterShopRecord>
{
	public const string JSON_KEY = "ShopMaster";

	public MasterShopTable () : base () { }

	/// <summary>
	/// Returns the first shop with this id in table order, or null when none exists.
	/// </summary>
	public MasterShopRecord Find(int shop_id)
	{
	    return list.Find (
	        delegate (MasterShopRecord m) {
                return m.shop_id == shop_id;
	        }
	    );
	}
	/// <summary>
	/// The comparison uses the == operator, so it is ordinal and case-sensitive.
	/// </summary>
	public MasterShopRecord FindByName(string name)
	{
	    return list.Find (
	        delegate (MasterShopRecord m) {
                return m.name == name;
	        }
	    );
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterShopTable ImportCsv(string csvText)
	{
		MasterShopTable table = new MasterShopTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Only columns 1 and 2 are read; any further columns in the text are not used.
			int shop_id = record.GetInt(1);
			string name = record.GetString(2);
			MasterShopRecord data = new MasterShopRecord(shop_id, name);
			table.Add(data);
		}
		return table;
	}

	public static MasterShopTable Load(Dictionary<string, object> dic)
	{
		// Returns null when ShopMaster is missing; otherwise it creates one record per row, in row
		// order.
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterShopTable table = new MasterShopTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterShopRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("ShopMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	private static MasterShopRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields null; otherwise each pair is applied to a new record through
		// FieldUpdate.
		if (dic == null) return null;
		MasterShopRecord record = new MasterShopRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
