// The example of the common UI library, made by hand as the engine's scene files would hold them:
// uGUI screens that a UiNavManager pushes, pops and fades over a backdrop, the wait screens, and
// in the backdrop the library's parts, each an object that `send` reaches.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;
using static MenuScenes;

public static class LibraryScenes
{
    /// <summary>
    /// Built once by Register and shared by every screen, helper and button made here.
    /// </summary>
    public static UiNavManager Nav;

    public static void Register()
    {
        // NewNav runs before any builder is registered, so Nav exists whenever a scene is built.
        NewNav();
        EngineHost.Scenes["LibraryHome"] = Home;
        EngineHost.Scenes["LibraryBackdrop"] = Backdrop;
        EngineHost.Scenes["LibraryPage"] = Page;
        EngineHost.Scenes["LibraryStandalone"] = Standalone;
        EngineHost.Scenes["UiWaitScreen"] = Wait;
        EngineHost.Scenes["WwwWaitScreen"] = WwwWait;
    }

    // The navigation asset, as the project holds it.
    static void NewNav()
    {
        Nav = ScriptableObject.CreateInstance<UiNavManager>();
        Nav.StandaloneLevels = new[] { "LibraryStandalone" };
        Nav.backdropLevel = "LibraryBackdrop";
        Nav.fadeInTime = Nav.fadeOutTime = 0.3f;
        Nav.fadeInPrefab = Fader(FullScreenFader.StartMode.FadeIn);
        Nav.fadeOutPrefab = Fader(FullScreenFader.StartMode.FadeOut);
        // The notifications object is the nav's only global.
        Nav.globals = new[] { Notifications() };
    }

    /// <summary>
    /// Builds a fader prefab named after its start mode, which fades its Image over 0.2 s with no
    /// delay. One fader fades in and one fades out.
    /// </summary>
    static GameObject Fader(FullScreenFader.StartMode mode)
    {
        var go = EngineHost.Prefab("Fader" + mode, typeof(Image), typeof(FullScreenFader));
        var fader = go.GetComponent<FullScreenFader>();
        fader.image = go.GetComponent<Image>();
        fader.startMode = mode;
        fader.delayTillFade = 0f;
        fader.fadeTime = 0.2f;
        return go;
    }

    /// <summary>
    /// The text object is activated as soon as it has its text.
    /// </summary>
    static Text Text(Transform parent, string name, string text = "")
    {
        var go = Make(name, parent);
        var t = go.AddComponent<Text>();
        t.text = text;
        go.SetActive(true);
        return t;
    }

    /// <summary>
    /// onClick takes a parameterless UnityAction, so the Action is wrapped in a lambda.
    /// </summary>
    static Button Press(Transform parent, string caption, Action act)
    {
        var b = Control<Button>(parent, caption);
        b.onClick.AddListener(() => act());
        return b;
    }

    // A screen: its root group fades, and it wakes with the args it was pushed with.
    static T Page<T>(string name) where T : UiScreen
    {
        var go = Make(name);
        var screen = go.AddComponent<T>();
        // The screen gets the shared Nav and, as its root group, a CanvasGroup on its own object.
        screen.navManager = Nav;
        screen.rootGroup = go.AddComponent<CanvasGroup>();
        return screen;
    }

    static void Home()
    {
        // Telemetry is started each time the home screen is built.
        StoreScenes.StartTelemetry();
        var screen = Page<UiScreen>("LibraryHome");
        var t = screen.transform;
        Text(t, "Header", "Library");
        // The push helper carries a title arg of Page 1, which goes to whichever screen it pushes.
        var push = screen.gameObject.AddComponent<PushScreenHelper>();
        push.navManager = Nav;
        push.SetStringArg("title", "Page 1");
        Press(t, "Page", () => push.PushScreen("LibraryPage"));
        Press(t, "Standalone", () => push.PushScreen("LibraryStandalone"));
        Press(t, "Wait", () => Nav.PushScreen("UiWaitScreen", UiWaitScreen.PrepareArgs("Waiting", "Counting", Count)));
        // The base comes from GAME_SERVER_URL when it is set, otherwise from a fixed default; the
        // path is appended either way.
        string url = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080") + "/latest-linuxplayer2.txt";
        // The request starts when the button is pressed. Once it completes, the callback puts the
        // fetched text on the wait screen's label.
        Press(t, "Fetch", () => Nav.PushScreen("WwwWaitScreen", WwwWaitScreen.PrepareArgs("Fetching", url, new WWW(url), s => s.label.text = "Latest version " + s.www.text)));
        screen.gameObject.SetActive(true);
    }

