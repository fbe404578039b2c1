/*
 * Runs the main-game purchase screen. Start builds a billing helper and queries the fixed sku.
 * OnQueryReturn resumes an outstanding purchase unless the skip flag was set, or else enables Buy
 * Now with the store price. A new purchase goes to OnlineRegisterScript through RegisterAccount,
 * and consuming the sku is passed along as the completer rather than done here.
 */
using UnityEngine;
using Serialization;
using Launchie;
using System;

public class BuyNowScript : StartMenuScreen
{
  public GuiButton buyButton;
  public GuiLabel statusText;
  public GuiButton restoreBtn;
  public bool mBuyEnabled = false;

  public string activeBtnStyle = "button";
  public string inactiveBtnStyle = "button_inactive";

  /// <summary>
  /// A per-instance copy of the static SkipResumePurchases, taken once in Start.
  /// </summary>
  bool mSkipResumePurchases = false;

  public void SetStatus(string msg, string stat, bool enabled)
  {
    buyButton.text = msg;
    statusText.text = stat;
    buyButton.ControlEnabled = enabled;
    mBuyEnabled = enabled;
    buyButton.guiStyleName = enabled ? activeBtnStyle : inactiveBtnStyle;
  }

  /// <summary>
  /// Primes OnlineRegisterScript with the purchase data and completer, calls PopNoGo on the nav
  /// manager, then opens the register screen.
  /// </summary>
  public void RegisterAccount(string regmethod, string regcode, string receipt, Action completer)
  {
    OnlineRegisterScript.Init(regmethod, regcode, receipt, completer);
    GuiNavManager.Instance.PopNoGo();
    LoadMenu("OnlineRegisterScreen");
  }

  /// <summary>
  /// Asks the server about a previous purchase. When the reply is exactly "0", the register script
  /// is primed with the same arguments and the delegate returns a string naming
  /// OnlineRegisterScreen. Any other reply is returned with an "m:" prefix.
  /// </summary>
  void ResumePurchase(string regmethod, string regcode, string receipt, Action completer)
  {
    GuiNavManager.Instance.PopNoGo();
    SetStatus("Resuming...",
              "Querying uncompleted purchases",
              false);
    Debug.Log("Checking purchase regmethod=" + regmethod + " regcode=" + regcode);
    WWW www = OnlineInfoManager.Instance.getCheckPurchaseWww(regmethod, regcode);
    PerformNetworkScript.Init("Resuming Purchase",
                              "Checking...",
                              www,
                              delegate(PerformNetworkScript script, string wtext)
    {
      if (wtext == "0")
      {
        OnlineRegisterScript.Init(regmethod, regcode, receipt, completer);
        return "s:OnlineRegisterScreen";
      }
      else
      {
        return "m:" + wtext;
      }
    }, saveOffline: true);
    LoadMenu("PerformNetworkScreen");
  }

  GoogleIabHelper mHelper;

  /// <summary>
  /// A one-shot flag: CheckSkipResumePurchases copies it to the instance and clears it, so only the
  /// next BuyNowScript to start skips the resume check.
  /// </summary>
  public static bool SkipResumePurchases = false;

  void CheckSkipResumePurchases()
  {
    if (SkipResumePurchases)
    {
      mSkipResumePurchases = true;
      SkipResumePurchases = false;
    }
  }

  void Start()
  {
    base.Start();
    CheckSkipResumePurchases();
    SetStatus("Initializing...",
              "Setting up Google In App Billing",
              false);
    mHelper = new GameObject("GoogleHelper", typeof(GoogleIabHelper)).GetComponent<GoogleIabHelper>();
    mHelper.transform.parent = this.transform;
    mHelper.Initialize(delegate(string error)
    {
      if (error != null)
      {
        SetStatus("Error Initializing", error, false);
      }
      else
      {
        SetStatus("Fetching prices...",
                  string.Empty,
                  false);
        mHelper.QueryInventory(new string[] { sku }, new IabDelegate(OnQueryReturn));
      }
    });
  }

  /// <summary>
  /// The completer is the Consume method of a new consume helper for sku, so the consume runs only
  /// when the registration flow calls the completer.
  /// </summary>
  private void CheckPurchase(GooglePurchase p)
  {
    ResumePurchase("android", p.purchaseToken, p.purchaseToken,
                   new GoogleIabConsumeHelper(sku).Consume);
  }

  void OnQueryReturn(string error)
  {
    if (error != null)
    {
      SetStatus("Error Fetching Prices", error, false);
    }
    else
    {
      // check for outstanding purchase
      if (!mSkipResumePurchases)
      {
        // Only the first Purchased entry for sku is resumed, and the return keeps the buy button
        // from being enabled as well.
        foreach (var p in mHelper.PurchaseHistory)
        {
          if (p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased &&
                             p.productId == sku)
          {
            Debug.Log("Outstanding purchase");
            CheckPurchase(p);
            return;
          }
        }
      }

      GoogleSkuInfo skuInfo = mHelper.GetInventory(sku);
      if (skuInfo == null)
      {
        SetStatus("Query Inventory Failed",
                  "Unable to find sku " + sku,
                  false);
      }
      else
      {
        SetStatus("Buy Now " + skuInfo.price,
        string.Empty,
        true);
      }
    }
  }

  string sku = "com.starrealms.mainexp";

  public void BuyNow()
  {
    if (mBuyEnabled)
    {
      // On error the button is re-enabled for a retry. On success the token goes to registration,
      // with consuming the sku deferred as the completer.
      mHelper.Purchase(sku, delegate(string error)
      {
        if (error != null)
        {
          SetStatus("Error Purchasing", error, true);
        }
        else
        {
          RegisterAccount("android",
                          mHelper.LastPurchase.purchaseToken,
                          mHelper.LastPurchase.purchaseToken,
                          new GoogleIabConsumeHelper(sku).Consume);
        }
      });
    }
  }

}
