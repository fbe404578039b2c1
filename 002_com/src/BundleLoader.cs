/*
 * Downloads each bundle listed in the shared metadata through Unity's cache and registers it with
 * the shared BundleManager under its item name. LoadBundles runs as a coroutine after Awake has
 * fetched the manager, waiting on LoadBundle for each item, which retries without limit; Progress,
 * Error and ProgressMessage report its state.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using com.belvaro;
using System;

public class BundleLoader : MonoBehaviour
{

    public string GooglePlayKey;

    [NonSerialized]
    BundleManager mManager;
    [NonSerialized]
    int mDownloaded;
    [NonSerialized]
    WWW mWww;

    public void Awake()
    {
        mManager = BundleManager.Instance;
    }

    public float Progress
    {
        get
        {
            // Each finished item counts as 1, plus the fraction of the current request: with 4
            // items, 2 done and the third at 0.5, this gives 2.5 / 4 = 0.625.
            float fileCount = mManager.meta.Items.Length;
            float progress = 0;
            if (mWww != null)
                progress += mWww.progress;
            progress += mDownloaded;
            return Mathf.Min(1f, progress / fileCount);
        }
    }

    public string Error
    {
        get;
        set;
    }

    public string ProgressMessage
    {
        get;
        set;
    }
   
    IEnumerator LoadBundle(BundleMetaDataItem it)
    {
      int failureCount = 0;
      while( true ) 
        {
            this.Error = string.Empty;

            string url = mManager.GetBundleUrl(it);
    
            Debug.Log("LoadFromCacheOrDownload " + url);
            // Version is part of the cache key, so changing it forces a fresh download of the same
            // URL. A failed try's request is disposed before the retry replaces it.
            if (mWww != null) mWww.Dispose();
            mWww = WWW.LoadFromCacheOrDownload(url, it.Version);
            yield return mWww;
            try 
            {
                if (mWww.error != null) 
                {
                    throw new IOException(mWww.error);
                }
    
                mManager.AddBundle(it.Name, mWww.assetBundle);
                break;
            }
            catch(Exception ex) 
            {
                Debug.LogException(ex);
                this.Error = ex.Message;
            }
    
            failureCount++;
            // Waits grow as the square of the failure count: 1, 4, 9 seconds and so on.
            yield return new WaitForSeconds(failureCount * failureCount);
        }
    }


    public IEnumerator LoadBundles()
    {
        mDownloaded = 0;
        foreach (BundleMetaDataItem it in mManager.meta.Items)
        {
            ProgressMessage = it.Description;
            yield return StartCoroutine(LoadBundle(it));
            // Cleared before the count goes up, so Progress doesn't add the finished request's 1
            // on top of the new count.
            mWww = null;
            mDownloaded++;
        }
    }
}
