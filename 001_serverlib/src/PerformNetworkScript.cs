/*
 * Shared screen that waits for a WWW request and turns its reply into a message or a navigation
 * step. Callers set everything through the static Init and then load this screen. Update waits
 * while any fader exists. Once the request is done, it shows transport errors or runs the
 * completion handler. The handler's string result picks the next step: "b:" goes back one, "b:"
 * plus one digit goes back that many, and "m:" shows text with an OK button. Anything else is
 * passed to the navigation manager after this screen is popped.
 */
using UnityEngine;

public class PerformNetworkScript : StartMenuScreen
{
    public GuiLabel headerLabel;
    public GuiLabel textLabel;
    public GuiButton cancelBtn;


    /// <summary>
    /// Start copies this into BackMenu; Init does not set it.
    /// </summary>
    public static string BackMenuStatic;
    public static string Header;
    public static string Text;
    public static WWW Www;

    public static NetworkCompletionHandler CompletionHandler;
    public static bool mStandardHandler;


    /// <summary>
    /// Overwrites the statics of any earlier request.
    /// </summary>
    public static void Init(string header, string text, WWW www, NetworkCompletionHandler handler, bool standardHandling = false, bool saveOffline = false)
    {
        Header = header;
        Text = text;
        Www = www;
        CompletionHandler = handler;
        mStandardHandler = standardHandling;
    }

    void Start()
    {
        base.Start();

        BackMenu = BackMenuStatic;

        headerLabel.text = Header;
        textLabel.text = Text;
        cancelBtn.enabled = true;
    }

    void Update()
    {
        base.Update();

        if (Www == null) return;
        // While any fader exists the reply waits, so the handler never runs during a transition.
        if (FindObjectOfType(typeof(GuiElementFader)) != null)
        {
            return;
        }

        if (Www.isDone)
        {
            string text = Www.error;

            // A failed request whose body starts with "EX " shows that body, so "EX Account
            // locked" shows "Account locked".
            if (text != null && Www.text != null && Www.text.StartsWith("EX "))
            {
                text = Www.text.Substring(3).Trim();
            }
            else if (text == null)
            {
                try
                {
                    string retval;

                    // With standard handling, a reply starting "EX" becomes an error message, and
                    // any reply not starting "OK" is shown whole as an error. "OK abc" gives the
                    // handler "abc".
                    if (mStandardHandler)
                    {
                        if (Www.text.StartsWith("EX"))
                        {
                            text = Www.text.Substring(2).Trim();
                            throw new System.Exception(text);
                        }
                        else if (!Www.text.StartsWith("OK"))
                        {
                            throw new System.Exception(Www.text);
                        }

                        retval = CompletionHandler(this, Www.text.Substring(2).Trim());
                    }
                    else
                    {
                        retval = CompletionHandler(this, Www.text);
                    }

                    // Completion handler may abort to begin a subsequent request
                    if (false == Www.isDone)
                    {
                        return; // wait for it
                    }

                    if (retval == "b:")
                    {
                        FadeOut();
                        GuiNavManager.Instance.GoBack();
                    }
                    else if (retval.StartsWith("b:") && retval.Length == 3) 
                    {
                        FadeOut();
                        GuiNavManager.Instance.GoBackBy(System.Convert.ToInt32(retval.Substring(2)));
                    }
                    else if (retval.StartsWith("m:"))
                    {
                        cancelBtn.text = "OK";
                        text = retval.Substring(2);
                    }
                    else
                    {
                        FadeOut();
                        GuiNavManager.Instance.PopNoGo();
                        GuiNavManager.Instance.Go(retval);
                    }


                }
                catch (System.Exception e)
                {
                    // Handler exceptions, JSON failures and the server messages thrown above all
                    // end here and are shown in the label.
                    text = e.Message;
                    Debug.LogException(e);
                }
            }

            // Cleared so later frames skip the request. The label then shows the message, or
            // nothing when navigation has already happened.
            Www = null;
            textLabel.text = (text == null ? string.Empty : text);
            cancelBtn.enabled = true;
        }

    }

    new public void GoBack()
    {
        // Disposes only a request that is still running; a finished one is left as it is.
        if (Www != null && Www.isDone == false)
        {
            Www.Dispose();
        }

        base.GoBack();
    }
}
