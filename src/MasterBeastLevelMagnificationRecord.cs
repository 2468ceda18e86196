using System;

/// <summary>
/// Summon-beast multiplier at one level, one column per rarity r1 to r6
/// (BeastLevelMaxHPMagnificationMaster, BeastLevelAttackMagnificationMaster).
/// </summary>
[Serializable]
public class MasterBeastLevelMagnificationRecord : MasterRecordBase
{
	public int level;
	public float r1;
	public float r2;
	public float r3;
	public float r4;
	public float r5;
	public float r6;

	public MasterBeastLevelMagnificationRecord()
	{
	}
}
