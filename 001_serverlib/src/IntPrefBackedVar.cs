using UnityEngine;

/// <summary>
/// An int kept in PlayerPrefs under a key. Value reads the pref, or the default when there is none;
/// setting it saves at once.
/// </summary>
public class IntPrefBackedVar
{
	private string mKey;
	private int mDefault;

	public IntPrefBackedVar(string key, int defaultValue)
	{
		mKey = key;
		mDefault = defaultValue;
	}

	public int Value
	{
		get { return PlayerPrefs.GetInt(mKey, mDefault); }
		set
		{
			PlayerPrefs.SetInt(mKey, value);
			PlayerPrefs.Save();
		}
	}
}
