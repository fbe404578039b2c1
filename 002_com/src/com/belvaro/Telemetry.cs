/*
 * Sends analytics events as JSON to a REST endpoint. The object survives scene loads. Awake loads
 * a cached send URL and auth value from PlayerPrefs and, if either is empty, fetches them from
 * ServerUrl, retrying every 10 seconds until that works. Submit merges the event name, every
 * stored prop and the caller's key/value pairs into one object and posts it with the auth header.
 * Instance falls back to a do-nothing NullTelemetry when no Telemetry exists in the scene, so
 * callers such as LoginInfo can call it without checks.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace com.belvaro {


	[Serializable]
	public class TelemetryProp {
		/// <summary>
		/// Pairs set in the Inspector; Awake adds them to the props sent with every event.
		/// </summary>
		public string Key,Value;
	}

	public class NullTelemetry : ITelemetry {
		public void SetProp(string key, string value) {}
		public void Submit(string eventname, params object[] parms) {}
	}

/// <summary>
/// - Fetches a token from a server
/// - Posts structured messages to a REST endpoint
/// </summary>
	public class Telemetry : MonoBehaviour, ITelemetry {
		static Telemetry mInstance;

	// Where you will fetch the right URL and token
		public string ServerUrl;

	// Data that won't change
		public TelemetryProp[] StaticProps;

		/// <summary>
		/// Props sent with every event. SetProp overwrites an entry, but Awake uses Add, so a
		/// StaticProps key that repeats a built-in name throws there.
		/// </summary>
		[NonSerializedAttribute]
		Dictionary<string,string> mProps = new Dictionary<string,string>();

	// Where we post messages once we have what we need
		[NonSerializedAttribute]
		string mSendUrl;
		[NonSerializedAttribute]
		string mAuth;

		/// <summary>
		/// Prefix for the two cached pref keys, giving "telemetry.sendurl" and "telemetry.auth".
		/// </summary>
		public string PrefPrefix = "telemetry";

		public static ITelemetry Instance {
			get {
				if (mInstance == null) {
					mInstance = GameObject.FindObjectOfType<Telemetry>();
					if (mInstance == null) {
						// A new NullTelemetry is returned each time and not cached, so a Telemetry
						// added later is still found on a later access.
						return new NullTelemetry ();
					}
				}
				return mInstance;
			}
		}
			
		/// <summary>
		/// Yielding the WWW waits until the request finishes; failures are only logged in debug
		/// builds or the editor.
		/// </summary>
		IEnumerator SubmitWww(WWW www) {
			yield return www;
			if (Debug.isDebugBuild || Application.isEditor) {
				if (www.error != null) {
					Debug.LogWarning("Error submitting " + www.url + ":" + www.error);
				}
			}
		}

		public void Log(string msg,params string[] args) {
			if (Debug.isDebugBuild || Application.isEditor) {
				Debug.Log(string.Format(msg,args));
			}
		}

		IEnumerator FetchAuth() {
			var server = ServerUrl;
			// The body is a single space; a WWW built with a body sends a POST.
			var txt = " ";

			var bytes = Encoding.UTF8.GetBytes(txt);

			// The loop ends only when the reply yields both values. A network error or a missing
			// field, which surfaces as an exception, lands in the catch and is retried 10 seconds
			// later.
			for (;;) {
				var www = new WWW (server,bytes);
				yield return www;

				// Try an update
				try {
					if (www.error != null) {
						throw new Exception(www.error);
					}

					var ret = JsonConvert.DeserializeObject<JObject>(www.text);
					// The reply is expected to look like {"token":{"sendUrl":...,"auth":...}}.
					var token = ret["token"] as JObject;
					mSendUrl = token["sendUrl"].ToString();
					mAuth = token["auth"].ToString();
					PlayerPrefs.SetString (PrefPrefix + ".sendurl", mSendUrl);
					PlayerPrefs.SetString (PrefPrefix + ".auth", mAuth);
					PlayerPrefs.Save ();
					Log("Telemetry sendurl={0}", mSendUrl);
					break;
				}
				catch (Exception ex) {
					if (Debug.isDebugBuild || Application.isEditor) {
						Debug.LogException(ex);
					}
				}
				yield return new WaitForSeconds (10.0f);
			}
		}

		bool HasToken {
			get {
				// PlayerPrefs.GetString returns "" for a missing key, so on a first run this is
				// false and Awake starts the fetch.
				return !string.IsNullOrEmpty (mSendUrl) && !string.IsNullOrEmpty (mAuth);	
			}
		}

		public void SetProp(string key,string value) {
			mProps [key] = value;
		}

		public void Awake() {
			DontDestroyOnLoad (gameObject);
			mProps.Add ("Platform", Application.platform.ToString ());
			mProps.Add ("AppVersion", QualeniaVersionNumber.Instance.ToString ());
			mProps.Add ("OS", SystemInfo.operatingSystem);
			mProps.Add ("Device", SystemInfo.deviceModel);

			foreach (var prop in StaticProps) {
				mProps.Add (prop.Key, prop.Value);
			}
			mSendUrl = PlayerPrefs.GetString (PrefPrefix + ".sendurl");
			mAuth = PlayerPrefs.GetString (PrefPrefix + ".auth");

			Log ("telemetry.sendurl=" + mSendUrl);

			if (!HasToken) {
				StartCoroutine (FetchAuth ());
			}
		}

		// Whenever you have an event you want logged, call this!
		// eg Telemetry.Instance.Submit ("GameReport", "WinPlayerIdx", 0, "Game", "tdkl;j", "Ms", 2783);
		public void Submit(string eventname, params object[] parms) {
			try {
				// Events submitted before the token arrives are dropped, not queued.
				if (!HasToken) { 
					Log("Telemetry: no token");
					return;
				}

				var jo = new JObject ();
				jo.Add ("event", eventname);

				// Props go in first. JObject.Add throws on a repeated name, so a parameter key
				// equal to a prop name or to "event" ends in the catch, and the event is not sent.
				foreach (var item in mProps) {
					jo.Add (item.Key, item.Value);
				}

				// Parameters alternate key, value; with five entries, indexes 0–1 and 2–3 become
				// pairs and the unpaired index 4 is ignored.
				for (int i = 0; i < parms.Length/2; i++) {
					var key = parms [i*2].ToString ();
					var value = parms [i*2 + 1];
					// Only double and float stay JSON numbers; every other value, ints included,
					// is sent as its string, so 2783 becomes "2783".
					if (value == null) {
						jo.Add (key, null);
					} else if (value is double) {
						jo.Add (key, Convert.ToDouble (value));
					} else if (value is float) {
						jo.Add (key, Convert.ToSingle (value));
					} else {
						jo.Add (key, value.ToString ());
					}
				}

				var json = JsonConvert.SerializeObject (jo);
				var jsonBytes = Encoding.UTF8.GetBytes (json);

				Log ("Telemetry: {0}", json);

				var sendheaders = new Dictionary<string,string> ();
				sendheaders ["Content-Type"] = "application/atom+xml;type=entry;charset=utf-8";
				sendheaders ["Authorization"] = mAuth;

				// A WWW with a body and headers posts; the coroutine runs on this object, so the
				// upload stops if it is destroyed.
				var www = new WWW (mSendUrl, jsonBytes, sendheaders);
				StartCoroutine(SubmitWww(www));

			}
			catch (Exception ex) {
				if (Debug.isDebugBuild || Application.isEditor) {
					Debug.LogException (ex);
				}
			}
		}
	}
}
