using System.Collections.Generic;

/// <summary>
/// Names of the two entries of every master table in the compact JSON:
/// {KEY_NAME: [column names], VALUE_NAME: [[row values], ...]}.
/// </summary>
public class MasterTable
{
	public const string KEY_NAME = "keys";
	public const string VALUE_NAME = "values";
}

/// <summary>
/// Base of every master table: the rows in load order.
/// </summary>
[System.Serializable]
public class MasterTable<T> : MasterTable
{
	public List<T> list = new List<T>();

	public MasterTable()
	{
	}

	public void Add(T record)
	{
		list.Add(record);
	}

	/// <summary>
	/// A new table filled from dic[jsonKey], one record a row, each column set with the record's
	/// FieldUpdate (a row that does not fit its columns adds null); null when the section is absent.
	/// </summary>
	protected static TTable LoadRows<TTable>(string jsonKey, Dictionary<string, object> dic) where TTable : MasterTable<T>, new()
	{
		if (!DictionaryUtility.ContainsStringKey(jsonKey, dic))
		{
			return null;
		}
		TTable table = new TTable();
		Dictionary<string, object> srcDic = dic[jsonKey] as Dictionary<string, object>;
		List<object> keyNames = srcDic[KEY_NAME] as List<object>;
		foreach (object row in srcDic[VALUE_NAME] as List<object>)
		{
			Dictionary<string, object> values = ConvertFakeJson(keyNames, row as List<object>);
			T record = default(T);
			if (values != null)
			{
				record = System.Activator.CreateInstance<T>();
				foreach (KeyValuePair<string, object> pair in values)
				{
					(record as MasterRecordBase).FieldUpdate(pair);
				}
			}
			table.Add(record);
		}
		Debug.Log(jsonKey + ": " + table.list.Count);
		return table;
	}

	/// <summary>
	/// Pairs one row with the column names, e.g. ["id","name"] and [1,"a"] give {id:1, name:"a"}.
	/// Null when either list is missing or their lengths differ.
	/// </summary>
	public static Dictionary<string, object> ConvertFakeJson(List<object> keys, List<object> row)
	{
		if (keys == null || row == null || keys.Count != row.Count)
		{
			return null;
		}
		Dictionary<string, object> dic = new Dictionary<string, object>();
		for (int i = 0; i < keys.Count; i++)
		{
			string key = keys[i] as string;
			if (key != null)
			{
				dic[key] = row[i];
			}
		}
		return dic;
	}
}
