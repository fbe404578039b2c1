/*
 * Shows, hides and filters ads. ShowAd swaps in the ad image and tweens the button's GuiColor to
 * white, and HideAd tweens it to clear. Ads whose url starts with "#" name a package: FilterAds
 * sets IsEnabled from what is already bought, and HandleCustomAd opens the matching buy screen.
 */
using UnityEngine;
using Holoville.HOTween;

public class AdScriptHandler : MonoBehaviour
{

  public void ShowAd(AdData ad)
  {
    adButton.texture = ad.image;
    HOTween.To(adButton, FadeInTime, "GuiColor", Color.white);
  }

  public void HideAd()
  {
    HOTween.To(adButton, FadeOutTime, "GuiColor", Color.clear);
  }

  /// <summary>
  /// Parsing ignores case, and any text that is not a member name makes Enum.Parse throw; the catch
  /// turns that into None, so callers skip the ad.
  /// </summary>
  private PackageNames ParsePackage(string s)
  {
    try
    {
      PackageNames p = (PackageNames)System.Enum.Parse(typeof(PackageNames), s, true);
      return p;
    }
    catch
    {
      return PackageNames.None;
    }
  }

  public void FilterAds(AdData ad)
  {
    if (ad.url.StartsWith("#"))
    {
      PackageNames p = ParsePackage(ad.url.Substring(1));
      if (p == PackageNames.None)
      {
        return;
      }
      else if (p == PackageNames.MainPackage)
      {
        // A main-package ad stays enabled only until the main package is bought.
        ad.IsEnabled = !Registration.Instance.IsPurchase(p);
      }
      else
      {
        // An expansion ad is shown only when the main game is owned and this expansion is not.
        ad.IsEnabled = Registration.Instance.IsPurchase(PackageNames.MainPackage) &&
                       !Registration.Instance.IsPurchase(p);
      }
    }
  }

  public void HandleCustomAd(AdData ad)
  {
    if (ad.url.StartsWith("#"))
    {
      PackageNames p = ParsePackage(ad.url.Substring(1));
      if (p == PackageNames.None)
      {
        return;
      }
      else if (p == PackageNames.MainPackage)
      {
        menu.LoadMenu("BuyMainPackageScreen");
      }
      else
      {
        // This is a static handoff: BuyExpansionScript.Start reads InitPackage to pick which info
        // to load, so it must be set before LoadMenu.
        BuyExpansionScript.InitPackage = p;
        menu.LoadMenu("BuyExpansionScreen");
      }
    }
  }

  public GuiImage adButton;
  public StartMenuScreen menu;
  public float FadeInTime = 0.3f;
  public float FadeOutTime = 0.3f;
}
