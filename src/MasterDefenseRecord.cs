using System;

/// <summary>
/// A defense rank (DefenseMaster): units with DP from defense up to the next row show the text
/// display_name.
/// </summary>
[Serializable]
public class MasterDefenseRecord : MasterRecordBase
{
	public int defense;
	public int display_name;

	public MasterDefenseRecord()
	{
	}
}
