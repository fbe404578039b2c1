/*
 * Fetches a platform-specific XML ad list once at Start and rotates through the ads in a second
 * coroutine. The list is rebuilt from ads given through AddInitAd plus each parsed ad element that
 * FilterAd leaves enabled. Rotation waits until ads exist, moves ActiveAd to the next entry, loads
 * its image once, and raises the show and hide events with showAdTime and noAdTime pauses. Clicks
 * go to analytics, then to HandleCustomAdClick for "#" URLs or to the browser otherwise.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace com.belvaro
{
	public class QualeniaAdScript : MonoBehaviour
	{
		public string AdUrl;
		[NonSerialized]
		List<AdData> mAds = new List<AdData>();
		[NonSerialized]
		List<AdData> mInitAds = new List<AdData>();
		
		public HandleAdEvent HandleShowAd;
		public HandleAdEvent HandleHideAd;
		public HandleAdEvent FilterAd;

		public HandleAdEvent HandleCustomAdClick;

		public float noAdTime = 3.0f;
		public float showAdTime = 5.0f;

		public AdData ActiveAd { get; set; }

		public void AddInitAd(AdData ad)
		{
			mInitAds.Add(ad);
		}

		void LoadAdFile(string adtext)
		{
			
			mAds.Clear();
			// Init ads come first, so AddInitAd must run before the list loads for an ad to be
			// included.
			mAds.AddRange(mInitAds);

			if (adtext.Length > 0) {
				try
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, external resources referenced by the XML are not fetched.
					doc.XmlResolver = null;
					doc.LoadXml(adtext);

					XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName("ad");
					for (int i = 0; i < nodes.Count; i++) {
						XmlNode node = nodes.Item(i);

						AdData ad = new AdData();
						// The url and image attributes are required; a missing one throws, ends
						// parsing and keeps the ads added so far.
						ad.url = node.Attributes["url"].Value;
						ad.imageUrl = node.Attributes["image"].Value;
						if (node.Attributes["md5"] != null)
							ad.md5 = node.Attributes["md5"].Value;
						ad.IsEnabled = true;

						// Listeners may set IsEnabled to false to drop the ad.
						FilterAd.Invoke(ad);
						if (ad.IsEnabled)
						    addAd(ad);
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("Error in parsing ads: " + e.Message);
				}
			}


		}

		string AdFileName
		{
			get { return Application.persistentDataPath + "/ads.xml"; }
		}

		void SaveAdFile(string text)
		{
			System.IO.File.WriteAllText(AdFileName, text);
		}

		void Start()
		{
			StartCoroutine(FetchAdData());
			StartCoroutine(RotateAds());
		}

		void addAd(AdData ad)
		{
			mAds.Add(ad);
		}
		
		Texture2D LoadTexture(byte[] bytes)
		{
			// LoadImage resizes this 4x4 placeholder to the real image size. It returns null if
			// the bytes do not decode, and the texture is destroyed then.
			Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			if (texture.LoadImage(bytes))
			{
				return texture;
			}
			Destroy(texture);
			return null;
		}

		IEnumerator LoadAdImage(AdData ad)
		{
			// A loaded image is kept on the ad, so later turns skip the download.
			if (ad.image != null)
				yield break;

			WWW adwww = new WWW(ad.imageUrl);
			yield return adwww;
			if (adwww.error == null)
			{
				ad.image = LoadTexture(adwww.bytes);
			}
			else
			{
				QualeniaLogger.Log("Error loading {0}: {1}", ad.imageUrl, adwww.error);
			}
		}

		IEnumerator RotateAds()
		{
			while (true)
			{
				while (mAds.Count == 0)
					// wait for 1 second until we get ads
					yield return new WaitForSeconds(1);

				int curidx = -1;
				if (ActiveAd != null)
				{
					// If the active ad is no longer in the list, IndexOf gives -1 and a random ad
					// is picked.
					curidx = mAds.IndexOf(ActiveAd);
				}
				
				if (curidx < 0)
				{
					// default
					ActiveAd = mAds[UnityEngine.Random.Range(0, mAds.Count)];
				}
				else
				{
					// Wraps around: with 3 ads, index 2 moves to 0.
					ActiveAd = mAds[(curidx + 1) % mAds.Count];
				}
				yield return StartCoroutine(LoadAdImage(ActiveAd));
				// An ad whose image failed to load is skipped after a 1-second pause, and rotation
				// moves on to the next ad.
				if (ActiveAd.image == null)
				{
					yield return new WaitForSeconds(1);
					continue;
				}
				
				HandleShowAd.Invoke(ActiveAd);
				yield return new WaitForSeconds(showAdTime);
				HandleHideAd.Invoke(ActiveAd);
				yield return new WaitForSeconds(noAdTime);
			}
		}
		
		IEnumerator FetchAdData()
		{
			String url = AdUrl;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				url = url + "-ios";
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				url = url + "-android";
			}
			else
			{
				url = url + "-steam";
			}
			// The tick count makes each request URL unique, e.g. AdUrl + "-android.xml?t=" +
			// ticks.
			url = url + ".xml?t=" + DateTime.UtcNow.Ticks;

			QualeniaLogger.Log("Fetching {0}", url);
			WWW adWww = new WWW(url);
			while (adWww.isDone == false)
			{
				yield return null;
			}

			if (adWww.error != null)
			{
				QualeniaLogger.Log("Error loading {0}: {1}", url, adWww.error);
			}
			else
			{
				LoadAdFile(adWww.text);
			}
		}
		
		public void OnAdClick()
		{
			if (ActiveAd == null) return;

			Analytics.CustomEvent("ad", new Dictionary<string, object>
			{
				{ "click", ActiveAd.url }
			});
			if (ActiveAd.url.StartsWith("#"))
			{
				HandleCustomAdClick.Invoke(ActiveAd);
				return;
			}

			Application.OpenURL(ActiveAd.url);
		}
		
	}
}
