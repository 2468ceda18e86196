using System;

/// <summary>
/// Mix costs for one key (CompositionMaster): composition_id is a rarity (level-up and rank-up
/// gold), a limit-break count (limit-break gold) or a rarity difference of 0 or less (levels gained).
/// </summary>
[Serializable]
public class MasterCompositionRecord : MasterRecordBase
{
	public int composition_id;
	public int levelup_gold;
	public int levelup_level;
	public int limitbreak_gold;
	public int rankup_gold;

	public MasterCompositionRecord()
	{
	}
}
