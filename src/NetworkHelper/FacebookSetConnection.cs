/*
 * Sends a FacebookSet request built from three values stored at construction, with the loading
 * effect shown and no error callback.
 */
namespace NetworkHelper
{
	public class FacebookSetConnection : ApiConnection
	{
		private string f;

		private int s;

		private string t;

		public FacebookSetConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, string f, int s, string t)
		{
			this.f = f;
			this.s = s;
			this.t = t;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new FacebookSet(this.f, this.s, this.t);
		}
	}
}
