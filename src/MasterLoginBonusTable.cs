#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterLoginBonusTable : MasterTable<MasterLoginBonusRecord>
{
    public const string JSON_KEY = "LoginBonusMaster";

    public MasterLoginBonusTable()
    {
    }
    
    public MasterLoginBonusRecord Find(int days)
    {
        return list.Find(m => m.days == days);
    }

    public static MasterLoginBonusTable ImportCsv(string csvText, MasterItemTable itemMaster)
    {
        var ret = new MasterLoginBonusTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);

        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            var days = data.GetInt(1);
            var itemIdSymbol = data.GetString(2);
            var num = data.GetInt(3);

            var itemMasterRecord = itemMaster.FindByName(itemIdSymbol);
            var itemMasterId = 0;
            if (itemMasterRecord != null)
            {
                itemMasterId = itemMasterRecord.item_master_id;
            }
            else
            {
                Debug.LogError("item master not found item_id_symbol:" + itemIdSymbol);
            }

            var record = new MasterLoginBonusRecord(
                                               days, // days
                                               itemMasterId, // item_master_id
                                               num // num
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterLoginBonusTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterLoginBonusTable ret = new MasterLoginBonusTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterLoginBonusRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("LoginBonusMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterLoginBonusRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterLoginBonusRecord ret = new MasterLoginBonusRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
