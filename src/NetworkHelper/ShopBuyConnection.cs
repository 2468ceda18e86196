/*
 * Sends a ShopBuy request with the shop id, shop item id and t_state stored at construction, with
 * loading shown and no error callback.
 */
namespace NetworkHelper
{
	public class ShopBuyConnection : ApiConnection
	{
		private int shop_id;

		private int shopitem_id;

		private int t_state;

		public ShopBuyConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, int shop_id, int shopitem_id, int t_state)
		{
			this.shop_id = shop_id;
			this.shopitem_id = shopitem_id;
			this.t_state = t_state;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new ShopBuy(this.shop_id, this.shopitem_id, this.t_state);
		}
	}
}
