#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterQuestMissionTable : MasterTable<MasterQuestMissionRecord>
{
    public const string JSON_KEY = "QuestMissionMaster";

    public MasterQuestMissionTable()
    {
    }

    public MasterQuestMissionRecord Find(int quest_mission_id)
    {
        return list.Find(m => m.quest_mission_id == quest_mission_id);
    }

    public MasterQuestMissionRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }
    public MasterQuestMissionRecord FindByType(int mission_type)
    {
        return list.Find(m => m.mission_type == mission_type);
    }
    public static MasterQuestMissionTable ImportCsv(string csvText)
    {
        MasterQuestMissionTable ret = new MasterQuestMissionTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int quest_mission_id = data.GetInt(1);
            string name = data.GetString(2);
            int mission_content_type = data.GetInt(3);
            int map_id = data.GetInt(4);
            int rarity = data.GetInt(5);
            int enemy_count = data.GetInt(6);
            var quest_id_symbol = data.GetString(7);
            string description = data.GetString(8);

            MasterQuestMissionRecord record = new MasterQuestMissionRecord(
                                               quest_mission_id,
                                               name,
                                               mission_content_type,
                                               map_id,
                                               rarity, 
                                               enemy_count,
                                               quest_id_symbol,
                                               description
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterQuestMissionTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterQuestMissionTable ret = new MasterQuestMissionTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterQuestMissionRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("QuestMissionMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterQuestMissionRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterQuestMissionRecord ret = new MasterQuestMissionRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
