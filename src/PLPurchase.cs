/*
 * Wraps the OpenIAB billing plugin behind a PLPurchaseHandler. Create finds or makes a
 * "PLPurchase" child under NetworkSystem, attaches this component and calls Init. Init starts the
 * receipt-queue coroutine, creates the OpenIAB event manager, subscribes to its events, maps the
 * handler's product IDs for the Google store and initializes OpenIAB with the handler's public
 * key. When billing is supported, the inventory is queried. Owned purchases are queued as receipts
 * for the handler, and once the queue empties, the available SKUs are reported through
 * OnShopReceiveProducts. Purchase and Consume start store operations, and their results come back
 * through the event methods to the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;
using OnePF;


public class PLPurchase : MonoBehaviour {

	#region definition of Delegates

	public delegate void fIAPInitSucessedCallback(string infoJson);
	public delegate void fIAPInitFailedCallback(string msg);
	public delegate void fIAPSucessedCallback(IntPtr transaction, string receipt, string productId);
	public delegate void fIAPFailedCallback(string productId, string msg);
	public delegate void fIAPLogCallback(string msg);
	
	#endregion

	/// <summary>
	/// The shared instance is set by Create and cleared by RemoveInstance.
	/// </summary>
	private static PLPurchase instance = null;

    protected Inventory inventory;
    protected PLPurchaseHandler handler;
    protected List<string> skuList;
    /// <summary>
    /// Holds receipt coroutines (IEnumerator) waiting to run. It is drained by the cr loop.
    /// </summary>
    private Queue receiptQueue;


    #region iOS Install Intarface
	/// <summary>
	/// Functions from native code linked into the app binary ("__Internal"). Managed callbacks for
	/// init, purchase and log events are passed to them.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void IAPInitialize (string[] identifiers, int num, fIAPInitSucessedCallback initSuccesedCallback, fIAPInitFailedCallback initFailedCallback, fIAPSucessedCallback purchaseSuccessedCallback, fIAPFailedCallback purchaseFailedCallback, fIAPLogCallback logCallback);
	[DllImport ("__Internal")]
	private static extern void IAPPurchase (string productId);
	[DllImport ("__Internal")]
	private static extern void IAPConsume (IntPtr transactPtr);
	#endregion

    public static PLPurchase Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// PLShopをリセットする用（シーン移動で削除されない）
    /// </summary>
    public static void RemoveInstance()
    {
        // Destroying the object triggers OnDestroy, which removes the event subscriptions. It also
        // stops this component's coroutines.
        if (instance != null)
        {
            GameObject.Destroy(instance.gameObject);
            instance = null;
        }
    }

    /// <summary>
    /// 課金処理の生成
    /// </summary>
    /// <param name="handler">返答局のHandlerを指定すれば勝手に生成される</param>
    public static void Create(PLPurchaseHandler handler)
    {
        // Does nothing when an instance already exists, so a handler passed to a later call is
        // ignored.
        if (instance == null)
        {
            Debug.Log("find PLPurchase");
            Transform trfm = NetworkSystem.Instance.transform;
            // Reuses an existing "PLPurchase" child if there is one. NetworkSystem.Instance must
            // already exist.
            Transform t = trfm.FindChild("PLPurchase");
            GameObject newObject = null;
            if (t == null)
            {
                newObject = new GameObject();
                newObject.name = "PLPurchase";
                newObject.transform.parent = trfm;
            }
            else
            {
                newObject = t.gameObject;
            }
            newObject.hideFlags = HideFlags.None;
            instance = newObject.GetComponent<PLPurchase>();
            if (instance == null)
            {
                instance = newObject.AddComponent<PLPurchase>();
            }
            Debug.Log("PLPurchase Create End");
            instance.Init(handler);
        }
    }

    private IEnumerator enqueueReceiptAndroid(Purchase purchase)
    {

        // Gives the handler the serialized purchase, its SKU and the Purchase object. This wrapper
        // waits until the handler's coroutine finishes.
        yield return StartSafeCoroutine(handler.OnShopReceipt(purchase.Serialize(), purchase.Sku, purchase));
    }
	
    public void EnqueueReceipt(Purchase purchase)
    {
        // Only queues the coroutine, which a cr loop starts later. receiptQueue must already be
        // created by Init.
        receiptQueue.Enqueue(enqueueReceiptAndroid(purchase));
    }

	private void Init (PLPurchaseHandler h) {
        // The queue is created before the consumer loop starts, because that loop reads it.
        receiptQueue = new Queue();

        ExecuteReceiptQueueCoroutine();
		this.handler = h;
		Debug.Log("init PLPurchase " + this.handler);
        skuList = new List<string>();
        // Init runs at most once per instance, through Create, so only one event manager is made
        // for it. The manager survives scene loads.
        GameObject eventManagerInstance = new GameObject();
        eventManagerInstance.name = "OpenIABEventManager";
        eventManagerInstance.AddComponent<OpenIABEventManager>();
        DontDestroyOnLoad(eventManagerInstance);

        // Event registration
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        Debug.Log(OpenIAB_Android.STORE_GOOGLE);
        foreach (string productID in handler.ProductIds)
        {
            // Maps each SKU to the same name for the Google store, and also keeps it for the
            // inventory query.
            OpenIAB.mapSku(productID, OpenIAB_Android.STORE_GOOGLE, productID);

            skuList.Add(productID);
        }

        OpenIAB.init(new Options
        {
            verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN, // 公開鍵のあるストアは署名検証
            storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, handler.GooglePlayPublicKey } }
        });
        Debug.Log("PLPurchase Init End");

        foreach (string productId in handler.ProductIds)
        {
            Debug.Log(productId);
        }

    }

    #region Handleing App Event

    protected void OnDestroy()
    {
        // Remove event handlers
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    #endregion

    /// <summary>
    /// Polls the queue every frame. When a receipt is waiting, the loop removes it and starts a
    /// fresh polling loop before waiting on it, so the next receipt can start while this one is
    /// still running.
    /// </summary>
    private IEnumerator cr() {
        while(true)
        {
            if (0 < receiptQueue.Count)
            {
                Debug.Log("receiptQueue : " + receiptQueue.Count);
                // Peek followed by Dequeue removes the same head item that was read.
                IEnumerator cr = (IEnumerator)receiptQueue.Peek();
                receiptQueue.Dequeue();
                ExecuteReceiptQueueCoroutine(); 
                yield return StartSafeCoroutine(cr);
            }
            // Yields to wait one frame before checking again.
            yield return true;
        }
    }

    private void ExecuteReceiptQueueCoroutine()
    {
        Debug.Log("ExecuteReceiptQueueCoroutine");
        StartSafeCoroutine(cr());
    }


	#region Delegate Of Native

	/// <summary>
	/// MonoPInvokeCallback marks these static methods so they can be passed to native code as
	/// function pointers.
	/// </summary>
	[MonoPInvokeCallback (typeof(fIAPInitSucessedCallback))]
	public static void OnInitializationCompleted(string infoJson) {
		
	}
	
	[MonoPInvokeCallback (typeof(fIAPInitFailedCallback))]
	public static void OnInitializationFailed(string msg){
		
	}
	
	[MonoPInvokeCallback (typeof(fIAPSucessedCallback))]
	public static void OnTransactionCompleted(IntPtr transaction, string receipt, string productId){

	}
	
	[MonoPInvokeCallback (typeof(fIAPFailedCallback))]
	public static void OnTransactionFailed(string productId, string msg) {

	}
	
	[MonoPInvokeCallback (typeof(fIAPLogCallback))]
	public static void OnPurchaseLog(string msg){
	}
	
	#endregion Delegate Of Native

    #region Amazon Billing Handle
    public void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
        // Queries the plugin for the SKUs registered in Init.
        OpenIAB.queryInventory(skuList.ToArray());
    }


    public void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
        // A null product list tells the handler that billing is unavailable.
        this.handler.OnShopReceiveProducts(null);
    }
    #endregion

    #region Android Queue Building
	
    /// <summary>
    /// Queues every owned purchase as a receipt, waits until every queued receipt has been taken
    /// off the queue, and then reports the available SKUs. A receipt still running in its coroutine
    /// no longer counts as queued.
    /// </summary>
    private IEnumerator querysucceededEvent(){
        foreach (var purchase in inventory.GetAllPurchases()) {
            if (purchase != null){
                EnqueueReceipt(purchase); //Handlerに返答させる
            }
        }
		
        // wait for handling receipt.
        while(0 != receiptQueue.Count){
            yield return true;
        }
		
        List<PLPurchaseProduct> l = new List<PLPurchaseProduct>();
        // Each available SKU becomes a product carrying only its Id and Price.
        SkuDetails[] skus = inventory.GetAllAvailableSkus().ToArray();
        foreach(SkuDetails skDetail in skus){
            PLPurchaseProduct p = new PLPurchaseProduct();
            p.Id = skDetail.Sku;
            p.Price = skDetail.Price;
            l.Add(p);
        }
        PLPurchaseProduct[] products = l.ToArray();
        this.handler.OnShopReceiveProducts(products);
    }

    public void queryInventorySucceededEvent(Inventory _inventory) {
        Debug.Log("queryInventorySucceededEvent: " + this.inventory);
        // A null argument leaves the earlier inventory in place.
        if (_inventory != null) {
            this.inventory = _inventory;
        }

        StartSafeCoroutine(querysucceededEvent());
    }

    public void queryInventoryFailedEvent(string error) {
        Debug.Log("queryInventoryFailedEvent: " + error);
        this.handler.OnShopReceiveProducts(null);
    }

    public void purchaseSucceededEvent(Purchase purchase) {
        Debug.Log("purchaseSucceededEvent: " + purchase);

        // Needs an inventory from an earlier successful query. The purchase is added to it so
        // later lookups and ErasePurchase can find it.
        this.inventory.AddPurchase(purchase);

        this.EnqueueReceipt(purchase); //Handlerに返答させる
    }

    public void purchaseFailedEvent(int errorCode, string error) {
        Debug.Log("purchaseFailedEvent: " + error);
        // The handler gets a fixed product id string here, because this event provides no SKU.
        this.handler.OnShopFail("__UNKNOWN__PRODUCT__");	
    }

    public void consumePurchaseSucceededEvent(Purchase purchase) {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
        this.handler.OnShopConsumeSuccesed(purchase.Serialize());
        // The handler is notified before the purchase is removed from the inventory by SKU.
        this.inventory.ErasePurchase(purchase.Sku);
    }

    public void consumePurchaseFailedEvent(string error) {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        this.handler.OnShopConsumeFailed(error);
    }
    #endregion

    public void Purchase (string productId)
	{
        // The second argument, the developer payload, is passed as empty.
        OpenIAB.purchaseProduct(productId, String.Empty);
	}

	public void Consume (string productId, object purchaseHandle)
	{
        // With a null handle, the handler is told the consume succeeded, using only the product
        // id. A failing cast or plugin call is logged, and the handler is not notified.
        try{
            if (purchaseHandle != null){
                OpenIAB.consumeProduct((Purchase)purchaseHandle);
            }else{
                Debug.LogError("consume got null. " + productId);
                this.handler.OnShopConsumeSuccesed(productId);
            }
        }catch(Exception ex){
            Debug.Log(ex.ToString());
        }
	}

	public PLPurchaseProduct GetProductDetail(string productName){
        // Returns null when the inventory has no details for the name. An inventory from a
        // successful query is required.
        SkuDetails product = this.inventory.GetSkuDetails(productName);
        if (product != null)
        {
            return new PLPurchaseProduct()
            {
                Id = product.Sku,
                Price = product.Price,
            };
        }
        return null;
    }

    protected YieldInstruction StartSafeCoroutine(IEnumerator coroutine)
    {
        // Every coroutine in this class starts through this wrapper, so an exception ends only
        // that coroutine.
        return base.StartCoroutine(WrapToSafeCoroutine(coroutine));
    }

    /// <summary>
    /// Steps the inner coroutine by hand so that an exception thrown from MoveNext can be caught
    /// and logged. C# does not allow yield inside a try that has a catch, which is why the yield
    /// comes after the try block.
    /// </summary>
    protected virtual IEnumerator WrapToSafeCoroutine(IEnumerator coroutine)
    {
        if (coroutine == null)
        {
            ReplacementException.Throw(new NullReferenceException("coroutine is null"));
        }

        Debug.Log("start coroutine " + coroutine);
        while (true)
        {
            try
            {
                if (coroutine == null)
                {
                    break;
                }

                if (!coroutine.MoveNext())
                {
                    break;
                }
            }
            catch (Exception e)
            {
                string error = e.ToString();
                Debug.LogError(error);
                break;
            }

            // Passes the inner coroutine's yielded value through to Unity, so nested waits such as
            // started coroutines still apply.
            yield return coroutine.Current;
        }
    }
}
