/*
 * Sends a QuestContinue request for the battle id stored at construction. Loading is shown, and no
 * error callback is registered.
 */
namespace NetworkHelper
{
	public class QuestContinueConnection : ApiConnection
	{
		private string battle_id;

		public QuestContinueConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, string battle_id)
		{
			this.battle_id = battle_id;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new QuestContinue(this.battle_id);
		}
	}
}
