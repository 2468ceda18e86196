#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterPvpTable : MasterTable<MasterPvpRecord>
{
    public const string JSON_KEY = "PvpMaster";

    public MasterPvpTable()
    {
    }

    public MasterPvpRecord Find(int pvp_master_id)
    {
        return list.Find(m => m.pvp_master_id == pvp_master_id);
    }

    public MasterPvpRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }

    public static MasterPvpTable ImportCsv(string csvText)
    {
        MasterPvpTable ret = new MasterPvpTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int pvp_master_id = data.GetInt(1);
            string name = data.GetString(2);
            int enemy_cnt = data.GetInt(3);
            int first_chara_1 = data.GetInt(4);
            int first_luck_enemy_1 = data.GetInt(5);
            int first_chara_2 = data.GetInt(6);
            int first_luck_enemy_2 = data.GetInt(7);
            int addition_enemy_pattern_id = data.GetInt(8);
            string battle_background = data.GetString(11);

            MasterPvpRecord record = new MasterPvpRecord(
                                               pvp_master_id,
                                               name,
                                               enemy_cnt,
                                               first_chara_1,
                                               first_luck_enemy_1,
                                               first_chara_2,
                                               first_luck_enemy_2,
                                               addition_enemy_pattern_id,
                                               battle_background
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterPvpTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterPvpTable ret = new MasterPvpTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterPvpRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("PvpMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterPvpRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterPvpRecord ret = new MasterPvpRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
