/*
 * Account registration screen. An earlier step calls the static Init, which leaves the method,
 * code, receipt and an optional completion callback in static fields. PerformRegister checks the
 * form and those fields. Register then sends the name, password, optional email, those values, the
 * device's unique identifier and the device info. On success the main package is marked purchased,
 * a transaction is reported, the callback runs, and navigation returns three screens.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;

public class OnlineRegisterScript : StartMenuScreen
{
    public GuiTextField EmailField;
    public GuiTextField ConfirmEmailField;
    public GuiPasswordField PasswordField;
    public GuiTextField NameField;


    static string RegistrationCode;
    static string RegistrationMethod;
    static string RegistrationReceipt;
    static Action RegCompleteDelegate;

    /// <summary>
    /// The fields are static, so these values outlive screen loads; the receipt and callback may be
    /// null.
    /// </summary>
    public static void Init(string method, string code, string receipt, Action dlg)
    {
        RegistrationCode = code;
        RegistrationMethod = method;
        RegistrationReceipt = receipt;
        RegCompleteDelegate = dlg;
    }

    /// <summary>
    /// The checks run in order and stop at the first failure with a message: name length, password,
    /// matching emails, then the static method and code.
    /// </summary>
    public void PerformRegister()
    {
        string email = EmailField.text.Trim();
        string confirmEmail = ConfirmEmailField.text.Trim();

        string inGameName = NameField.text.Trim();

        // Length is measured after trimming, so "  ab  " counts as 2 and is refused; 3 to 12
        // characters pass.
        if (inGameName.Length < 3)
        {
            MsgBoxScript.Show("In-game Name must be at least 3 characters.");
            return;
        }

        if (inGameName.Length > 12)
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

        if (email != confirmEmail)
        {
            MsgBoxScript.Show("Email addresses do not match.");
            return;
        }

        if (RegistrationMethod == null)
        {
            MsgBoxScript.Show("Internal Error: RegistrationMethod null");
            return;
        }

        if (RegistrationCode == null)
        {
            MsgBoxScript.Show("Internal Error: RegistrationCode null");
            return;
        }

        // An empty email is allowed and is sent as null.
        if (email.Length == 0)
        {
            email = null;
        }

        EmailField.SavePrefs();
        ConfirmEmailField.SavePrefs();
        NameField.SavePrefs();
        PasswordField.SavePrefs();

        Register(email, inGameName, pwd, RegistrationMethod, RegistrationCode, RegistrationReceipt);
    }

    public void Register(string email, string name, string pwd, string method, string code, string receipt)
    {
        string uid = SystemInfo.deviceUniqueIdentifier;
        string device = AppUtils.DeviceInfo;

        Debug.Log(device);

        WWW www = OnlineInfoManager.Instance.getRegisterWww(name, pwd, email, method, code, uid, device, receipt);

        PerformNetworkScript.Init("Registration", "Registering...", www, (script, wtext) =>
        {
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Analytics.Transaction("mainexpansion", new decimal(4.99), "USD");

            if (RegCompleteDelegate != null)
            {
                RegCompleteDelegate(); // Tell UI we are done
            }

            // "b:3" goes back three steps through the network screen's result handling.
            return "b:3";

        }, true);

        LoadMenu("PerformNetworkScreen");
    }

    /// <summary>
    /// After the message is dismissed, the screen fades out and goes back two steps.
    /// </summary>
    public void Later()
    {
        MsgBoxScript.Show("You will need to create an account to play online and make other purchases. To resume, go to Play Online and press Get An Account.", 
            () =>
            {
                FadeOut();
                GuiNavManager.Instance.GoBackBy(2);
            });
    }
    

    /// <summary>
    /// This override is empty, so the usual back action does nothing here and Later is the way out.
    /// </summary>
    override public void GoBack()
    {
    }

}
