#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterGachaItemTable : MasterTable<MasterGachaItemRecord>
{
    public const string JSON_KEY = "GachaItemMaster";

    public MasterGachaItemTable()
    {
    }

    public MasterGachaItemRecord Find(int gachaitem_id)
    {
        return list.Find(m => m.gachaitem_id == gachaitem_id);
    }

    public List<MasterGachaItemRecord> FindAllByGachaId(int gacha_id)
    {
        return list.FindAll(m => m.gacha_id == gacha_id);
    }

    public static MasterGachaItemTable ImportCsv(string csvText)
    {
        MasterGachaItemTable ret = new MasterGachaItemTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int gachaitem_id = data.GetInt(1);
            int gacha_id = data.GetInt(2);
            int type = data.GetInt(3);
            int item_master_id = data.GetInt(4);
            int num = data.GetInt(5);
            int rarity = data.GetInt(6);
            string item_id_symbol = data.GetString(7);
            string is_limit = data.GetString(8);

            MasterGachaItemRecord record = new MasterGachaItemRecord(
                                               gachaitem_id,
                                               gacha_id,
                                               type,
                                               item_master_id,
                                               num,
                                               rarity,
                                               item_id_symbol,
                                               is_limit
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterGachaItemTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterGachaItemTable ret = new MasterGachaItemTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterGachaItemRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("GachaItemMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterGachaItemRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterGachaItemRecord ret = new MasterGachaItemRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
