#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterItemTable : MasterTable<MasterItemRecord>
{
    public const string JSON_KEY = "ItemMaster";

    public MasterItemTable()
    {
    }

    public MasterItemRecord Find(int item_master_id)
    {
        return list.Find(m => m.item_master_id == item_master_id);
    }

    public MasterItemRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }

    public static MasterItemTable ImportCsv(string csvText)
    {
        MasterItemTable ret = new MasterItemTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 3);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int item_master_id = data.GetInt(1);
            string name = data.GetString(2);
            int item_kind_id = data.GetInt(3);
            int enh_chip = data.GetInt(4);
            int max_possession = data.GetInt(5);
            int icon = data.GetInt(6);
            int select_kind = data.GetInt(7);

            MasterItemRecord record = new MasterItemRecord(
                                               item_master_id,
                                               name,
                                               item_kind_id, // item_kind
                                               enh_chip, // enhanced_chara_id
                                               max_possession,
                                               icon,
                                               select_kind
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterItemTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterItemTable ret = new MasterItemTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterItemRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("ItemMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterItemRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterItemRecord ret = new MasterItemRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
