using System;

/// <summary>
/// The login bonus of one day (LoginBonusMaster).
/// </summary>
[Serializable]
public class MasterLoginBonusRecord : MasterRecordBase
{
	public int days;
	public int item_id;
	public int amount;

	public MasterLoginBonusRecord()
	{
	}

	public MasterLoginBonusRecord(int days, int item_master_id, int num)
	{
		this.days = days;
		this.item_id = item_master_id;
		this.amount = num;
	}
}
