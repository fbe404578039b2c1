/*
 * Logs in through Steam. A coroutine gets an auth session ticket from Steamworks, hex-encodes it,
 * posts it with the Steam ID to Steam/AuthenticateUser and polls the request. A successful JSON
 * reply becomes an OnlineInfo stored as OnlineInfoManager's LoginData. A failure shows a message
 * box, and some failure paths also reload the SteamMenu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public class SteamLoginScript : StartMenuScreen {

	[SerializeField]
	public GuiLabel statusText;
	private EResult mGetAuthSessionTicketResult;
	private bool mGetAuthSessionTicketIsDone;
	private Callback<GetAuthSessionTicketResponse_t> mAuthSessionCallback;
	private string DEBUG_DirectLogin;

	// Use this for initialization
	void Start () {
		statusText.text = "Authenticating with Steam...";
		StartCoroutine(Login());
	}

	/// <summary>
	/// Records that the ticket request finished, along with its result code.
	/// </summary>
	private void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
	{
		mGetAuthSessionTicketIsDone = true;
		mGetAuthSessionTicketResult = pCallback.m_eResult;
		Debug.Log("OnGetAuthSessionTicketResponse() call " + mGetAuthSessionTicketResult.ToString());
	}

	private IEnumerator Login() {
		// Call steamworks
		byte[] ticket = new byte[1024];
		uint ticketSize = 0;
		WWWForm form = new WWWForm();
		Debug.Log("starting steamworks init " + DateTime.Now.TimeOfDay);
			// ticketSize receives how many of the 1024 buffer bytes hold the ticket, and only that
			// many are hex-encoded.
			HAuthTicket gameAuthTicket = SteamUser.GetAuthSessionTicket(ticket, 1024, out ticketSize);
			Debug.Log("Steam gameAuthTicket: " + gameAuthTicket.m_HAuthTicket);
			string hexTicket = SteamLoginHelpers.ConvertTicketToHex(ticket, (int)ticketSize);

			string url = string.Format("{0}/Steam/AuthenticateUser", OnlineInfoManager.NEWSERV_CONNECT_STRING);
			
			form.AddField("Key", "YOUR_API_KEY");
			form.AddField("steamId", SteamUser.GetSteamID().ToString());
			form.AddField("authTicket", hexTicket);

			WWW www = new WWW(url, form);

			// Polls once per frame and stops waiting after 120 seconds of accumulated frame time.
			float timeout = 2f * 60f; //  Timeout of WWW request
			float elapsed = 0f;

			while (!www.isDone)
			{
				if (elapsed > timeout)
				{
					Debug.Log("www.STwo login timeout.");
					break;
				}
				elapsed += Time.deltaTime;
				yield return null;
			}

			if (www.error != null)
			{
				Debug.Log("error is: " + www.error);
				MsgBoxScript.Show("Unable to login to game servers.");
			}
			else
			{
				string res = www.text;
				Debug.Log("result is: " + res);
	
				// Shows the message, then reloads the SteamMenu scene.
				Action<string> fail = (message) =>
				{
					MsgBoxScript.Show("Unable to login to game servers: " + message);
					Application.LoadLevel("SteamMenu");
				};
		
				if (string.IsNullOrEmpty(res))
				{
					fail("No Response");
				}
				else
				{
					JObject login = null;
					try
					{
						login = JObject.Parse(res);
					}
					catch (Exception ex)
					{
						fail(string.Format("Can't parse response. {0}\n{1}", ex.Message, ex.StackTrace));
					}
	
					// A reply without a success field counts as invalid. If success is false, the
					// server's responseData.message is shown and this scene stays loaded.
					if (login != null && login["success"] != null)
					{
						if ((bool)login["success"])
						{
							Debug.Log("www.STwo login succeed: [" + login["responseData"]["message"] + "]");
							
							OnlineInfo info = OnlineInfo.CreateFromJson(login);
							Debug.Log("Authentication successful.");

							OnlineInfoManager.Instance.LoginData = info;

							statusText.text = "Attempting to join servers...";
						}
						else
						{
							Debug.Log("www.STwo login fail: [" + login["responseData"]["message"] + "]");
							MsgBoxScript.Show(login["responseData"]["message"].ToString());
						}
					}
					else if (login != null)
					{
						fail("Invalid response");
					}
				}
			}
	}
}
