using System.Collections.Generic;

/// <summary>
/// Defensive battles, one per game week.
/// </summary>
[System.Serializable]
public class MasterDefensiveBattleTable : MasterTable<MasterDefensiveBattleRecord>
{
	public const string JSON_KEY = "DefensiveBattleMaster";

	public MasterDefensiveBattleTable()
	{
	}

	/// <summary>
	/// The battle of a GameWeek day; Saturday and Sunday fall back to a SaturdayAndSunday row.
	/// </summary>
	public MasterDefensiveBattleRecord Find(int week)
	{
		MasterDefensiveBattleRecord record = this.list.Find((MasterDefensiveBattleRecord m) => m.week == week);
		if (record == null && (week == GameWeek.Saturday || week == GameWeek.Sunday))
		{
			record = this.list.Find((MasterDefensiveBattleRecord m) => m.week == GameWeek.SaturdayAndSunday);
		}
		return record;
	}

	public static MasterDefensiveBattleTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefensiveBattleMaster section is absent.
		return LoadRows<MasterDefensiveBattleTable>(JSON_KEY, dic);
	}
}
