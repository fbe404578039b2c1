/*
 * Collects push messages and links this device's GCM registration to the logged-in account.
 * Startup registers with GCM and hooks three callbacks, and OnRegistered stores the registration
 * id. SendDeviceId waits for that id, then posts it to the server along with the login token and
 * the id saved in PlayerPrefs. Messages are queued only once an id exists, and NextMessage hands
 * them out oldest first. All coroutines run on the OnlineInfoManager singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class AndroidNotificationManager : INotificationManager {
	
	private Coroutine mSendDeviceId;
	private Coroutine mGetDeviceId;
	private string mGcmId;
	
	private List<PubservMessage> mMessages = new List<PubservMessage>();

	/// <summary>
	/// Returns null on an empty queue; otherwise it removes and returns the oldest message, so each
	/// message comes out once.
	/// </summary>
	public PubservMessage NextMessage() {
		
		if (mMessages.Count == 0) {
			return null;
		}
		
		PubservMessage msg = mMessages[0];
		mMessages.RemoveAt(0);
		return msg;
	}

	public void Startup() {
		GCM.Initialize();
		GCM.SetMessageCallback(OnMessage);
		GCM.SetRegisteredCallback(OnRegistered);
		GCM.SetErrorCallback(OnError);
		GCM.Register( new string[] { "YOUR_GCM_SENDER_ID" } );
	}
	
	/// <summary>
	/// Stops any earlier send that is still waiting or in flight so only one registration runs; the
	/// login token is read now.
	/// </summary>
	public void Login() {
		if (mSendDeviceId != null) {
			OnlineInfoManager.Instance.StopCoroutine(mSendDeviceId);
		}
		mSendDeviceId = OnlineInfoManager.Instance.StartCoroutine(SendDeviceId(OnlineInfoManager.Instance.Token));
	}
	
	public void Logout() {
		if (mSendDeviceId != null) {
			OnlineInfoManager.Instance.StopCoroutine(mSendDeviceId);
			mSendDeviceId = null;
		}
		// Skipped when GCM never gave an id; mGcmId is kept, so a later Login sends the same id
		// again.
		if (mGcmId != null) {
			OnlineInfoManager.Instance.StartCoroutine(DeleteDeviceId(mGcmId));
		}
	}

	/// <summary>
	/// Parses the value's string form, e.g. a "turn" value of "7" gives 7; a missing key gives def,
	/// and a non-integer value makes int.Parse throw.
	/// </summary>
	int get_android_msg_int(Dictionary<string, object> msg, string key, int def) {
		if (msg.ContainsKey(key)) {
			return int.Parse(msg[key].ToString());
		} else {
			return def;
		}
	}
	
	void OnMessage(Dictionary<string, object> msg) {
		// Messages that arrive before registration completes are dropped rather than queued.
		if (string.IsNullOrEmpty(mGcmId)) {
			return;
		}
		
		mMessages.Add(new PubservMessage() {
			Msg = msg["message"].ToString(),
			GameId = get_android_msg_int(msg, "game_id", -1),
			GameTurn = get_android_msg_int(msg, "turn", -1)
		});
	}
	
	void OnRegistered(string regid) {
		mGcmId = regid;
		Debug.Log ("Received GCM Registration ID: " + mGcmId);
	}
	
	void OnError(string msg) {
		Debug.Log ("Registration Failed " + msg);
	}
	
	
	public void Shutdown() {
		
	}
	
	
	IEnumerator SendDeviceId(string token) {
		// Polls once a second; if registration never succeeds, this keeps waiting until Logout or
		// the next Login stops it.
		while (mGcmId == null) {
			yield return new WaitForSeconds(1);
		}
		
		string deviceToken = mGcmId;
		
		WWWForm form = new WWWForm();
		form.AddField("token", token);
		form.AddField("device_token", deviceToken);
		form.AddField("old_device_token", PlayerPrefs.GetString("android_device_token", string.Empty));
	
		WwwPlus www = new WwwPlus(OnlineInfoManager.CONNECT_STRING + "/register_android_device", form);
		yield return OnlineInfoManager.Instance.StartCoroutine(www.RunCoroutine());
	
		// Saved after the request finishes, without checking its result first.
		PlayerPrefs.SetString("android_device_token", deviceToken);
		PlayerPrefs.Save();
	}	
		
	IEnumerator DeleteDeviceId(string deviceid) {
		WWWForm form = new WWWForm();
		form.AddField("device_token", deviceid);
		
		WwwPlus www = new WwwPlus(OnlineInfoManager.CONNECT_STRING + "/deregister_android_device", form);
		yield return OnlineInfoManager.Instance.StartCoroutine(www.RunCoroutine());
	}	
}
