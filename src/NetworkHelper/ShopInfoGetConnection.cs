/*
 * Sends a ShopInfoGet request with no parameters, with loading shown.
 */
namespace NetworkHelper
{
	public class ShopInfoGetConnection : ApiConnection
	{
		public ShopInfoGetConnection(OnCompleteDelegate OnComplete, UnityEngine.Transform parent)
		{
			this.Initialize(OnComplete, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new ShopInfoGet();
		}
	}
}
