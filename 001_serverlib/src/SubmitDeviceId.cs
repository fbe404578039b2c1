/*
 * Registers a device id with the server from a lazily created singleton component. Submit waits
 * until a secondary token exists, then repeats the registration request until the response body is
 * exactly OK. It stores the submitted id in a preference, which the next request sends along as
 * the old token.
 */
using UnityEngine;
using System.Collections;
using System;
using com.belvaro;

public class SubmitDeviceId : MonoBehaviour
{
	static SubmitDeviceId mInstance;
	
	PrefBackedVar oldToken = new PrefBackedVar("submitdeviceid.oldToken");
	
	public IEnumerator PerformWww (Func<WWW> factory, Action<WWW> parser)
	{
		int tries = 1;
		for(;;) {
			var www = factory ();
			yield return www;
			if (www.error != null) {
				QualeniaLogger.Log ("Error {0}", www.error);
			} else {
				try {
					parser (www);
					break;
				} catch (Exception e) {
					QualeniaLogger.Log ("Error parsing return {0}", www.text);
					QualeniaLogger.LogException (e);
				}
			}
			
			tries ++;
			// The wait grows with the attempt number and has no cap: 4 s before attempt 2, 9 s
			// before attempt 3, 16 s before attempt 4.
			yield return new WaitForSeconds (tries * tries);
		}
	}
	
	public IEnumerator Submit (string platform, string deviceid)
	{
		// Checks for the token every 10 seconds.
		while(string.IsNullOrEmpty(OnlineInfoManager.Instance.SecondaryToken)) {
			yield return new WaitForSeconds (10);		
		}
				
		yield return StartCoroutine(PerformWww(
			()=>OnlineInfoManager.Instance.GetNewRegisterDeviceWww(platform, oldToken.Value, deviceid),
			(WWW www)=>{
				if(www.text != "OK") {
					throw new UnityException ("Did not receive OK");
				}					
				oldToken.Value = deviceid;
			}));
	}
	
	static public SubmitDeviceId Instance {
		get {
			if (mInstance == null) {
				var go = new GameObject("SubmitDeviceId");
				mInstance = go.AddComponent<SubmitDeviceId>();
			}
			return mInstance;
		}
	}
}
