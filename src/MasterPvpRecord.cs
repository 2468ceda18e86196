using System;

/// <summary>
/// A PvP league (PvpMaster): points won and lost, stamina per battle, and the reward itemset
/// ("type,id,amount").
/// </summary>
[Serializable]
public class MasterPvpRecord : MasterRecordBase
{
	public int pvp_master_id;
	public int text_id;
	public int win_point;
	public int lose_point;
	public int win_champions_point;
	public int lose_champions_point;
	public int stamina;
	public string name = string.Empty;
	public string itemset = string.Empty;

	public MasterPvpRecord()
	{
	}

	/// <summary>
	/// CSV columns; only the id and the name are kept.
	/// </summary>
	public MasterPvpRecord(int pvp_master_id, string name, int enemy_cnt, int first_chara_1, int first_luck_enemy_1, int first_chara_2, int first_luck_enemy_2, int addition_enemy_pattern_id, string battle_background)
	{
		this.pvp_master_id = pvp_master_id;
		this.name = name;
	}
}
