using UnityEngine;

/// <summary>
/// A string kept in PlayerPrefs under a key. Value reads the pref, or the default when there is
/// none; setting it saves at once, and setting null deletes the key.
/// </summary>
public class PrefBackedVar {
    private string mKey;
    private string mDefault;

    public PrefBackedVar(string key) : this(key, string.Empty) {
    }

    public PrefBackedVar(string key, string defaultValue) {
        mKey = key;
        mDefault = defaultValue;
    }

    public string Value {
        get { return PlayerPrefs.GetString(mKey, mDefault); }
        set {
            if (value == null) {
                PlayerPrefs.DeleteKey(mKey);
            }
            else {
                PlayerPrefs.SetString(mKey, value);
            }
            PlayerPrefs.Save();
        }
    }
}
