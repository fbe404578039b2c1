/*
 * Wraps Unity PlayerPrefs, or ObscuredPrefs when secure is set, behind typed accessors that read
 * and write one lowercased key. The User variants recompute that key on every access, prefixing
 * the logged-in username, so one object follows whoever is currently logged in. Reading a missing
 * key gives a default: false or a chosen bool, 0 for floats, null for strings. Plain string and
 * float writes call PlayerPrefs.Save at once.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class PrefBase {

	protected string key;
	protected readonly bool secure = false;

	public PrefBase(string key,bool secure=false)
    {
        // A null key becomes empty so that the ToLowerInvariant call below does not throw.
        if (string.IsNullOrEmpty(key))
        {
            key = string.Empty;
        }
        
		// Keys are lowercased, so "Profile" and "profile" name the same stored slot.
		this.key = key.ToLowerInvariant();
		this.secure = secure;
    }

	virtual public string Key
	{
		get { return key; }
	}

	virtual public bool Exists()
	{
		return secure ? 
			ObscuredPrefs.HasKey (Key) : UnityEngine.PlayerPrefs.HasKey (Key);
	}

}


public class UserPrefBool : PrefBool
{
	public UserPrefBool(string key,bool secure=false)
		: base(key,secure)
	{
	}

	override public string Key
	{
		// Example: user "Ann" with key "purchased" gives "ann|purchased"; when logged out it gives
		// just "purchased".
		get { return (LoginInfo.Instance.IsLoggedIn ? 
				string.Format("{0}|{1}",LoginInfo.Instance.Username,key) : key).ToLowerInvariant()
			;
		}
	}

}


public class UserPrefString : PrefString
{
	public UserPrefString(string key,bool secure=false)
		: base(key,secure)
	{
	}

	override public string Key
	{
		get { return (LoginInfo.Instance.IsLoggedIn ? 
				string.Format("{0}|{1}",LoginInfo.Instance.Username,key) : key).ToLowerInvariant()
			;
		}
	}

}

public class PrefBool : PrefBase {

	private bool defaultValue = false;

	public PrefBool(string k, bool secure=false, bool defaultValue=false) : base(k,secure) {
		this.defaultValue = defaultValue;
	}

	public bool Value
    {
        get
        {
			if (secure) {
				// Stored as an int; only 1 reads as true, and a missing key gives defaultValue.
				return ObscuredPrefs.HasKey(Key) ? (ObscuredPrefs.GetInt(Key)==1) : defaultValue;
			} else {
				return UnityEngine.PlayerPrefs.HasKey(Key) ? (UnityEngine.PlayerPrefs.GetInt(Key) == 1) : defaultValue;
			}
        }
        set
		{
			if (secure) {
				ObscuredPrefs.SetInt(Key, value ? 1 : 0);
			} else {
				UnityEngine.PlayerPrefs.SetInt(Key, value ? 1 : 0);
			}
        }

    }


}

public class PrefFloat : PrefBase {

	public PrefFloat(string key, bool secure=false) : base(key,secure) {
	}

	public float Value
	{
		get {
			if (secure) {
				// A missing key reads as 0.
				return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetFloat(Key) : 0;
			} else {
				return UnityEngine.PlayerPrefs.HasKey(Key) ? UnityEngine.PlayerPrefs.GetFloat(Key) : 0;
			}
		}
		set {
			if (secure) {
				ObscuredPrefs.SetFloat(key,value);
			} else {
				UnityEngine.PlayerPrefs.SetFloat(Key,value);
				UnityEngine.PlayerPrefs.Save();
			}

		}

	}

}

public class PrefString : PrefBase
{

	public PrefString(string key,bool secure=false) : base(key,secure)
    {
    }

    /// <summary>
    /// Null means the key is absent, and writing null deletes it, so an empty stored string stays
    /// distinct from no value.
    /// </summary>
    public string StringValue
    {
        get { 
			if (secure) {
				if (!ObscuredPrefs.HasKey(Key)) {
					return null;
				}
				return ObscuredPrefs.GetString(Key);			
			}
			if (!UnityEngine.PlayerPrefs.HasKey(Key)) {
                return null;
            }

            return UnityEngine.PlayerPrefs.GetString(Key);
        }
        set
        {
            if (value == null)
			{
				if (secure) {
					ObscuredPrefs.DeleteKey (Key);
				} else {
					UnityEngine.PlayerPrefs.DeleteKey (Key);
					UnityEngine.PlayerPrefs.Save ();
				}
                return;
            }

			if (secure) {
				ObscuredPrefs.SetString(Key, value);
			}
			else {
				UnityEngine.PlayerPrefs.SetString(Key, value);
				// Plain writes are flushed at once; the secure branch makes no Save call here.
				UnityEngine.PlayerPrefs.Save();
			}
        }

    }


}
