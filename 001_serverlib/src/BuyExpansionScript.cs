/*
 * Drives the screen for buying one expansion package. Start loads the XML resource named after the
 * static InitPackage, copies its ids and price into fields and fills the ad panels. It then picks
 * a status: already bought, not logged in, main game missing, or else Startup. Startup builds a
 * billing helper and queries androidSku, and OnQueryReturn either registers an outstanding
 * purchase or enables the buy button. BuyNow purchases and consumes, and RegisterPurchase reports
 * to the server through PerformNetworkScript, marking the package bought locally once the request
 * returns.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Serialization;
using System.Xml.Serialization;
using System.IO;
using Launchie;
using System;

/// <summary>
/// Serializable so the inspector can wire a header, graphic and text for each ad slot; Start fills
/// slot i from the i-th "ad" element.
/// </summary>
[Serializable]
public class BuyExpansionScriptAd {
  public GuiLabel header;
  public GuiImage graphic;
  public GuiLabel text;
}

public class BuyExpansionScript : StartMenuScreen
{
  public GuiButton buyButton;
  public GuiLabel statusText;
  public GuiButton restoreBtn;
  /// <summary>
  /// BuyNow checks this flag, and it is only set through SetStatus, so it always matches the
  /// button's enabled state.
  /// </summary>
  [System.NonSerialized]
  bool mBuyEnabled = false;
  [System.NonSerialized]
  bool mBuyFullGameEnabled = false;
  [System.NonSerialized]
  BuyExpansionInfo mBuyInfo;

  public string activeBtnStyle = "button";
  public string inactiveBtnStyle = "button_inactive";

  /// <summary>
  /// This is the single place that sets the button text, status line, enabled flag and style, so
  /// every state change keeps the four in step.
  /// </summary>
  public void SetStatus(string msg, string stat, bool enabled)
  {
    buyButton.text = msg;
    statusText.text = stat;
    buyButton.ControlEnabled = enabled;
    mBuyEnabled = enabled;
    buyButton.guiStyleName = enabled ? activeBtnStyle : inactiveBtnStyle;
  }

  /// <summary>
  /// Strips everything except digits and dots before parsing, so "$3.99" becomes "3.99" and then
  /// 3.99m; this is the amount sent to Analytics.
  /// </summary>
  decimal decimalPrice()
  {
    string filteredPrice = System.Text.RegularExpressions.Regex.Replace(paypalPrice, "[^0-9.]", string.Empty);
    return decimal.Parse(filteredPrice, System.Globalization.NumberStyles.AllowDecimalPoint);
  }

  /// <summary>
  /// Builds the register request from railsPurchase and the store method, code and receipt, then
  /// hands it to PerformNetworkScript and opens its screen. The delegate runs after the request
  /// returns.
  /// </summary>
  public void RegisterPurchase(string regmethod, string regcode, string receipt)
  {
    WWW www = OnlineInfoManager.Instance.getRegisterPurchaseWww(railsPurchase, regmethod, regcode, receipt);
    PerformNetworkScript.Init("Registering Purchase...",
                              "Registering for " + OnlineInfoManager.Instance.PlayerName,
                              www,
                              delegate(PerformNetworkScript script, string wtext)
    {
      // On return, the package is marked purchased locally and a USD transaction is logged. The
      // returned string goes back to PerformNetworkScript.
      Registration.Instance.SetPurchased(package, true);
      Analytics.Transaction(package.ToString(), decimalPrice(), "USD");
      return "b:2";
    }, saveOffline: true);
    LoadMenu("PerformNetworkScreen");
  }

  /// <summary>
  /// Static so that callers such as AdScriptHandler can choose the package before this screen
  /// starts; it defaults to GambitsExpansion.
  /// </summary>
  public static PackageNames InitPackage = PackageNames.GambitsExpansion;
  public string railsPurchase;
  public string iosSku;
  public string androidSku;
  public string paypalUrl;
  /// <summary>
  /// This is only a default; Start overwrites it from the paypalPrice attribute.
  /// </summary>
  public string paypalPrice = "$3.99";
  public PackageNames package;
  public string packageName;

  /// <summary>
  /// Does nothing when the player is not logged in. Otherwise it passes package, railsPurchase and
  /// a header to OnlineExpansionCodeScript through InitArgs, keyed by that type, then opens the
  /// code screen.
  /// </summary>
  public void RegistrationCode()
  {
    if (OnlineInfoManager.Instance.IsLoggedIn)
    {
      System.Type t = typeof(OnlineExpansionCodeScript);
      System.Collections.Hashtable h = new System.Collections.Hashtable();
      h.Add("package", package);
      h.Add("railsPurchase", railsPurchase);
      h.Add("header", "Register " + packageName);
      InitArgs.Set(t, h);
      LoadMenu("OnlineExpansionCodeScreen");
    }
  }

  public GuiLabel title;

  public BuyExpansionScriptAd[] ads;

  /// <summary>
  /// Builds one or two bullet lines: ("A", "B") gives "• A\n• B", while a null or empty second text
  /// gives just "• A".
  /// </summary>
  private string fmt_text(string s1, string s2)
  {
    string bullet2 = string.IsNullOrEmpty(s2) ? string.Empty : "\n• " + s2;
    return "• " + s1 + bullet2;
  }

  void Start()
  {
    base.Start();
    // The resource path is "buyscreens/" plus the enum name, e.g. "buyscreens/GambitsExpansion".
    string res_path = "buyscreens/" + InitPackage;
    Logger.Log("Loading " + res_path);
    TextAsset ta = Resources.Load<TextAsset>(res_path);
    string text = ta.text;

    XmlSerializer ser = new XmlSerializer(typeof(BuyExpansionInfo));

    BuyExpansionInfo info =
      ser.Deserialize(new StringReader(text)) as BuyExpansionInfo;
    mBuyInfo = info;
    package = InitPackage;
    packageName = info.title;
    iosSku = info.iosSku;
    androidSku = info.androidSku;
    paypalUrl = info.paypalUrl;
    paypalPrice = info.paypalPrice;
    railsPurchase = info.railsPurchase;

    // Walks the XML ads and uses the same index into the inspector slots, so ads needs at least as
    // many slots as there are "ad" elements. Graphics load from BundleManager by name.
    for (int i = 0; i < info.ads.Length; i++)
    {
      ads[i].header.text = info.ads[i].header;
      ads[i].graphic.texture = BundleManager.Instance.LoadAsset<Texture2D>(info.ads[i].graphic);
      ads[i].text.text = fmt_text(info.ads[i].text1, info.ads[i].text2);
    }
    title.text = "Buy " + packageName;

    // The order of checks sets the message: ownership is checked before login, so an owned
    // expansion reads "Already Bought" even when logged out. Billing is set up only when a
    // purchase can actually happen.
    if (Registration.Instance.IsPurchase(package))
    {
      SetStatus("Already Bought", string.Empty, false);
    }
    else if (!OnlineInfoManager.Instance.IsLoggedIn)
    {
      SetStatus("Please Login To Buy", string.Empty, false);
    }
    else if (!Registration.Instance.IsPurchase(PackageNames.MainPackage))
    {
      mBuyFullGameEnabled = true;
      SetStatus("Buy the Full Game First", string.Empty, false);
    }
    else
    {
      Startup();
    }
  }

  GoogleIabHelper mHelper;

  void Startup()
  {
    SetStatus("Initializing...",
              "Setting up Google In App Billing",
              false);
    // The helper is created as a child GameObject under this screen's transform.
    mHelper = new GameObject("GoogleHelper", typeof(GoogleIabHelper)).GetComponent<GoogleIabHelper>();
    mHelper.transform.parent = this.transform;
    // Initialize reports through a callback with a null error on success; only then does the price
    // query start, and it continues in OnQueryReturn.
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
        mHelper.QueryInventory(new string[] { androidSku }, new IabDelegate(OnQueryReturn));
      }
    });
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
      Debug.Log("Checking old purchases count=" + mHelper.PurchaseHistory.Count);
      // A Purchased history entry for this sku is registered with the server at once instead of
      // offering a new buy. The purchase token serves as both code and receipt, and the return
      // skips the price display.
      foreach (var p in mHelper.PurchaseHistory)
      {
        Debug.Log("oldpurchase productid=" + p.productId);
        if (p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased &&
                           p.productId == androidSku)
        {
          Debug.Log("Outstanding purchase");
          RegisterPurchase("android", p.purchaseToken, p.purchaseToken);
          return;
        }
      }

      // A null result means the store did not return this sku; otherwise the button is enabled and
      // shows the player name and the store price.
      GoogleSkuInfo skuInfo = mHelper.GetInventory(androidSku);
      if (skuInfo == null)
      {
        SetStatus("Query Inventory Failed",
                  "Unable to find sku " + androidSku,
                  false);
      }
      else
      {
        SetStatus("Buy for " + OnlineInfoManager.Instance.PlayerName + " " + skuInfo.price,
        string.Empty,
        true);
      }
    }
  }

  public void BuyNow()
  {
    if (mBuyEnabled)
    {
      // On error the button stays enabled so the player can retry. On success the sku is consumed
      // through a new consume helper, then the last purchase token is registered.
      mHelper.Purchase(androidSku, delegate(string error)
      {
        if (error != null)
        {
          SetStatus("Error Purchasing", error, true);
        }
        else
        {
          new GoogleIabConsumeHelper(androidSku).Consume();
          RegisterPurchase("android",
                           mHelper.LastPurchase.purchaseToken,
                           mHelper.LastPurchase.purchaseToken);
        }
      });
    }
  }
}
