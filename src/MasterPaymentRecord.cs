using System;

/// <summary>
/// An in-app product (PaymentMaster): product_id is the store id, item_id and amount what it
/// gives; open/close bound the sale ("yyyy-MM-dd HH:mm:ss").
/// </summary>
[Serializable]
public class MasterPaymentRecord : MasterRecordBase
{
	public int payment_master_id;
	public int platform_type;
	public int item_id;
	public int amount;
	public string product_id = string.Empty;
	public string open = string.Empty;
	public string close = string.Empty;

	public MasterPaymentRecord()
	{
	}

	/// <summary>
	/// CSV columns; iap_point is the amount, order, name and benefit_description are dropped.
	/// </summary>
	public MasterPaymentRecord(int payment_master_id, string product_id, int iap_point, int platform_type, int order, string name, string open, string close, string benefit_description)
	{
		this.payment_master_id = payment_master_id;
		this.product_id = product_id;
		this.amount = iap_point;
		this.platform_type = platform_type;
		this.open = open;
		this.close = close;
	}
}
