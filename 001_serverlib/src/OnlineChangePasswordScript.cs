/*
 * Changes the account password: both entries must match and be non-empty, and then the request
 * goes to the shared network screen.
 */
using UnityEngine;

public class OnlineChangePasswordScript : StartMenuScreen
{
    public GuiPasswordField newPasswordField;
    public GuiPasswordField confirmField;

    public void DoChangePassword()
    {
        if (newPasswordField.text != confirmField.text)
        {
            MsgBoxScript.Show("Passwords do not match.");
            return;
        }

        // Two empty fields pass the match check and stop here without any message.
        if (newPasswordField.text.Length == 0)
        {
            return;
        }

        WWW www = OnlineInfoManager.Instance.getChangePasswordWww(newPasswordField.text);

        // With standard handling this handler runs only on an "OK" reply, and its "m:" result
        // shows the confirmation with an OK button.
        PerformNetworkScript.Init("Change Password", "Changing Password...", www, (script, txt) => {
            return "m:Password Changed."; 

        }, true);

        LoadMenu("PerformNetworkScreen");

    }


}
