#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterGachaTable : MasterTable<MasterGachaRecord>
{
    public const string JSON_KEY = "GachaMaster";

    public MasterGachaTable()
    {
    }

    public MasterGachaRecord Find(int gacha_id)
    {
        return list.Find(m => m.gacha_id == gacha_id);
    }

    public MasterGachaRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }

    public static MasterGachaTable ImportCsv(string csvText)
    {
        MasterGachaTable ret = new MasterGachaTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int gacha_id = data.GetInt(1);
            string name = data.GetString(2);
            int count_type = data.GetInt(3);
            int discount_special_campaign = data.GetInt(4);

            MasterGachaRecord record = new MasterGachaRecord(
                                               gacha_id,
                                               name,
                                               count_type,
                                               discount_special_campaign
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterGachaTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterGachaTable ret = new MasterGachaTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterGachaRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("GachaMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterGachaRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterGachaRecord ret = new MasterGachaRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
