using System;

/// <summary>
/// The defensive battle of a game week (DefensiveBattleMaster); week is a GameWeek value.
/// </summary>
[Serializable]
public class MasterDefensiveBattleRecord : MasterRecordBase
{
	public int defensive_id;
	public int week;
	public int text_id;

	public MasterDefensiveBattleRecord()
	{
	}
}
