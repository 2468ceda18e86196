using System;

/// <summary>
/// A defensive battle reward (DefensiveBattleRewardMaster): reaching score on that week gives
/// defense_point.
/// </summary>
[Serializable]
public class MasterDefensiveBattleRewardRecord : MasterRecordBase
{
	public int reward_id;
	public int week;
	public int score;
	public int defense_point;

	public MasterDefensiveBattleRewardRecord()
	{
	}
}
