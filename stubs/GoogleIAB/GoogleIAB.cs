// Stand-in for the Prime31 Google in-app billing plugin (GoogleIAB, GoogleIABManager): billing
// answers unpaid. Inventories come back empty and every purchase fails.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }
    public string productId { get; set; }
    public string purchaseToken { get; set; }
    public GooglePurchaseState purchaseState { get; set; }
}

public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string price { get; set; }
}

#pragma warning disable CS0067 // events that billing which answers unpaid never raises
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Supported() => billingSupportedEvent?.Invoke();
    internal static void Inventory() => queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    internal static void PurchaseFailed(string sku) => purchaseFailedEvent?.Invoke("Billing unavailable: " + sku + " was not purchased");
    internal static void ConsumeFailed(string sku) => consumePurchaseFailedEvent?.Invoke("Billing unavailable: " + sku + " is not owned");
}

public static class GoogleIAB
{
    public static void init(string publicKey) => GoogleIABManager.Supported();
    public static void unbindService() { }
    /// <summary>
    /// The SKU list is ignored and both lists come back empty at once. Google Play would instead
    /// return the owned purchases and the details of the SKUs asked for.
    /// </summary>
    public static void queryInventory(string[] skus) => GoogleIABManager.Inventory();
    public static void purchaseProduct(string sku) => GoogleIABManager.PurchaseFailed(sku);
    public static void consumeProduct(string sku) => GoogleIABManager.ConsumeFailed(sku);
}
