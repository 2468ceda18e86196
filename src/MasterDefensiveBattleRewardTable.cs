using System.Collections.Generic;

/// <summary>
/// Defensive battle rewards, several per game week.
/// </summary>
[System.Serializable]
public class MasterDefensiveBattleRewardTable : MasterTable<MasterDefensiveBattleRewardRecord>
{
	public const string JSON_KEY = "DefensiveBattleRewardMaster";

	public MasterDefensiveBattleRewardTable()
	{
	}

	/// <summary>
	/// The rewards of a GameWeek day, with the SaturdayAndSunday rows on the weekend; an empty
	/// list, not null, when there are none.
	/// </summary>
	public List<MasterDefensiveBattleRewardRecord> FindAllbyWeekday(int week)
	{
		bool weekend = week == GameWeek.Saturday || week == GameWeek.Sunday;
		return this.list.FindAll((MasterDefensiveBattleRewardRecord m) => m.week == week || (weekend && m.week == GameWeek.SaturdayAndSunday));
	}

	public static MasterDefensiveBattleRewardTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the DefensiveBattleRewardMaster section is absent.
		return LoadRows<MasterDefensiveBattleRewardTable>(JSON_KEY, dic);
	}
}
