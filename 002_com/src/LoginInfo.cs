/*
 * A single, lazily created holder of login state. The username and token are kept in secure prefs,
 * so a stored token means the user counts as logged in after a restart. The player profile is read
 * from a per-user pref whose key depends on the current Username, then cached until login or
 * logout. Each change of user updates the Telemetry "userid" prop and raises OnLogin or OnLogout.
 */
using System;
using Qualenia.Object;
using com.belvaro;

public class LoginInfo {

	/// <summary>
	/// Created on the first read of Instance, not when the class loads.
	/// </summary>
	private static LoginInfo mInstance;

	PrefString mUsername;
	PrefString mUserToken;
	PrefString mPlayerProfilePref;
	PlayerProfile mPlayerProfile;

    PurchaseRepository purchaseRepository;

    public LoginInfo()
    {
        mUsername = new PrefString("logininfo.username",true);
        mUserToken = new PrefString("logininfo.usertoken", true);
		mPlayerProfilePref = new UserPrefString("profile", true);
        purchaseRepository = new PurchaseRepository();
        // Login state comes only from whether a token is stored; the username is not checked.
        mLoggedIn = !string.IsNullOrEmpty(mUserToken.StringValue);
		UpdateTelemetry ();
    }

    public static LoginInfo Instance {
        get {
            if (mInstance == null) {
                mInstance = new LoginInfo ();
            }
            return mInstance;
        }
    }

	bool mLoggedIn;

	public event Action OnLogin;
	public event Action OnLogout;


	void UpdateTelemetry() {
		Telemetry.Instance.SetProp ("userid", mUsername.StringValue);
	}

    public bool Purchased
    {
        get { return purchaseRepository.IsPurchased(); }
    }

    /// <summary>
    /// Credentials are stored and mLoggedIn is set before OnLogin fires, so handlers already see
    /// the new user's Username and profile key.
    /// </summary>
    public void RecordLogin(string username,string usertoken)
    {
        mUsername.StringValue = username;
        mUserToken.StringValue = usertoken;
        UnityEngine.PlayerPrefs.Save();
        mLoggedIn = true;
		// Recreated so the profile pref resolves under the new user's key; the cached profile is
		// the previous user's, so it goes.
		mPlayerProfilePref = new UserPrefString("profile", true);
		mPlayerProfile = null;
		UpdateTelemetry ();
		if (OnLogin != null) {
			OnLogin ();
		}
    }

    /// <summary>
    /// OnLogout fires before the credentials are cleared, so handlers can still read the outgoing
    /// Username and token.
    /// </summary>
    public void RecordLogout()
	{
		if (OnLogout != null) {
			OnLogout ();
		}
		mUsername.StringValue = null;
        mUserToken.StringValue = null;
		// After logout the profile resolves under the logged-out key, as at a logged-out start.
		mPlayerProfilePref = new UserPrefString("profile", true);
		mPlayerProfile = null;
        mLoggedIn = false;
		UpdateTelemetry ();
    }

    public bool IsLoggedIn
    {
        get { return mLoggedIn; }
    }

    public string Username
    {
        get { return mUsername.StringValue; }
    }

    public string UserToken
    {
        get { return mUserToken.StringValue; }
    }

	/// <summary>
	/// A missing or empty pref gives a default profile with avatar "Follower", which is cached but
	/// not written until SaveProfile.
	/// </summary>
	public PlayerProfile Profile
	{
		get {
			if (mPlayerProfile != null) {
				return mPlayerProfile;
			}

			if (string.IsNullOrEmpty (mPlayerProfilePref.StringValue)) {
				mPlayerProfile = new PlayerProfile () {
					Avatar = "Follower"
				}; 
				return mPlayerProfile;
			}
		

			mPlayerProfile = mPlayerProfilePref.StringValue.DeSerializeJson<PlayerProfile> ();
			return mPlayerProfile;
		}
	}

	/// <summary>
	/// Serializes the cached instance, so call it after Profile has been read and changed.
	/// </summary>
	public void SaveProfile() {
		mPlayerProfilePref.StringValue = mPlayerProfile.SerializeJson ();
	}
 
}
