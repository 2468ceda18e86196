/*
 * Stores a quest type, stage id and t_state and sends them in a QuestStart request. Retries call
 * CreateApiParams again with the same stored values.
 */
namespace NetworkHelper
{
	public class QuestStartConnection : ApiConnection
	{
		private QuestType questType;

		private int stageId;

		private int t_state;

		public QuestStartConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, QuestType qtype, int stageid, int t_state)
		{
			this.questType = qtype;
			this.stageId = stageid;
			this.t_state = t_state;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new QuestStart(this.questType, this.stageId, this.t_state);
		}
	}
}
