/*
 * Keeps the product id, amount and price given at construction and sends them in a PaymentPre
 * request, with loading shown.
 */
namespace NetworkHelper
{
	public class PaymentPreConnection : ApiConnection
	{
		private string product_id;

		private int amount;

		private string price;

		public PaymentPreConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, string product_id, int amount, string price)
		{
			this.product_id = product_id;
			this.amount = amount;
			this.price = price;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PaymentPre(this.product_id, this.amount, this.price);
		}
	}
}
