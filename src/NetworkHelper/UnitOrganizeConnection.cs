/*
 * Sends a UnitOrganize request with a unit type, quest type, serial ids and t_state. The serial id
 * array is kept by reference, so any change the caller makes to it before CreateApiParams runs is
 * what gets sent.
 */
namespace NetworkHelper
{
	public class UnitOrganizeConnection : ApiConnection
	{
		private UnitType unitType;

		private QuestType questType;

		private ulong[] serialIds;

		private int t_state;

		public UnitOrganizeConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, UnitType unitType, QuestType questType, ulong[] serialIds, int t_state)
		{
			this.unitType = unitType;
			this.questType = questType;
			this.serialIds = serialIds;
			this.t_state = t_state;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new UnitOrganize(this.unitType, this.questType, this.serialIds, this.t_state);
		}
	}
}
