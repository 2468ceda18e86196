using System.Collections.Generic;

/// <summary>
/// Defense ranks: the text shown for a DP value.
/// </summary>
[System.Serializable]
public class MasterDefenseTable : MasterTable<MasterDefenseRecord>
{
	public const string JSON_KEY = "DefenseMaster";

	public MasterDefenseTable()
	{
	}

	/// <summary>
	/// The row with the highest defense not above dp, e.g. rows 0, 20 and 40 give 20 for dp 35;
	/// null when dp is below every row.
	/// </summary>
	public MasterDefenseRecord Find(int dp)
	{
		MasterDefenseRecord found = null;
		foreach (MasterDefenseRecord m in this.list)
		{
			if (m.defense <= dp && (found == null || m.defense > found.defense))
			{
				found = m;
			}
		}
		return found;
	}

	public static MasterDefenseTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefenseMaster section is absent.
		return LoadRows<MasterDefenseTable>(JSON_KEY, dic);
	}
}
