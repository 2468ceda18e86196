/*
 * Sends a GameInit request. It is the only connection here that passes false for showLoading.
 */
namespace NetworkHelper
{
	public class GameInitConnection : ApiConnection
	{
		public GameInitConnection(OnCompleteDelegate OnComplete, UnityEngine.Transform parent)
		{
			this.Initialize(OnComplete, parent, false);
		}

		public override ApiRequest CreateApiParams()
		{
			return new GameInit();
		}
	}
}
