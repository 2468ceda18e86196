/*
 * Runs in-app purchases for products listed in the payment master table, as a component placed
 * under the NetworkSystem object. The Instance getter builds it and calls Init, which loads the
 * product IDs and starts the platform through PLPurchase.Create with itself as handler;
 * initialized turns true when OnShopReceiveProducts answers or Create throws. Purchase stores the
 * caller's callback in a shared field and waits until a platform callback clears it. A receipt for
 * a known product is reported to the server through PaymentReport, which consumes the purchase and
 * notifies the caller; with no callback, ReturnPurchaseCallback shows a dialog under the stored
 * parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkHelper;

/// <summary>
/// 課金システム
/// </summary>
public class SolranoPurchase : MonoBehaviour, PLPurchaseHandler
{
	private string[] productIds = { };
	/// <summary>
	/// 商品IDリスト
	/// </summary>
	public string[] ProductIds
	{
		get
		{
			return productIds;
		}
	}

	/// <summary>
	/// 購入商品情報群
	/// </summary>
	public PLPurchaseProduct[] PurchaseProduct
	{
		get
		{
			return purchaseProduct;
		}
	}

	/// <summary>
	/// GooglePlayの公開鍵
	/// </summary>
	public string GooglePlayPublicKey
	{
		get
		{
			string key = string.Empty;
			key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			return key;
		}
	}

	/// <summary>
	/// 初期化状態
	/// </summary>
	public bool Initialized
	{
		get
		{
			return initialized;
		}
	}

	/// <summary>
	/// Receives the purchase outcome; failure paths pass a null productID.
	/// </summary>
	public delegate void PurchaseCallback(bool success, string productID);

	private static SolranoPurchase instance = null;
	/// <summary>
	/// インスタンス
	/// </summary>
	public static SolranoPurchase Instance
	{
		get
		{
			// Reuses a child named SolranoPurchase under the NetworkSystem transform or creates
			// one, then reuses or adds this component, so access after RemoveInstance rebuilds the
			// same object.
			if( instance == null )
			{
				var nsTrans = SingletonMonoBehaviour<NetworkSystem>.Instance.transform;
				Transform child = nsTrans.FindChild ("SolranoPurchase");
				GameObject obj = null;
				if (child == null)
				{
					obj = new GameObject();
					obj.name = "SolranoPurchase";
					obj.transform.parent = nsTrans;
				}
				else
				{
					obj = child.gameObject;
				}
				obj.hideFlags = HideFlags.None;
				instance = obj.GetComponent<SolranoPurchase>();
	
				
				if(instance == null)
				{
					instance = obj.AddComponent<SolranoPurchase>();
				}
				// Init runs on each newly cached instance; its initialized guard keeps a second
				// call on the same component from reloading the table.
				instance.Init();
				
			}
			return instance;
		}
	}

	/// <summary>
	/// インスタンスの破棄
	/// </summary>
	public static void RemoveInstance()
	{
		if( instance != null )
		{
			// Destroying the object drops all its state, so the next Instance access creates a new
			// component whose Init reloads the products.
			Destroy( instance.gameObject );
			instance = null;
		}
	}

	/// <summary>
	/// 購入用商品情報
	/// </summary>
	class ProductInfo
	{
		//購入用ID
		public int id;

		//コンストラクタ
		public ProductInfo(
			int _id	// 購入用ID
		)
		{
			id = _id;
		}
	}

	/// <summary>
	/// 購入用商品情報群
	/// </summary>
	private Dictionary<string, ProductInfo> productInfos;
	/// <summary>
	/// 購入情報
	/// </summary>
	private PLPurchaseProduct[] purchaseProduct;
	/// <summary>
	/// 初期化状態
	/// </summary>
	private bool initialized;

	/// <summary>
	/// 初期化処理
	/// </summary>
	private  void Init()
	{
		if ( !initialized )
		{
			// プロダクトIDリストのクリアー
			List<string> productIdList = new List<string>();

			// 商品情報の箱作成
			Dictionary<string, ProductInfo> productInfos = new Dictionary<string, ProductInfo>();

			//課金用テーブルのインスタンス取得
			MasterPaymentTable tablePayment = PlayerData.Instance.GetMasterDataManager().GetMasterPaymentTable();
			List<MasterPaymentRecord> resultPayment = null;

			//商品IDで検索するテーブル
			resultPayment = tablePayment.FindAllbyPlatformType(1);

			//検索したデータを一つずつデータベースに登録する
			foreach (var pay in resultPayment)
			{
				// Each record adds its product_id to the list and maps it to its
				// payment_master_id; a product_id repeated in the table makes Dictionary.Add
				// throw, outside the try block below.
				productIdList.Add( pay.product_id );
				// 商品情報に登録
				productInfos.Add( pay.product_id, new ProductInfo( pay.payment_master_id ));
			}
			// プロダクトIDを登録
			productIds = productIdList.ToArray();
			// 商品情報を登録
			this.productInfos = productInfos;

			// 初期化
			Debug.Log("SolranoPurchase Init End");
			try
			{
				// Create、connectが成功すると OnShopReceiveProducts が呼ばれる。
				PLPurchase.Create( this );
				// On success initialized stays false here; OnShopReceiveProducts sets it once the
				// platform delivers the product list.
				return;
			}
			catch(System.Exception e)
			{
				// 初期化処理呼び出しに失敗しました
				Debug.LogException(e);
			}
			// Reached only when Create threw, so coroutines in waitInitialized are released
			// instead of looping forever.
			initialized = true;
		}
	}

	/// <summary>
	/// 初期化待ち
	/// </summary>
	/// <returns></returns>
	private IEnumerator waitInitialized()
	{
		// Yields once per frame until initialized becomes true.
		while( !initialized ){ yield return true; }
		Debug.Log("SolranoPurchase WaitInit End");
	}

	private Transform parent;
	/// <summary>
	/// 初期化待ち
	/// </summary>
	/// <returns></returns>
	public YieldInstruction WaitInit( Transform parent )
	{
		// The stored parent is later used by the ReturnPurchaseCallback dialogs and the
		// PaymentBuyConnection request.
		this.parent = parent;
		return StartCoroutine( waitInitialized() );
	}

	/// <summary>
	/// 初期化完了コールバック
	/// </summary>
	/// <param name="products"></param>
	public void OnShopReceiveProducts(PLPurchaseProduct[] products)
	{
		// Set before the checks so waiting coroutines resume even when the list is null or empty;
		// in those cases PurchaseProduct keeps its previous value, null if never assigned.
		initialized = true;

		if (products == null)
		{
			// productsがnullでした
			Debug.LogWarning("products == null");
			return;
		}

		if (products.Length == 0)
		{
			// 購入商品はありません
			Debug.LogWarning("products.Length == 0");
			return;
		}
		//初期化完了
		purchaseProduct = products;
		Debug.Log("finish initialize");
	}

	/// <summary>
	/// 購入完了コールバック
	/// </summary>
	/// <param name="receipt"></param>
	public IEnumerator OnShopReceipt(string receipt, string productId, object purchaseHandle)
	{		
		Debug.Log("Successed!! receipt = " + receipt);
		Debug.Log("productId = " + productId);
		// 商品IDチェック
		if( productInfos.ContainsKey( productId ) )
		{
			Debug.Log("PaymentReport Start!!!!!");
			// Products registered from the payment table are reported to the server; any other ID
			// is treated as completed without a server call.
			yield return StartCoroutine( PaymentReport( receipt , productId, purchaseHandle) );
		}
		else
		{
			if( purchaseCallback != null )
			{
				purchaseCallback( true, productId );
			}
			else
			{
				Debug.Log("not purchaseCallback");
				ReturnPurchaseCallback(true, productId);
			}
		}
		// Cleared after either branch so the purchase coroutine stops waiting even when the server
		// report ends without its success delegate running.
		purchaseCallback = null;
	}

	/// <summary>
	/// コンシューム成功時コールバック
	/// </summary>
	/// <param name="json"></param>
	public void OnShopConsumeSuccesed(string json){
		Debug.Log("ConsumeSuccesed!! = " + json);
	}

	/// <summary>
	/// コンシューム失敗時コールバック
	/// </summary>
	/// <param name="error"></param>
	public void OnShopConsumeFailed(string error){
		Debug.LogError("ConsumeFailed!! = " + error);
	}
	
	/// <summary>
	/// ショップ失敗時処理
	/// </summary>
	private void shopFailCallback()
	{
		// Uses the caller's callback when one is registered, otherwise shows the failure dialog;
		// clearing it afterwards ends the wait loop in purchase.
		if( purchaseCallback != null )
		{
			purchaseCallback( false, null );
		}
		else
		{
			Debug.Log("not purchaseCallback");
			ReturnPurchaseCallback(false, null);
		}
		purchaseCallback = null;		
	}
	
	/// <summary>
	/// 失敗時コールバック
	/// </summary>
	/// <param name="productId"></param>
	public void OnShopFail(string productId){
		Debug.Log ("Failed!! = " + productId);
		shopFailCallback();
	}
	
	/// <summary>
	/// 購入コールバック
	/// </summary>
	private PurchaseCallback purchaseCallback;

	/// <summary>
	/// 購入
	/// </summary>
	/// <param name="productId">商品ID</param>
	/// <param name="parent">親上下層のトランスフォーム</param>
	/// <param name="callback">購入コールバック</param>
	private IEnumerator purchase( string productId, Transform parent, PurchaseCallback callback )
	{
		Debug.Log("purchase");
		//// エフェクト処理
		LoadingShow(true);
		this.parent = parent;
		
		// 購入処理
		purchaseCallback = callback;
		// The result arrives later through OnShopReceipt or OnShopFail, each of which clears
		// purchaseCallback; a null callback makes the wait loop below end at once.
		PLPurchase.Instance.Purchase(productId);
		

		// コールバック待ち
		while( purchaseCallback != null ){ yield return true; }
		
		// エフェクト処理
		LoadingShow(false);
		
		Debug.Log("purchase end");
	}

	/// <summary>
	/// 購入
	/// </summary>
	/// <param name="productId">商品ID</param>
	/// <param name="parent">親上下層のトランスフォーム</param>
	/// <param name="callback">購入コールバック</param>
	public YieldInstruction Purchase( string productId, Transform parent, PurchaseCallback callback )
	{
		return StartCoroutine(purchase( productId, parent, callback ));
	}

	/// <summary>
	/// コンシューム
	/// </summary>
	/// <param name="receipt"></param>
	public void Consume( string receipt, object purchaseHandle )
	{	
		Debug.Log("Consume");
		// The outcome comes back through OnShopConsumeSuccesed or OnShopConsumeFailed, which only
		// log it.
		PLPurchase.Instance.Consume( receipt , purchaseHandle );
		Debug.Log("Consume end");
	}
	
	/// <summary>
	/// プロダクト情報の取得
	/// </summary>
	/// <param name="productId"></param>
	/// <returns></returns>
	public PLPurchaseProduct GetProductDetail( string productId )
	{
		// Delegates to the platform layer; productInfos is not consulted.
		return PLPurchase.Instance.GetProductDetail( productId );
	}
	
	public IEnumerator PaymentReport( string receipt , string productId, object purchaseHandle)
	{
		//PaymentBuyAPI
		Debug.Log("PaymentReport");
		Debug.Log("PaymentBuy");
		Debug.Log("receipt: " + receipt);
		
		// purchaseHandle must be an OnePF.Purchase; its OriginalJson and Signature are what the
		// server request carries.
		Debug.Log("originalJson: " + ((OnePF.Purchase)purchaseHandle).OriginalJson);
		Debug.Log("Signature: " + ((OnePF.Purchase)purchaseHandle).Signature);
		
		
		// Runs when the PaymentBuy API succeeds: refreshes an open ShopDialog with the monthly,
		// mag and limit values, consumes the purchase through Instance, then notifies the caller
		// or shows the completion dialog.
		ApiConnection.OnCompleteDelegate successedCallback = delegate(ResponseRoot.Result result)
		{
			PaymentBuy.Result paymentBuyResult = (PaymentBuy.Result)result;
			//ショップを表示していたら。ショップの情報量に置き換える
			var shopDialog = DialogBase.GetInstance<ShopDialog>();
			if(shopDialog!=null){
				//ショップの残り個数を更新
				shopDialog.SetShopItem(paymentBuyResult.monthly, paymentBuyResult.mag, paymentBuyResult.limit);
				
			}
			
			Debug.Log ("Success");
			
			//成功時の処理
			
			//コンシュームメール
			Instance.Consume( receipt , purchaseHandle );
			//完了通知
			
			if( purchaseCallback != null )
			{
				Debug.Log("Callback");
				purchaseCallback( true, productId );
			}
			else
			{
				Debug.Log("復帰処理");
				ReturnPurchaseCallback(true, productId);
			}
			purchaseCallback = null;
			Debug.Log("PaymentBuy end");
		};
		
		ApiConnector conn = ApiConnector.Instance;
		var paymentBuy = conn.AddConnection( new PaymentBuyConnection( parent, successedCallback, null, ((OnePF.Purchase)purchaseHandle).OriginalJson, ((OnePF.Purchase)purchaseHandle).Signature) );

		// Waits frame by frame until the connection finishes, whether or not the success delegate
		// ran.
		while(!paymentBuy.IsDone)
		{yield return null;}	
		Debug.Log("PaymentReport end");
	}

	/// <summary>
	/// 購入完了時に呼び出す処理
	/// </summary>
	/// <param name="success"></param>
	/// <param name="productID"></param>
	private void ReturnPurchaseCallback(bool success, string productID)
	{
		// Fallback when no caller callback is registered; both dialogs attach to the parent stored
		// by WaitInit or purchase.
		if( success )
		{
			Debug.Log("購入完了");			
			PurchaseCompletionDialog.ShowDialog(parent, null);
		}
		else
		{
			string description = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_FAILTOBUY");
			// OK表示の確認ダイアログ
			WarningDialog.Args args = new WarningDialog.Args( PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, description, false);
			// The warning shows only an OK button and its result is ignored.
			WarningDialog.ShowDialog( parent, ((DialogBase.DialogResult result)=>{}) , args , DialogBase.DialogAnimeType.None);
		}
	}

	/// <summary>
	/// Keeps only digits and dots from a formatted price, then parses what remains; for example
	/// "¥1,200" becomes "1200" and returns 1200, while a string with no digits leaves an empty
	/// string and returns 0.
	/// </summary>
	public static float ParsePrice(string price)
	{
		string tmp = string.Empty;
		int val;
		foreach(char c in price)
		{
			// 数値か？
			if(int.TryParse(c.ToString(), out val))
			{
				tmp += c;
			}
			// 小数点か？
			else if (c.Equals('.'))
			{
				tmp += c;
			}
		}
		
		float f;
		if(float.TryParse(tmp, out f))
		{
			return f;
		}
			
		return 0f;	
	}
	
	
	#region　生成

	/// <summary>
	/// エフェクト再生（購入中）
	/// </summary>
	/// <param name="isLoading">ローディング表示有無</param>
	private void LoadingShow(bool isLoading)
	{
		//コネクションエフェクトマネージャーのシングルトンのインスタンスが取ってこれないなら終わり
		if(null == SingletonMonoBehaviour<ConnectionEffectManager>.Instance)
		{
			// Without a ConnectionEffectManager instance the loading effect is skipped and the
			// purchase still proceeds.
			return;
		}
		// 購入中表示
		SingletonMonoBehaviour<ConnectionEffectManager>.Instance.SelectConnectionEffectActiveSwitch(ConnectionEffectType.Effect_loading, isLoading);
	}
	#endregion
	
}
