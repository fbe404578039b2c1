using UnityEngine;
using System;
using System.Collections;

public static class AppUtils
{
	/// <summary>
	/// Reads the text resource at path; ext names the kind of file expected (its extension) for
	/// the message when it is missing.
	/// </summary>
	public static string LoadTextResource(string path, string ext)
	{
		var ta = Resources.Load<TextAsset>(path);
		if (ta == null)
			throw new UnityException("Missing resource " + path + "." + ext);
		return ta.text;
	}

	public static IEnumerator OnNextFrame(Action act)
	{
		yield return null;
		act();
	}

	public static void LoadLevelFade(string level)
	{
		Application.LoadLevel(level);
	}

	public static bool IsDesktop
	{
		get { return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer; }
	}

	public static string DeviceInfo
	{
		get { return SystemInfo.deviceModel + "; " + SystemInfo.operatingSystem + "; " + Application.platform; }
	}
}