    // A wait that counts the seconds until it is cancelled.
    static IEnumerator Count(UiWaitScreen screen)
    {
        // Cancellation is checked only before each one-second wait, so a cancel during a wait
        // still lets that second's update happen. The labels read Counting 1, Counting 2 and so
        // on.
        for (int i = 1; !screen.IsCancelled; i++)
        {
            yield return new WaitForSeconds(1);
            screen.label.text = "Counting " + i;
        }
    }

    static void Page()
    {
        var screen = Page<UiScreen>("LibraryPage");
        var t = screen.transform;
        var title = Text(t, "Title");
        Press(t, "Back", () => Nav.PopScreen());
        // Titles follow the stack depth: with two screens stacked, the new page reads Page 3.
        Press(t, "Next", () => Nav.PushScreen("LibraryPage", new Hashtable { { "title", "Page " + (Nav.ScreensInStack + 1) } }));
        Press(t, "Replace", () => Nav.PopAndPushScreen("LibraryPage", new Hashtable { { "title", "Replaced" } }));
        // Resets the stack to home with a page above it, then pops that page.
        Press(t, "Home", () => { Nav.ResetNav(new[] { "LibraryHome", "LibraryPage" }); Nav.PopScreen(); });
        screen.gameObject.SetActive(true);
        // The title is read only after activation, once the pushed args are in place. Without a
        // title arg it shows Page.
        title.text = screen.GetStringArg("title", "Page");
    }

