using System;

/// <summary>
/// An advent event (AdventMaster), open from open up to close ("yyyy-MM-dd HH:mm:ss").
/// </summary>
[Serializable]
public class MasterAdventRecord : MasterRecordBase
{
	public int advent_id;
	public int text_id;
	public string open = string.Empty;
	public string close = string.Empty;

	public MasterAdventRecord()
	{
	}
}
