/*
 * Validates the sign-up form and, if every check passes, posts name, password and email to the
 * server's Steam/CreateAccount endpoint, then opens the network screen.
 */
using System;
using UnityEngine;


public class CreateAccountScript : StartMenuScreen
{
	public GuiTextField EmailField;
	public GuiTextField ConfirmEmailField;
	public GuiPasswordField PasswordField;
	public GuiTextField NameField;

	public void PerformRegister()
	{
		string email = EmailField.text.Trim();
		string confirmEmail = ConfirmEmailField.text.Trim();
		string name = NameField.text.Trim();
		// Checks run in order and the first failure shows its message and stops. The name is
		// trimmed first, so "  ab  " counts as 2 characters and is rejected.
		if (name.Length < 3)
		{
			MsgBoxScript.Show("In-game Name must be at least 3 characters.");
			return;
		}
		if (name.Length > 12)
		{
			MsgBoxScript.Show("In-game Name must be no more than 12 characters.");
			return;
		}
		string pwd = PasswordField.text;
		if (pwd.Length == 0)
		{
			MsgBoxScript.Show("Password is required.");
			return;
		}
		if (email.Trim().Length == 0)
		{
			MsgBoxScript.Show("Email is required");
			return;
		}
		if (email != confirmEmail)
		{
			MsgBoxScript.Show("Email addresses do not match.");
			return;
		}
		// Fields are saved to prefs only after every check has passed.
		EmailField.SavePrefs();
		ConfirmEmailField.SavePrefs();
		NameField.SavePrefs();
		PasswordField.SavePrefs();
		
		string url = string.Format("{0}/Steam/CreateAccount", OnlineInfoManager.NEWSERV_CONNECT_STRING);
		var form = new WWWForm();
		form.AddField("Username", name);
		form.AddField("Password", pwd);
		form.AddField("Email", email);
		var www = new WWW(url, form);
		// The callback ignores the server's text and always returns the same fixed string.
		PerformNetworkScript.Init("Create Account", "Creating Account...", www, (PerformNetworkScript script, string wtext) => 
		{
			return "b:2";
		}, true);
		this.LoadMenu("PerformNetworkScreen");
	}


}