    static void Standalone()
    {
        // This screen adds an EventSystem of its own; the other screens use the one in the
        // backdrop.
        Make("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>().gameObject.SetActive(true);
        var screen = Page<UiScreen>("LibraryStandalone");
        Text(screen.transform, "Title", "Standalone");
        Press(screen.transform, "Back", () => Nav.PopScreen());
        screen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Gives a wait screen its header, its label and a Cancel button that calls the screen's
    /// Cancel, then activates it. Both wait screen types are built this way.
    /// </summary>
    static UiWaitScreen WaitParts(UiWaitScreen screen)
    {
        var t = screen.transform;
        screen.header = Text(t, "Header");
        screen.label = Text(t, "Label");
        screen.cancelButton = Press(t, "Cancel", screen.Cancel);
        screen.cancelText = screen.cancelButton.GetComponent<Text>();
        screen.gameObject.SetActive(true);
        return screen;
    }

    static void Wait() => WaitParts(Page<UiWaitScreen>("UiWaitScreen"));
    static void WwwWait() => WaitParts(Page<WwwWaitScreen>("WwwWaitScreen"));

    // Behind the screens: the event system and the library's parts.
    static void Backdrop()
    {
        var go = Make("LibraryBackdrop");
        var t = go.transform;
        Make("EventSystem", t).AddComponent<UnityEngine.EventSystems.EventSystem>().gameObject.SetActive(true);
        // The parts' anim controller runs the card system's anims too.
        LibraryParts.Build(t);
        CardSystem(t);
        var shown = Text(t, "Shown", "shown");
        // The activer keeps the Shown text in its list, with no conditional items, and doesn't
        // turn it off on wake.
        var activer = Make("Activer", t).AddComponent<GameObjectActiver>();
        activer.list = new[] { shown.gameObject };
        activer.conditionalItems = new GameObjectActiver.ConditionalActiverItem[0];
        activer.DeactivateOnWake = false;
        activer.gameObject.SetActive(true);
        go.SetActive(true);

        // The socket components keep themselves across loads, so they are made once.
        if (GameObject.Find("Sockets") == null)
        {
            var sockets = Make("Sockets");
            sockets.SetActive(true);
            Make("Account", sockets.transform).AddComponent<Account>().gameObject.SetActive(true);
            SocketScene.Build(sockets.transform);
        }
    }

    // The login that the socket components read: `send Account LogIn NAME:PASSWORD`.
    public class Account : MonoBehaviour
    {
        /// <summary>
        /// Runs as a coroutine when the LogIn message reaches this object. The text before the
        /// first colon is the username and the next part is the password.
        /// </summary>
        IEnumerator LogIn(string login)
        {
            string[] p = login.Split(':');
            var form = new WWWForm();
            form.AddField("username", p[0]);
            form.AddField("password", p[1]);
            var www = new WWW(OnlineInfoManager.NEWSERV_CONNECT_STRING + "/Account/Login", form);
            yield return www;
            // On a transport error the response text is logged and nothing is recorded.
            if (www.error != null)
            {
                Debug.Log("login failed: " + www.text);
                yield break;
            }
            // The reply is JSON, and its success flag decides the outcome. On failure responseData
            // holds the message; on success it holds userName and token.
            var reply = Newtonsoft.Json.Linq.JObject.Parse(www.text);
            var data = reply["responseData"];
            if (!(bool)reply["success"])
            {
                Debug.Log("login failed: " + data["message"]);
                yield break;
            }
            // Only a successful reply records the name and token in LoginInfo.
            LoginInfo.Instance.RecordLogin((string)data["userName"], (string)data["token"]);
            Debug.Log("logged in as " + LoginInfo.Instance.Username);
        }
    }

    // Two piles of cards: `send CardSystem CreateCard Deck` deals one.
    static void CardSystem(Transform parent)
    {
        var go = Make("CardSystem", parent);
        // Each pile gets a PileScroller and a start location made under the backdrop rather than
        // under CardSystem, with cards offset 0.2 along x.
        foreach (string pile in new[] { "Deck", "Hand" })
        {
            var scroller = Make(pile, go.transform).AddComponent<com.belvaro.gui.PileScroller>();
            scroller.startLoc = Make(pile + "Loc", parent).transform;
            scroller.offset = new Vector3(0.2f, 0, 0);
            scroller.animController = new QualeniaAnimHelper();
            // Logs the pile's card count after every refresh. The foreach variable is captured
            // fresh for each pile.
            scroller.PostRefreshEvent.AddListener(() => Debug.Log(pile + ": " + scroller.elements.Count + " cards"));
            scroller.gameObject.SetActive(true);
        }
        var cards = go.AddComponent<QualeniaCardSystem>();
        // The card system itself starts with no scrollers or transitions. Its helper spawns cards
        // from the Card prefab.
        cards.scrollers = new QualeniaBaseScroller[0];
        cards.transitions = new QualeniaScrollerTransition[0];
        cards.animController = new QualeniaAnimHelper();
        var helper = go.AddComponent<CardSystemHelper>();
        helper.cardSystem = cards;
        helper.cardPrefab = EngineHost.Prefab("Card");
        go.SetActive(true);
    }

    // Kept across loads: notices shown as alerts for a few seconds.
    static GameObject Notifications()
    {
        var go = EngineHost.Prefab("Notifications", typeof(Canvas), typeof(QualeniaNotificationManager), typeof(QualeniaNotificationHandler),
            typeof(QualeniaAnimController), typeof(QualeniaSleepAnim));
        var manager = go.GetComponent<QualeniaNotificationManager>();
        manager.canvas = go.GetComponent<Canvas>();
        // The alerts keep their own queue, so that others' anims don't wait behind them.
        var queue = go.GetComponent<QualeniaAnimController>();
        queue.IsPrimary = false;
        var sleep = go.GetComponent<QualeniaSleepAnim>();
        // Each alert stays up for 3 seconds, timed by a sleep anim that runs on the alerts' own
        // queue.
        sleep.duration = 3f;
        sleep.controller = new QualeniaAnimHelper { controller = queue };
        manager.animator = sleep;
        var alert = EngineHost.Prefab("Alert", typeof(QualeniaNotificationAlert), typeof(Text));
        alert.GetComponent<QualeniaNotificationAlert>().text = alert.GetComponent<Text>();
        manager.notifyPrefab = alert;
        var handler = go.GetComponent<QualeniaNotificationHandler>();
        // Received and clicked notices are only logged.
        handler.OnReceive.AddListener(n => Debug.Log("notice: " + n.message));
        handler.OnClick.AddListener(n => Debug.Log("notice clicked: " + n.message));
        return go;
    }
}
