/*
 * Describes the downloadable bundles as XML: an AssetBundles root with baseUrl, localUrl and
 * obbVersion attributes, and one Bundle child per item. Instance parses it once from a Resources
 * text asset and caches it, and each item builds its own platform-specific file name.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using com.belvaro;

public class BundleMetaDataItem 
{
    public BundleMetaDataItem()
    {
    }

    [XmlAttribute("name")]
    public string Name
    {
        get;
        set;
    }

    [XmlAttribute("version")]
    public int Version
    {
        get;
        set;
    }

    [XmlAttribute("description")]
    public string Description
    {
        get;
        set;
    }

    public string GetPlatformName(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            default:
                // The editor, desktop and every other platform besides Android and iOS share the
                // desktop file.
                return "desktop";
        }
    }

    public string GetFilename(RuntimePlatform platform)
    {
        // Name ui, Android and version 2 give ui-android-v2.unity3d, so the version is part of the
        // file name as well as the cache key the loader passes.
        return string.Format("{0}-{1}-v{2}.unity3d", Name, GetPlatformName(platform), Version);
    }

}
[XmlRoot("AssetBundles")]
public class BundleMetaData
{
    static BundleMetaData mInstance;
    public BundleMetaData()
    {
      
    }

    [XmlAttribute("baseUrl")]
    public string baseUrl
    {
        get;
        set;
    }

    [XmlAttribute("localUrl")]
    public string localUrl
    {
        get;
        set;
    }

    [XmlAttribute("obbVersion")]
    public int obbVersion
    {
        get;
        set;
    }

    [XmlElement("Bundle")]
    public BundleMetaDataItem[] Items
    {
        get;
        set;
    }
    
    public static BundleMetaData Parse(string xml)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BundleMetaData));
        return serializer.Deserialize(new StringReader(xml)) as BundleMetaData;
    }

    public static BundleMetaData Instance
    {
        get
        {
            if (mInstance == null) 
            {
                // This needs a TextAsset named "AssetBundles" in a Resources folder; if it is
                // missing, asset is null and reading .text throws.
                var asset = (TextAsset) Resources.Load("AssetBundles");
                mInstance = BundleMetaData.Parse(asset.text);
            }
            return mInstance;
        }
    }

}
