using System;

/// <summary>
/// A stage of the DefensiveBattleStageMaster table; defensive_id names the event it belongs to.
/// </summary>
[Serializable]
public class MasterDefensiveBattleStageRecord : MasterQuestStageRecord
{
	public int defensive_id;

	public MasterDefensiveBattleStageRecord()
	{
	}

	/// <summary>
	/// CSV columns in the layout of the default stage import, with Quest_id as defensive_id; boss_id
	/// is dropped.
	/// </summary>
	public MasterDefensiveBattleStageRecord(int stage_num, int Quest_id, int stage_id, string name, int item_drop, int congestion, int boss_id, string window, string furystart, string furyend, int cluster_power, string clear, string timeover, string gameover, int MapType, int pos, int sort, int heroexpType, int clearexp, int clear_base, string xy)
		: base(stage_id, name, stage_num, item_drop, congestion, window, furystart, furyend, cluster_power, clear, timeover, gameover, MapType, pos, sort, heroexpType, clearexp, clear_base, xy)
	{
		this.defensive_id = Quest_id;
	}
}
