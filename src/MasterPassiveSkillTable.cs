#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterPassiveSkillTable : MasterTable<MasterPassiveSkillRecord>
{
    public const string JSON_KEY = "PassiveSkillMaster";

    public MasterPassiveSkillTable()
    {
    }

    public MasterPassiveSkillRecord Find(int passive_skill_id)
    {
        return list.Find(m => m.passive_skill_id == passive_skill_id);
    }

    public MasterPassiveSkillRecord FindByName(string name)
    {
        return list.Find(m => m.name == name);
    }

    public static MasterPassiveSkillTable ImportCsv(string csvText)
    {
        MasterPassiveSkillTable ret = new MasterPassiveSkillTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int passive_skill_id = data.GetInt(1);
            string name = data.GetString(2);
            int attack_ratio = data.GetInt(3);
            int fixed_damage = data.GetInt(4);

            MasterPassiveSkillRecord record = new MasterPassiveSkillRecord(
                                               passive_skill_id,
                                               name,
                                               attack_ratio,
                                               fixed_damage
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterPassiveSkillTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterPassiveSkillTable ret = new MasterPassiveSkillTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterPassiveSkillRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("PassiveSkillMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterPassiveSkillRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterPassiveSkillRecord ret = new MasterPassiveSkillRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
