#if UNITY_EDITOR
using LitJson;
using System;
using System.Text;
#endif

using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class MasterPaymentTable : MasterTable<MasterPaymentRecord>
{
    public const string JSON_KEY = "PaymentMaster";

    public MasterPaymentTable()
    {
    }

    public MasterPaymentRecord Find(int payment_master_id)
    {
        return list.Find(m => m.payment_master_id == payment_master_id);
    }

    public MasterPaymentRecord FindByProductId(string product_id)
    {
        return list.Find(m => m.product_id == product_id && m.platform_type == PlayerData.Instance.GetPlatform());
    }

    public MasterPaymentRecord FindByProductIdEnable(string product_id)
    {
        return list.Find(m => m.product_id == product_id && m.platform_type == PlayerData.Instance.GetPlatform() && TimeKeeper.GetInstance().IsActiveDate(m.open, m.close));
    }

    public List<MasterPaymentRecord> FindAllbyPlatformType(int platform_type)
    {
        return list.FindAll(m => m.platform_type == platform_type);
    }

    public static MasterPaymentTable ImportCsv(string csvText)
    {
        MasterPaymentTable ret = new MasterPaymentTable();
        var csv = new CsvUtil.CsvReader(new System.IO.StringReader(csvText), 4);
        
        for (var i = 0; i < csv.Length; i++)
        {
            var data = csv.GetRecord(i);

            int payment_master_id = data.GetInt(1);
            string product_id = data.GetString(2);
            int iap_point = data.GetInt(3);
            int platform_type = data.GetInt(4);
            int order = data.GetInt(5);
            string name = data.GetString(6);
            string open = data.GetString(7);
            string close = data.GetString(8);
            string benefit_description = data.GetString(9);

            MasterPaymentRecord record = new MasterPaymentRecord(
                                               payment_master_id,
                                               product_id,
                                               iap_point,
                                               platform_type,
                                               order,
                                               name,
                                               open,
                                               close,
                                               benefit_description
                                           );
            ret.Add(record);
        }
        return ret;
    }

    public static MasterPaymentTable Load(Dictionary<string, object> dic)
    {
        if (DictionaryUtility.ContainsStringKey(JSON_KEY, dic))
        {
            MasterPaymentTable ret = new MasterPaymentTable();
            Dictionary<string, object> root = dic[JSON_KEY] as Dictionary<string, object>;

            List<object> keyTable = root[KEY_NAME] as List<object>;
            List<object> valueTable = root[VALUE_NAME] as List<object>;

            for (int i = 0; i < valueTable.Count; ++i)
            {
                List<object> row = valueTable[i] as List<object>;
                MasterPaymentRecord data = LoadRecord(ConvertFakeJson(keyTable, row));
                ret.Add(data);
            }
            Debug.Log("PaymentMaster: " + ret.list.Count);

            return ret;
        }
        return null;
    }

    private static MasterPaymentRecord LoadRecord(Dictionary<string, object> dic)
    {
        if (dic == null)
        {
            return null;
        }

        MasterPaymentRecord ret = new MasterPaymentRecord();

        foreach (KeyValuePair<string, object> entry in dic)
        {
            ret.FieldUpdate(entry);
        }
        return ret;
    }

}
