#if UNITY_EDITOR
using LitJson;
using System;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterHeroLevelMagnificationTable : MasterTable<MasterHeroLevelMagnificationRecord>
{
    public const string JSON_KEY = "HeroLevelMagnificationMaster";

    public MasterHeroLevelMagnificationTable()
    {
    }

    public MasterHeroLevelMagnificationRecord Find(int unit_master_id, int level)
    {
        return list.Find(m => m.unit_master_id == unit_master_id && m.level == level);
    }

    public List<MasterHeroLevelMagnificationRecord> FindAllByUnitId(int unit_master_id)
    {
        return list.FindAll(m => m.unit_master_id == unit_master_id);
    }

    public static MasterHeroLevelMagnificationTable ImportCsv(string csvText)
    {
        MasterHeroLevelMagnificationTable ret = new MasterHeroLevelMagnificationTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int unit_master_id = data.GetInt(1);
            int level = data.GetInt(2);
            float attack_ratio_smart = data.GetFloat(3);
            float hp_ratio_smart = data.GetFloat(4);
            float defense_ratio_smart = data.GetFloat(5);
            int fixed_damage = data.GetInt(6);

            MasterHeroLevelMagnificationRecord record = new MasterHeroLevelMagnificationRecord(
                                               unit_master_id,
                                               level,
                                               attack_ratio_smart,
                                               hp_ratio_smart,
                                               defense_ratio_smart,
                                               fixed_damage
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterHeroLevelMagnificationTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterHeroLevelMagnificationTable ret = new MasterHeroLevelMagnificationTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterHeroLevelMagnificationRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("HeroLevelMagnificationMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterHeroLevelMagnificationRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterHeroLevelMagnificationRecord ret = new MasterHeroLevelMagnificationRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
