/*
 * Registers an expansion with a three-part code. It works like the code-validation screen but
 * takes its arguments from InitArgs: "header" titles the screen, "railsPurchase" is sent with the
 * request, and "package" names the package to unlock. On success the package is marked purchased,
 * a transaction goes to Analytics, and navigation returns two screens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;

public class OnlineExpansionCodeScript : StartMenuScreen
{
    public GuiTextField CodeField1;
    public GuiTextField CodeField2;
    public GuiTextField CodeField3;

    public GuiButton RegisterBtn;
    public GuiLabel header;

    Hashtable mArgs;

    public void Start()
    {
        base.Start();

        // Start reads "header" at once, so the arguments must be set before this screen loads. A
        // missing key gives null, and the ToString call then throws.
        mArgs = InitArgs.Get(typeof(OnlineExpansionCodeScript), false);
        header.text = mArgs["header"].ToString();

        RegisterBtn.text = "Register for " + OnlineInfoManager.Instance.PlayerName;

        CodeField1.Filter = (f, s) =>
        {
            s = s.ToUpper();

            if (s.Length == f.MaxLength)
            {
                GUI.FocusControl("code2");
            }

            return s;
        };

        CodeField2.Filter = (f, s) =>
        {
            s = s.ToUpper();

            if (s.Length == f.MaxLength)
            {
                GUI.FocusControl("code3");
            }

            return s;
        };

        CodeField3.Filter = (f, s) =>
        {
            s = s.ToUpper();

            return s;
        };
    }

    public void PerformValidation()
    {
        CodeField1.SavePrefs();
        CodeField2.SavePrefs();
        CodeField3.SavePrefs();

        string code = CodeField1.text + CodeField2.text + CodeField3.text;

        ValidateCode(code);
    }

    public void ValidateCode(string code)
    {
        string railsPurchase = mArgs["railsPurchase"].ToString();

        WWW www = OnlineInfoManager.Instance.getRegisterPurchaseWww(railsPurchase, "regcode", code, null);

        PerformNetworkScript.Init("Register Purchase", "Validating code...", www, (script, wtext) =>
        {
            // The stored value is unboxed as an int and cast to PackageNames, so "package" must
            // hold a boxed int.
            PackageNames pkgnm = (PackageNames)((int)mArgs["package"]);
            Registration.Instance.SetPurchased(pkgnm, true);

            Analytics.Transaction(pkgnm.ToString(), new decimal(3.99), "USD");
            // "b:2" makes the network screen go back two steps, which leaves this screen as well.
            return "b:2";

        }, true);

        LoadMenu("PerformNetworkScreen");
    }


}
