/*
 * Login screen. It sends the entered login and password, parses the JSON reply itself, and on
 * success stores the account data and moves to the online main screen. It can also request a
 * password reset for the entered address and open the purchase screen. A polling coroutine can
 * fill the password from the on-screen keyboard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using Newtonsoft.Json.Linq;

public class OnlineLoginScript : StartMenuScreen
{
    public GuiTextField LoginField;
    public GuiPasswordField PasswordField;
    public GuiButton passwordButton;

    public GuiButton getAcctBtn;

    private TouchScreenKeyboard keyboard;

    public void Start()
    {
        base.Start();
    }

    public void PerformLogin()
    {
        // Only the login is saved to prefs, not the password.
        LoginField.SavePrefs();
        Login(LoginField.text, PasswordField.text);
    }

    public void Login(string login, string pwd)
    {
        WWW www;
        www = OnlineInfoManager.Instance.getLoginWww(login, pwd);

        // Standard handling is off, so the handler gets the raw reply. A reply without "success"
        // shows the server's message.
        PerformNetworkScript.Init("Login", "Logging In...", www, (script, wtext) =>
        {
            // Text that is not JSON makes Parse throw; the network screen catches the exception
            // and shows its message.
            JObject reply = JObject.Parse(wtext);
            if (!(bool)reply["success"]) return "m:" + reply["responseData"]["message"];
            OnlineInfoManager.Instance.LoginData = OnlineInfo.CreateFromJson(reply);
            return "s:OnlineMainScreen";
        }, false);

        LoadMenu("PerformNetworkScreen");
    }

    public void ForgotPassword()
    {
        // The trim means an all-space entry counts as empty, but the untrimmed text is what gets
        // sent.
        if (LoginField.text.Trim().Length == 0)
        {
            MsgBoxScript.Show("Please enter an email address.");
            return;
        }

        WWW www = OnlineInfoManager.Instance.getResetPasswordWww(LoginField.text);

        string message = string.Format("Resetting Password for {0}", LoginField.text);

        PerformNetworkScript.Init("Forgot Password", message, www, (script, wtext) =>
        {
            // With standard handling, the server text arrives with its "OK" prefix removed and is
            // shown as it is.
            return "m:" + wtext;

        }, true);

        LoadMenu("PerformNetworkScreen");
    }

    public void BuyNow()
    {
        LoadMenu("BuyMainPackageScreen");
    }

    public void OpenKeyboard()
    {
        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);

        StartCoroutine(CheckKeyboardInput());
    }

    /// <summary>
    /// Checks the keyboard once per frame; when it reports done, copies its text into the password
    /// field and ends.
    /// </summary>
    IEnumerator CheckKeyboardInput()
    {
        while (true)
        {
            if (keyboard.done)
            {
                PasswordField.text = keyboard.text;

                break;
            }

            yield return null;
        }
    }


}
