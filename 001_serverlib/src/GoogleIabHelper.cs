/*
 * Turns GoogleIAB's event-based billing into single callbacks. Each request stores an IabDelegate,
 * and the matching success or failure event calls it with null or the error text. Initialize must
 * run first: it subscribes to all eight events and starts the service, and OnDisable undoes both.
 * Results stay in public fields: LastPurchase after a purchase, and PurchaseHistory and Inventory
 * after a query. Consume results are only logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoogleIabHelper : MonoBehaviour {
	
	IabDelegate mInitDelegate;
	IabDelegate mQueryDelegate;
	IabDelegate mPurchaseDelegate;
	
	public GooglePurchase LastPurchase;
	public List<GooglePurchase> PurchaseHistory;
	public List<GoogleSkuInfo> Inventory;
	
	public void Initialize(IabDelegate dlg) {
		Debug.Log ("GoogleIabHelper.Initialize()");
		
		GoogleIABManager.billingSupportedEvent += billingSupported;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += consumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += consumeFailed;
		GoogleIABManager.queryInventorySucceededEvent += querySuceeded;
		GoogleIABManager.queryInventoryFailedEvent += queryFailed;
		
		mInitDelegate = dlg;
		string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init(base64EncodedPublicKey);
	}
	
	public void OnDisable() {
		GoogleIABManager.billingSupportedEvent -= billingSupported;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent -= consumeFailed;
		GoogleIABManager.queryInventorySucceededEvent -= querySuceeded;
		GoogleIABManager.queryInventoryFailedEvent -= queryFailed;
		GoogleIAB.unbindService();
	}
	
	/// <summary>
	/// sku needs at least one entry because the log reads sku[0]. Each call replaces the stored
	/// delegate, so only the latest query gets an answer.
	/// </summary>
	public void QueryInventory(string[] sku, IabDelegate dlg) {
		Debug.Log ("QueryInventory sku[0]=" + sku[0] + " count=" + sku.Length);
		mQueryDelegate = dlg;
		GoogleIAB.queryInventory(sku);
	}
	
	/// <summary>
	/// Only one purchase callback is kept; a second Purchase before the first one finishes replaces
	/// it.
	/// </summary>
	public void Purchase(string sku, IabDelegate dlg) {
		mPurchaseDelegate = dlg;
		GoogleIAB.purchaseProduct(sku);
	}
	
	public void Consume(string sku) {
		GoogleIAB.consumeProduct(sku);
	}
	
	void billingSupported() {
		Debug.Log ("GoogleIabHelper.billingSupported()");
		// The delegate is cleared after its one call, so a repeated support event is not reported
		// again.
		if (mInitDelegate != null) {
			mInitDelegate(null);
			mInitDelegate = null;
		}
	}
	
	void billingNotSupported(string error) {
		Debug.Log ("GoogleIabHelper.billingNotSupported() " + error);
		if (mInitDelegate != null) {
			mInitDelegate(error);
			mInitDelegate = null;
		}
	}
	
	void purchaseSucceeded(GooglePurchase purchase) {
		Debug.Log ("GoogleIabHelper.purchaseSucceeded()");
		LastPurchase = purchase;
		mPurchaseDelegate(null);
	}
	
	void purchaseFailed(string error) {
		Debug.Log ("GoogleIabHelper.purchaseFailed() " + error);
		mPurchaseDelegate(error);
	}
	
	void consumeSucceeded(GooglePurchase purchase) {
		Debug.Log ("GoogleIabHelper.consumeSucceeded()");
	}

	void consumeFailed(string error) {
		Debug.Log ("GoogleIabHelper.consumeFailed() " + error);
	}

	void querySuceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> inv) {
		Debug.Log ("GoogleIabHelper.querySuceeded()");
		// Each successful query replaces both lists rather than merging them.
		PurchaseHistory = purchases;
		Inventory = inv;
		mQueryDelegate(null);
	}
	
	/// <summary>
	/// Searches Inventory by productId one entry at a time; it returns null before any successful
	/// query or when no entry matches.
	/// </summary>
	public GoogleSkuInfo GetInventory(string sku) {
		if (Inventory == null) {
			return null;
		}
		
		Debug.Log ("GoogleIabHelper.GetInventory() count=" + Inventory.Count);
		
		foreach (GoogleSkuInfo info in Inventory) {
			if (info.productId == sku) {
				return info;
			}
		}
		return null;
	}

	void queryFailed(string error) {
		Debug.Log ("GoogleIabHelper.queryFailed() " + error);
		mQueryDelegate(error);
	}
}
