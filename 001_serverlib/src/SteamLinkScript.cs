/*
 * Links the current Steam ID to an existing game account by posting login details to Steam/Link.
 * It also offers account creation and password reset, both routed through the network screen.
 */
using System;
using UnityEngine;

public class SteamLinkScript : StartMenuScreen {

	public GuiTextField LoginField;
	public GuiPasswordField PasswordField;

	public void Start() {
		base.Start ();
	}

	public void PerformLogin()
	{
		LoginField.SavePrefs();
		this.Login(LoginField.text, PasswordField.text);
	}
	
	public void Login(string login, string pwd)
	{
		var url = string.Format("{0}/Steam/Link", OnlineInfoManager.NEWSERV_CONNECT_STRING);
		var form = new WWWForm(); 
		form.AddField("insteamid", Steamworks.SteamUser.GetSteamID().ToString());

		form.AddField("username", LoginField.text);
		form.AddField("password", PasswordField.text);
		
		var www = new WWW(url, form);
		PerformNetworkScript.Init("Link Steam Account", "Linking...", www, (PerformNetworkScript script, string wtext) =>
		{
			return "b:2";
		}, false);
		this.LoadMenu("PerformNetworkScreen");
	}

	public void CreateAccount()
	{
		this.LoadMenu("CreateAccountScreen");
	}

	public void ForgotPassword()
	{
		// A blank or whitespace-only login stops here; otherwise the untrimmed text is sent.
		if (LoginField.text.Trim().Length == 0)
		{
			MsgBoxScript.Show("Please enter an email address.");
			return;
		}
		var www = OnlineInfoManager.Instance.getResetPasswordWww(LoginField.text);
		var desc = string.Format("Resetting Password for {0}", LoginField.text);
		PerformNetworkScript.Init("Forgot Password", desc, www, (PerformNetworkScript script, string wtext) => 
		{
			// Unlike the other callbacks, this one passes the server's reply through, prefixed
			// with "m:".
			return "m:" + wtext;
		}, true);
		this.LoadMenu("PerformNetworkScreen");
	}

}
