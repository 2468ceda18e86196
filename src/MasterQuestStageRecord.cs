using System;
using System.Collections.Generic;

/// <summary>
/// A stage (QuestStageMaster and the keys of the other quest kinds): map_type is the map id,
/// map_internal_id the stage's place on it; the int columns quest_type, clear_condition_type,
/// mission_type and castle_defend_difficulty are read through the enum properties.
/// </summary>
[Serializable]
public class MasterQuestStageRecord : MasterRecordBase
{
	public int stage_id;
	public string name = string.Empty;
	public int text_id;
	public string bg_prefab_name = string.Empty;
	public string bg_far_image = string.Empty;
	public string bg_near_image = string.Empty;
	public float limit_time;
	public string bgm = string.Empty;
	public string boss_bgm = string.Empty;
	public string boss_scream = string.Empty;
	public int quest_type;
	public int map_type;
	public int map_internal_id;
	public int clear_condition_type;
	public int mission_type;
	public int castle_defend_difficulty;
	public string portal_prefab_name = string.Empty;

	public MasterQuestStageRecord()
	{
	}

	/// <summary>
	/// A stage built in code (PvP); difficulty and friend_energy are not kept. The mission type
	/// comes before the clear condition: both PvP callers pass 6 there, MissionReadyBattle.
	/// </summary>
	public MasterQuestStageRecord(int stage_id, string name, int difficulty, int friend_energy, int text_id, string bg_prefab_name, string bg_far_image, string bg_near_image, float limit_time, string bgm, string boss_bgm, string boss_scream, int quest_type, int map_type, int map_internal_id, int mission_type, int clear_condition_type, int castle_defend_difficulty, string portal_prefab_name)
	{
		this.stage_id = stage_id;
		this.name = name;
		this.text_id = text_id;
		this.bg_prefab_name = bg_prefab_name;
		this.bg_far_image = bg_far_image;
		this.bg_near_image = bg_near_image;
		this.limit_time = limit_time;
		this.bgm = bgm;
		this.boss_bgm = boss_bgm;
		this.boss_scream = boss_scream;
		this.quest_type = quest_type;
		this.map_type = map_type;
		this.map_internal_id = map_internal_id;
		this.clear_condition_type = clear_condition_type;
		this.mission_type = mission_type;
		this.castle_defend_difficulty = castle_defend_difficulty;
		this.portal_prefab_name = portal_prefab_name;
	}

	public QuestType QuestType
	{
		get { return (QuestType)quest_type; }
	}

	public ClearConditionType ClearConditionType
	{
		get { return (ClearConditionType)clear_condition_type; }
	}

	public BattleStageSceneMissionType BattleStageSceneMissionType
	{
		get { return (BattleStageSceneMissionType)mission_type; }
	}

	public CastleDefendDifficulty CastleDefendDifficulty
	{
		get { return (CastleDefendDifficulty)castle_defend_difficulty; }
	}

	/// <summary>
	/// Builds a T from one row; null for a null row.
	/// </summary>
	public static T CreateInstanceFromDic<T>(Dictionary<string, object> dic) where T : MasterQuestStageRecord, new()
	{
		if (dic == null)
		{
			return null;
		}
		T record = new T();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			record.FieldUpdate(pair);
		}
		return record;
	}
}
