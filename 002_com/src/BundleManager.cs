/*
 * Holds loaded asset bundles by name in a lazily created shared instance that also carries the
 * parsed bundle metadata. Loaders register bundles with AddBundle, and LoadAsset then looks in
 * Resources first before falling back to the registered bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public class BundleItem
{
    public BundleItem()
    {
    }

    public AssetBundle Bundle 
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }
}
public class BundleManager
{
    Dictionary<string, BundleItem> mBundles = new Dictionary<string, BundleItem>();
    public BundleMetaData meta;

    static BundleManager mInstance;

    public BundleManager()
    {
      
    }

    public static BundleManager Instance
    {
      get
      {
        if ( mInstance == null ) 
        {
            mInstance = new BundleManager();
            mInstance.meta = BundleMetaData.Instance;
        }
        return mInstance;
      }
    }

    public void AddBundle(BundleItem item)
    {
        if ( item == null) 
            throw new System.ArgumentException("Bundle is null");
        // Indexer assignment means a second bundle with the same name replaces the first without
        // unloading it.
        mBundles[item.Name] = item;
    }

    public void AddBundle(string name, AssetBundle bundle)
    {
        if ( bundle == null )
            throw new System.ArgumentException(name + " bundle is null");
        
        AddBundle(new BundleItem() { Name = name, Bundle = bundle  });
    }

    public void UnloadAll()
    {
        foreach(var bundle in mBundles.Values) 
        {
            // Passing true also unloads assets already loaded from the bundle.
            bundle.Bundle.Unload(true);
        }
        mBundles.Clear();
    }

    public string GetBundleUrl(BundleMetaDataItem it)
    {
      // For example, base URL B, item levels and version 3 on Android give
      // B/levels-android-v3.unity3d.
      return this.meta.baseUrl + "/" + it.GetFilename(Application.platform);
    }

    public bool IsCached
    {
        get
        {
            return true;
        }
    }

    public T LoadAsset<T>(string path) where T : UnityEngine.Object
    {
        // Splits on the slash character, so ui/button becomes bundle ui and asset button; extra
        // segments are ignored, and a path with no slash throws on paths[1].
        var paths = path.Split("/"[0]);
        return LoadAsset<T>(paths[0], paths[1]);
    }

    public T LoadAsset<T>(string bundlekey, string name) where T: UnityEngine.Object 
    {
        // Try to load from resources first
        T item = Resources.Load<T>(bundlekey+"/"+name);
        if ( item != null )
        {
            return item;
        }

        BundleItem bundle;
        if ( mBundles.TryGetValue(bundlekey, out bundle))
        {
            T asset = bundle.Bundle.LoadAsset<T>(name);
            if ( asset != null )
            {
              return asset;
            }
        }
        Debug.LogWarning("Unable to load "+name+" from bundle:"+bundlekey);
        return null;
    }

}
