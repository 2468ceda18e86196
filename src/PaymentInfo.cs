/*
 * Holds one payment record. Four fields are tagged with the JSON keys they map to, and
 * OriginalJson keeps the raw JSON text beside them. Both constructors route through Initialize, so
 * each field is set in one place.
 */
using UnityEngine;
using PEJson;

/// <summary>
/// 支払い情報.
/// </summary>
[System.Serializable]
public class PaymentInfo : JsonBase
{
	[JsonName( "payment_id" )]		public long PaymentId;			// PaymentID.
	[JsonName( "quantity" )]		public int Quantity;			// 購入する量.
	[JsonName( "status" )]			public string Status;			// ステータス.
	[JsonName( "signed_request" )]	public string SignedRequest;	// tokenアクセスの際に必要な情報.
	public string OriginalJson;										// JsonBaseでは作成されないため、平文のJsonを持つ.


	/// <summary>
	/// デフォルトコンストラクタ.
	/// </summary>
	public PaymentInfo()
	{
		// Defaults give a zero ID and quantity, and empty strings rather than null.
		this.Initialize
		(		
			0,
			0,
			string.Empty,
			string.Empty,
			string.Empty
		);
	}

	/// <summary>
	/// 引数付きコンストラクタ.
	/// </summary>
	public PaymentInfo
	(
		long _paymentId,
		int _quantity,
		string _status,
		string _signedRequest,
		string _originalJson
	)
	{
		this.Initialize
		(	
			_paymentId,
			_quantity,
			_status,
			_signedRequest,
			_originalJson
		);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Initialize
	(
		long _paymentId,
		int _quantity,
		string _status,
		string _signedRequest,
		string _originalJson
	)
	{
		// <各値の設定>
		this.PaymentId		= _paymentId;
		this.Quantity		= _quantity;
		this.Status			= _status;
		this.SignedRequest	= _signedRequest;
		this.OriginalJson	= _originalJson;
		// </各値の設定>
	}
}
