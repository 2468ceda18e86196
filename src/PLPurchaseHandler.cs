/*
 * Shop purchase handler contract: supplies product IDs and a Google Play key, and takes product,
 * receipt, consume and failure callbacks; OnShopReceipt returns an IEnumerator for coroutine use.
 */
using System.Collections;

public interface PLPurchaseHandler
{
    string[] ProductIds { get; }
    string GooglePlayPublicKey { get; }
    void OnShopReceiveProducts(PLPurchaseProduct[] products);
    IEnumerator OnShopReceipt(string receipt, string productId, object purchaseHandle);
    void OnShopConsumeSuccesed(string json);
    void OnShopConsumeFailed(string error);
    void OnShopFail(string productId);
}
