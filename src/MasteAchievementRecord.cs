using System;

/// <summary>
/// An achievement (AchievementMaster): term is the tab (AchievementType), achieved_value the goal,
/// unlock an unlock key and itemset the reward ("type,id,amount").
/// </summary>
[Serializable]
public class MasteAchievementRecord : MasterRecordBase
{
	public int achievement_id;
	public int term;
	public int achieved_value;
	public int achievement_arg;
	public int text_id;
	public string unlock = string.Empty;
	public string itemset = string.Empty;

	public MasteAchievementRecord()
	{
	}
}
