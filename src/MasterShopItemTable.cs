/*
 * Holds the items sold in each shop, filled either from 12-column CSV text or from the
 * ShopItemMaster entry of a parsed dictionary. It answers lookups by item id, by shop, by item
 * type, and by shop together with the sale window. The open and close strings read at import are
 * later handed to TimeKeeper by FindAllEnable, which decides whether an item is on sale.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterShopItemTable : MasterTable<MasterShopItemRecord>
{
	public const string JSON_KEY = "ShopItemMaster";

	public MasterShopItemTable () : base () { }

	public MasterShopItemRecord Find(int shopitem_id)
	{
	    return list.Find (
	        delegate (MasterShopItemRecord m) {
                return m.shopitem_id == shopitem_id;
	        }
	    );
	}

	/// <summary>
	/// Returns every item of the shop regardless of its open and close strings; the list is new,
	/// and empty when nothing matches.
	/// </summary>
	public List<MasterShopItemRecord> FindAllbyShop(int shop_id)
	{
	    return list.FindAll (
	        delegate (MasterShopItemRecord m) {
                return m.shop_id == shop_id;
	        }
	    );
	}

	public List<MasterShopItemRecord> FindAllEnable(int shop_id)
	{
	    return list.FindAll (
	        delegate (MasterShopItemRecord m) {
                // The && short-circuits, so IsActiveDate runs only for items of the requested
                // shop; the check is repeated on every call and nothing is cached.
                return m.shop_id == shop_id && TimeKeeper.GetInstance().IsActiveDate(m.open, m.close);
	        }
	    );
	}

	/// <summary>
	/// Returns only the first item with this type id, even if several shops list the same type.
	/// </summary>
	public MasterShopItemRecord FindByTypeId(int shopitem_type_id)
	{
	    return list.Find (
	        delegate (MasterShopItemRecord m) {
                return m.shopitem_type_id == shopitem_type_id;
	        }
	    );
	}


	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterShopItemTable ImportCsv(string csvText)
	{
		MasterShopItemTable table = new MasterShopItemTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			int shopitem_id = record.GetInt(1);
			int shop_id = record.GetInt(2);
			int shopitem_type_id = record.GetInt(3);
			int payment_id = record.GetInt(4);
			int stock = record.GetInt(5);
			int count_num = record.GetInt(6);
			int pay_num = record.GetInt(7);
			int normal_get_item_max = record.GetInt(8);
			int special_get_item_max = record.GetInt(9);
			int priority = record.GetInt(10);
			// open and close stay as raw strings; no date parsing happens during import.
			string open = record.GetString(11);
			string close = record.GetString(12);
			MasterShopItemRecord data = new MasterShopItemRecord(shopitem_id, shop_id, shopitem_type_id, payment_id, stock, count_num, pay_num, normal_get_item_max, special_get_item_max, priority, open, close);
			table.Add(data);
		}
		return table;
	}

	public static MasterShopItemTable Load(Dictionary<string, object> dic)
	{
		if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
		{
			MasterShopItemTable table = new MasterShopItemTable();
			Dictionary<string, object> srcDic = dic[JSON_KEY] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterShopItemRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log("ShopItemMaster: " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	private static MasterShopItemRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields null; otherwise each pair updates a new record through
		// FieldUpdate.
		if (dic == null) return null;
		MasterShopItemRecord record = new MasterShopItemRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
