/*
 * Stores the receipt, data and signature strings and passes them unchanged to a PaymentBuy
 * request. Errors in the 500 group for this API show the server message without the error number.
 */
namespace NetworkHelper
{
	public class PaymentBuyConnection : ApiConnection
	{
		private string receipt;

		private string data;

		private string signature;

		public PaymentBuyConnection(UnityEngine.Transform parent, OnCompleteDelegate callback, string receipt, string data, string signature)
		{
			this.receipt = receipt;
			this.data = data;
			this.signature = signature;
			this.Initialize(callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PaymentBuy(this.receipt, this.data, this.signature);
		}
	}
}
