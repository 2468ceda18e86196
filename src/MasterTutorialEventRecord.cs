using System;

/// <summary>
/// One tutorial action (TutorialEventMaster): actions with the same action_stack_no run in id
/// order; action_parameters is a comma list.
/// </summary>
[Serializable]
public class MasterTutorialEventRecord : MasterRecordBase
{
	public int id;
	public int action_stack_no;
	public int action_type;
	public int event_key;
	public int event_key_option;
	public int t_state;
	public int platform_exclusion_flag;
	public string action_parameters = string.Empty;

	public MasterTutorialEventRecord()
	{
	}

	/// <summary>
	/// CSV columns; only the id is kept.
	/// </summary>
	public MasterTutorialEventRecord(int mission_id, int req_val_1, int req_val_2, int text_id, int cost_type, string dialogue, int next_id, int unlockbattle)
	{
		this.id = mission_id;
	}
}
