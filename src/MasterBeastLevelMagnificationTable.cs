using System.Collections.Generic;

/// <summary>
/// Summon-beast multipliers by level; two tables of this kind are loaded, one for max HP
/// (MAX_HP_JSON_KEY) and one for attack (ATTACK_JSON_KEY).
/// </summary>
[System.Serializable]
public class MasterBeastLevelMagnificationTable : MasterTable<MasterBeastLevelMagnificationRecord>
{
	public const string MAX_HP_JSON_KEY = "BeastLevelMaxHPMagnificationMaster";
	public const string ATTACK_JSON_KEY = "BeastLevelAttackMagnificationMaster";

	public MasterBeastLevelMagnificationTable()
	{
	}

	public MasterBeastLevelMagnificationRecord Find(int level)
	{
		return this.list.Find((MasterBeastLevelMagnificationRecord m) => m.level == level);
	}

	public static MasterBeastLevelMagnificationTable Load(string jsonKey, Dictionary<string, object> dic)
	{
		// Returns null when the section named by jsonKey is absent.
		return LoadRows<MasterBeastLevelMagnificationTable>(jsonKey, dic);
	}
}
