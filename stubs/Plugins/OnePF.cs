// Stand-in for OpenIAB (OnePF), the in-app billing plug-in the game calls in PLPurchase.cs and SolranoPurchase.cs.
// Written for this project from the callers. There is no store behind it: the store is "available" and lists the
// SKUs asked for (with no price), but it takes no payment, so every purchase fails as cancelled.
// Only a test's own call to OpenIAB.TestHookPayNextPurchase() makes the next purchase succeed.
// Answers arrive as the real plug-in's do: as events raised by the OpenIABEventManager object, on its next Update.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public enum OptionsVerifyMode
    {
        VERIFY_ONLY_KNOWN
    }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys;
    }

    public class SkuDetails
    {
        public string Sku { get; private set; }
        public string Price { get; private set; }

        public SkuDetails(string sku, string price)
        {
            Sku = sku;
            Price = price;
        }
    }

    public class Purchase
    {
        public string Sku { get; private set; }
        public string OriginalJson { get; private set; }
        public string Signature { get; private set; }

        public Purchase(string sku, string originalJson, string signature)
        {
            Sku = sku;
            OriginalJson = originalJson;
            Signature = signature;
        }

        /// <summary>The purchase as one JSON text (sku, original JSON and signature).</summary>
        public string Serialize()
        {
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "sku", Sku }, { "originalJson", OriginalJson }, { "signature", Signature }
            });
        }
    }

    public class Inventory
    {
        readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();
        readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();

        internal void AddSkuDetails(SkuDetails details) { skuMap[details.Sku] = details; }

        public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchaseMap.Values); }

        public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(skuMap.Values); }

        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails details;
            return skuMap.TryGetValue(sku, out details) ? details : null;
        }

        public void AddPurchase(Purchase purchase) { purchaseMap[purchase.Sku] = purchase; }

        public void ErasePurchase(string sku) { purchaseMap.Remove(sku); }
    }

    /// <summary>
    /// The object the plug-in raises its events from. Answers queued by OpenIAB are raised here, on the next Update.
    /// </summary>
    public class OpenIABEventManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post(Action answer) { pending.Enqueue(answer); }

        void Update()
        {
            // Only the answers queued before this frame; an answer queued by a handler comes next frame.
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
            {
                pending.Dequeue()();
            }
        }

        // Answers on their way to the event manager end with it (as when the game is closed).
        void OnDestroy()
        {
            pending.Clear();
        }

        internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void RaiseQueryInventorySucceeded(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
        internal static void RaisePurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
        internal static void RaisePurchaseFailed(int code, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, e); }
        internal static void RaiseConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
        internal static void RaiseConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
    }

    public static class OpenIAB
    {
        /// <summary>The code purchaseFailedEvent carries when the store takes no payment (the user cancelled).</summary>
        public const int PURCHASE_CANCELLED = 1;

        // Bought and not yet consumed, by SKU: listed by queryInventory, removed by consumeProduct.
        static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
        static bool payNext;
        static int orderCount;

        /// <summary>
        /// For tests only: the next purchaseProduct is paid. Nothing in the game, the start or its settings calls it.
        /// </summary>
        public static void TestHookPayNextPurchase()
        {
            payNext = true;
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void init(Options options)
        {
            OpenIABEventManager.Post(OpenIABEventManager.RaiseBillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            Inventory inventory = new Inventory();
            foreach (string sku in skus)
            {
                inventory.AddSkuDetails(new SkuDetails(sku, string.Empty));
            }
            foreach (Purchase purchase in owned.Values)
            {
                inventory.AddPurchase(purchase);
            }
            OpenIABEventManager.Post(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!payNext)
            {
                Debug.Log("OpenIAB: purchase of " + sku + " cancelled (no payment is taken here)");
                OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseFailed(PURCHASE_CANCELLED, "Purchase cancelled"));
                return;
            }

            payNext = false;
            orderCount++;
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", "TEST." + orderCount },
                { "productId", sku },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "developerPayload", developerPayload ?? string.Empty },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
            });
            // The stand-in's own mark over the JSON, in the place of the store's signature.
            string signature;
            using (SHA256 sha = SHA256.Create())
            {
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
            Purchase purchase = new Purchase(sku, json, signature);
            owned[sku] = purchase;
            Debug.Log("OpenIAB: purchase of " + sku + " paid (test hook)");
            OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
        }

        public static void consumeProduct(Purchase purchase)
        {
            Purchase mine;
            if (owned.TryGetValue(purchase.Sku, out mine) && mine.OriginalJson == purchase.OriginalJson)
            {
                owned.Remove(purchase.Sku);
                OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumeSucceeded(purchase));
            }
            else
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumeFailed("Item not owned: " + purchase.Sku));
            }
        }
    }
}
