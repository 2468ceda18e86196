/*
 * Sends a MenuEnter request carrying the t_state given at construction, with loading shown.
 */
namespace NetworkHelper
{
	public class MenuEnterConnection : ApiConnection
	{
		private int t_state;

		public MenuEnterConnection(OnCompleteDelegate OnComplete, UnityEngine.Transform parent, int t_state)
		{
			this.t_state = t_state;
			this.Initialize(OnComplete, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new MenuEnter(this.t_state);
		}
	}
}
