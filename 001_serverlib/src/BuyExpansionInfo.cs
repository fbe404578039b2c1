/*
 * Describes the XML for one buy screen. Title, price and per-store ids are attributes on the root
 * BuyExpansionInfo element, and each repeated "ad" child becomes a BuyExpansionInfoAd holding a
 * graphic name, a header and two text lines.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

public class BuyExpansionInfoAd {

  [XmlAttribute("graphic")]
  public string graphic;

  [XmlAttribute("header")]
  public string header;

  [XmlAttribute("text1")]
  public string text1;

  [XmlAttribute("text2")]
  public string text2;

}

[XmlRoot("BuyExpansionInfo")]
public class BuyExpansionInfo {
  [XmlAttribute("title")]
  public string title;
  [XmlAttribute("railsPurchase")]
  public string railsPurchase;
  [XmlAttribute("iosSku")]
  public string iosSku;
  [XmlAttribute("macSku")]
  public string macSku;
  [XmlAttribute("androidSku")]
  public string androidSku;
  [XmlAttribute("paypalUrl")]
  public string paypalUrl;
  [XmlAttribute("steamAppId")]
  public string steamAppId;
  [XmlAttribute("steamUrl")]
  public string steamUrl;
  [XmlAttribute("paypalPrice")]
  public string paypalPrice;

  /// <summary>
  /// XmlElement on an array maps each "ad" child directly, with no wrapping element around the
  /// list.
  /// </summary>
  [XmlElement("ad")]
  public BuyExpansionInfoAd[] ads;
}
