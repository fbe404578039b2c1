/*
 * Handles iOS push for the account. Startup registers and starts WaitForDeviceId, which polls once
 * a second until a device token or a registration error appears. SendDeviceId waits for that
 * coroutine, then posts the token along with the login token and the last token saved. After the
 * request it stores the new token. Logout stops a pending send and deregisters the id. NextMessage
 * calls iosFetchMessage before taking the oldest queued message.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class IosNotificationManager : INotificationManager {
	
	public string mDeviceId;
	private Coroutine mGetDeviceId;
	private Coroutine mSendDeviceId;
	private Coroutine mDeleteDeviceId;

	private List<PubservMessage> mMessages = new List<PubservMessage>();
	
	public PubservMessage NextMessage() {
		iosFetchMessage();
		
		if (mMessages.Count == 0) {
			return null;
		}
		
		PubservMessage msg = mMessages[0];
		mMessages.RemoveAt(0);
		return msg;
	}
	
	public void Startup() {
		iosRegister();
		mGetDeviceId = OnlineInfoManager.Instance.StartCoroutine(WaitForDeviceId());
	}
	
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
		if (mDeviceId != null) {
			OnlineInfoManager.Instance.StartCoroutine(DeleteDeviceId(mDeviceId));
		}
	}


	IEnumerator SendDeviceId(string token) {
		// Yielding on the stored Coroutine waits for WaitForDeviceId to end; if that ended on a
		// registration error, mDeviceId is still null here.
		yield return mGetDeviceId;
		string deviceToken = mDeviceId;
		
		WWWForm form = new WWWForm();
		form.AddField("token", token);
		form.AddField("device_token", deviceToken);
		form.AddField("old_device_token", PlayerPrefs.GetString("ios_device_token", string.Empty));
		
		WwwPlus www = new WwwPlus(OnlineInfoManager.CONNECT_STRING + "/register_ios_device", form);
		yield return OnlineInfoManager.Instance.StartCoroutine(www.RunCoroutine());

		PlayerPrefs.SetString("ios_device_token", deviceToken);
		PlayerPrefs.Save();
	}	

	IEnumerator WaitForDeviceId() {
		while(true) {
			// An error ends the wait for good, and no polling follows.
			if (iosGetRegistrationError() != null) {
				Debug.Log("!!! NotificationServices.registrationError=" + iosGetRegistrationError());
				break;
			}
			byte[] rawToken = iosGetDeviceToken();
			if (rawToken != null) {
				// Bytes are written as hyphen-separated hex, e.g. {0x0A, 0xFF} becomes "0A-FF".
				mDeviceId = BitConverter.ToString(rawToken);
				break;
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	IEnumerator DeleteDeviceId(string deviceid) {
		WWWForm form = new WWWForm();
		form.AddField("device_token", deviceid);
		
		WwwPlus www = new WwwPlus(OnlineInfoManager.CONNECT_STRING + "/deregister_ios_device", form);
		yield return OnlineInfoManager.Instance.StartCoroutine(www.RunCoroutine());
	}	
	
	
	public void Shutdown() {
		
	}
	
	string iosGetRegistrationError() {
		return null;
	}
	
	byte[] iosGetDeviceToken() {
		return null;
	}
	
	void iosRegister() {
		
	}

	void iosFetchMessage() {
		
	}

}
