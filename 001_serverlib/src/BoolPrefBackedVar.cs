using UnityEngine;

/// <summary>
/// A bool kept in PlayerPrefs under a key, as the int 1 or 0. Value reads the pref, or the default
/// when there is none; setting it saves at once.
/// </summary>
public class BoolPrefBackedVar {
    private string mKey;
    private bool mDefault;

    public BoolPrefBackedVar(string key, bool defaultValue) {
        mKey = key;
        mDefault = defaultValue;
    }

    public bool Value {
        get { return PlayerPrefs.GetInt(mKey, mDefault ? 1 : 0) != 0; }
        set {
            PlayerPrefs.SetInt(mKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
