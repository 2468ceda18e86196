#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterQuestMapTable : MasterTable<MasterQuestMapRecord>
{
    public const string JSON_KEY = "QuestMapMaster";

    public MasterQuestMapTable()
    {
    }

    public MasterQuestMapRecord Find(int map_id)
    {
        return list.Find(m => m.map_id == map_id);
    }

    public MasterQuestMapRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }

    public static MasterQuestMapTable ImportCsv(string csvText)
    {
        MasterQuestMapTable ret = new MasterQuestMapTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int map_id = data.GetInt(1);
            string name = data.GetString(2);
            int weight = data.GetInt(3);

            MasterQuestMapRecord record = new MasterQuestMapRecord(
                                               map_id,
                                               name,
                                               weight
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterQuestMapTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterQuestMapTable ret = new MasterQuestMapTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterQuestMapRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("QuestMapMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterQuestMapRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterQuestMapRecord ret = new MasterQuestMapRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
