/*
 * Collects a three-part code, upper-cases each part and moves focus on as each part fills, then
 * validates the joined code with the server. On success it passes the code to the registration
 * screen's static setup with method "regcode" and navigates there. Registration therefore starts
 * already carrying the validated code.
 */
using UnityEngine;

public class OnlineCodeValidationScript : StartMenuScreen
{
    public GuiTextField CodeField1;
    public GuiTextField CodeField2;
    public GuiTextField CodeField3;

    public void Start()
    {
        base.Start();

        // Each filter runs on the field's new text. Once a part reaches its MaxLength, focus jumps
        // to the control named "code2" or "code3", so a full first part moves the cursor to the
        // second.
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

        // The parts are joined with no separator, so "AB12" + "CD34" + "EF56" becomes
        // "AB12CD34EF56".
        string code = CodeField1.text + CodeField2.text + CodeField3.text;

        ValidateCode(code);
    }

    public void ValidateCode(string code)
    {
        WWW www = OnlineInfoManager.Instance.getCodeValidationWww(code);


        PerformNetworkScript.Init("Code Validation", "Validating code...", www, (script, wtext) =>
        {
            // This runs before the handler returns, so the register screen finds the method and
            // code in its static fields when it starts.
            OnlineRegisterScript.Init("regcode", code, null, null);
            return "s:OnlineRegisterScreen";

        }, true);

        LoadMenu("PerformNetworkScreen");
    }


}
