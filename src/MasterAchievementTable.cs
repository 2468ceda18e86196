using System.Collections.Generic;

/// <summary>
/// Achievements, found by achievement_id.
/// </summary>
[System.Serializable]
public class MasterAchievementTable : MasterTable<MasteAchievementRecord>
{
	public const string JSON_KEY = "AchievementMaster";

	public MasterAchievementTable()
	{
	}

	public MasteAchievementRecord Find(int achievement_id)
	{
		return this.list.Find((MasteAchievementRecord m) => m.achievement_id == achievement_id);
	}

	public static MasterAchievementTable Load(Dictionary<string, object> dic)
	{
		// Returns null when the AchievementMaster section is absent.
		return LoadRows<MasterAchievementTable>(JSON_KEY, dic);
	}
}
