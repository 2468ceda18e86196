/*
 * Sends a QuestClearGet request with loading shown. The quest type is read from temporary
 * variables when the request is built, not at construction.
 */
namespace NetworkHelper
{
	public class QuestClearGetConnection : ApiConnection
	{
		public QuestClearGetConnection(UnityEngine.Transform parent, OnCompleteDelegate callback)
		{
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			QuestType selectedQuestType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();
			return new QuestClearGet(selectedQuestType);
		}
	}
}
