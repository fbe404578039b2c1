/*
 * Serializable record for one ad, and a Unity event type that carries one.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class AdData
{
	public string url;
	public UnityEngine.Texture2D image;
	// MD5 of ad
	public string md5;
	public string imageUrl;
	public bool IsEnabled = true;
}

[Serializable]
public class HandleAdEvent : UnityEvent<AdData>
{
}
