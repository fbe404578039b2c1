/*
 * Exercises the shared UI library in the host's example scenes: a stack of screens with fades,
 * standalone levels that swap out the backdrop level, telemetry posts, wait screens for web
 * requests, notices, per-user account data, music, image fitting, conditional objects and the card
 * system's input modes. Most tests load LibraryHome and advance simulated time with RunSeconds so
 * transitions finish; those waiting on the online server spin real frames with Until instead.
 * Objects the example keeps across loads are destroyed before and after each test so none carries
 * into the next.
 */
using System.Collections;
using System.Linq;
using com.belvaro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The common UI library's screens, notices and account state, in the host's library example.
public class LibraryTests : MenuTest, System.IDisposable
{
    // What the example keeps across loads goes before and after each test, as at a restart.
    public LibraryTests() => Dispose();

    public void Dispose()
    {
        // Each name is destroyed again until none is found, in case several copies exist.
        foreach (string kept in new[] { "Notifications(Clone)", "UiNavManagerHelper", "Sockets" })
            while (GameObject.Find(kept) != null) Object.DestroyImmediate(GameObject.Find(kept));
    }

    /// <summary>
    /// Only active, enabled Text components with non-empty text count, so hidden screens and blank
    /// labels are left out.
    /// </summary>
    static string[] Texts() => Object.FindObjectsOfType<Text>().Where(t => t.isActiveAndEnabled && t.text != "").Select(t => t.text).ToArray();

    // Frames run in real time while a request is out.
    static void Until(System.Func<bool> done)
    {
        // At most 300 frames with 10 ms sleeps, about three seconds, before the final assertion
        // fails.
        for (int i = 0; i < 300 && !done(); i++)
        {
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Clicks the caption, then runs a second by default so the screen transition can finish.
    /// </summary>
    static void Press(string caption, float seconds = 1)
    {
        Program.Click(caption);
        RunSeconds(seconds);
    }

    [Fact]
    public void ScreensArePushedPoppedReplacedAndResetWithFades()
    {
        EngineHost.LoadScene("LibraryHome");
        var home = GameObject.Find("LibraryHome").GetComponent<UiScreen>();
        // Partway into its fade the home screen is half visible; a second later it is fully
        // opaque.
        RunSeconds(0.15f);
        Assert.InRange(home.rootGroup.alpha, 0.1f, 0.9f);
        RunSeconds(1);
        Assert.Equal(1f, home.rootGroup.alpha);
        Assert.NotNull(Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>());

        Press("Page");
        Assert.Contains("Page 1", Texts());
        Assert.DoesNotContain("Fetch", Texts());
        Press("Next");
        Assert.Contains("Page 3", Texts());
        Press("Replace");
        Assert.Contains("Replaced", Texts());
        // Replace swaps the top screen instead of pushing, so the stack holds home, the first page
        // and the replacement, and Back returns to the first page.
        Assert.Equal(3, LibraryScenes.Nav.ScreensInStack);
        Press("Back");
        Assert.Contains("Page 1", Texts());
        Press("Home");
        Assert.Contains("Fetch", Texts());
        // Home resets the stack to the home screen alone.
        Assert.Equal(1, LibraryScenes.Nav.ScreensInStack);

        // A standalone level replaces the backdrop; leaving it brings the backdrop back.
        Press("Standalone", 2);
        Assert.Equal(new[] { "Standalone", "Back" }, Texts());
        Assert.Null(GameObject.Find("LibraryBackdrop"));
        Press("Back", 2);
        Assert.Contains("Fetch", Texts());
        Assert.NotNull(GameObject.Find("LibraryBackdrop"));

        // Nothing is left to pop.
        LibraryScenes.Nav.PopScreen();
        // Popping with only home left keeps home shown.
        RunSeconds(1);
        Assert.Contains("Fetch", Texts());
    }

    [Fact]
    public void AGameStartedOnAStandaloneLevelLoadsTheBackdropLevelForTheNextScreen()
    {
        EngineHost.LoadScene("LibraryStandalone");
        RunSeconds(1);
        // Pushing a screen from a standalone level is expected to load the backdrop level first,
        // leave exactly one EventSystem, and remove the standalone screen's text.
        LibraryScenes.Nav.PushScreen("LibraryPage", new Hashtable { { "title", "Page 1" } });
        RunSeconds(2);
        Assert.Equal("LibraryBackdrop", Application.loadedLevelName);
        Assert.Single(Object.FindObjectsOfType<UnityEngine.EventSystems.EventSystem>());
        Assert.Contains("Page 1", Texts());
        Assert.DoesNotContain("Standalone", Texts());
    }

    [Fact]
    public void EachScreenShownIsPostedToTelemetry()
    {
        // The telemetry address is taken from an environment variable pointing at the online
        // server; it is cleared and the Telemetry object destroyed afterwards so later tests post
        // nothing.
        System.Environment.SetEnvironmentVariable("GAME_TELEMETRY_URL", OnlineServer.Server.Url + "/telemetry/token");
        try
        {
            EngineHost.LoadScene("LibraryHome");
            // A stored send address shows telemetry setup has finished before a screen event is
            // expected.
            Until(() => PlayerPrefs.GetString("telemetry.sendurl") != "");
            Press("Page");
            Until(() => OnlineServer.Server.Events.Any(e => e.Contains("\"screen\":\"LibraryPage\"")));
            Assert.Contains("\"event\":\"screen\"", OnlineServer.Server.Events.Last());
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_TELEMETRY_URL", null);
            Object.DestroyImmediate(GameObject.Find("Telemetry"));
        }
    }

    [Fact]
    public void WaitScreensCancelAndShowTheirRequestsOutcome()
    {
        EngineHost.LoadScene("LibraryHome");
        RunSeconds(1);
        // The wait screen's counter is expected to have reached 2 after two and a half seconds,
        // and Cancel marks it cancelled and returns home.
        Press("Wait", 2.5f);
        Assert.Contains("Counting 2", Texts());
        var wait = Object.FindObjectOfType<UiWaitScreen>();
        Press("Cancel");
        Assert.True(wait.IsCancelled);
        Assert.Contains("Fetch", Texts());

        // Fetch asks the online server for its latest version and shows it when the reply arrives;
        // Cancel then closes that screen.
        Program.Click("Fetch");
        Until(() => Texts().Contains("Latest version " + OnlineServer.Server.LatestVersion));
        Press("Cancel");

        // The request to this address is expected to fail: the wait screen then shows its error
        // text and never runs the success callback.
        var closed = new WWW("http://127.0.0.1:9/latest.txt");
        LibraryScenes.Nav.PushScreen("WwwWaitScreen", WwwWaitScreen.PrepareArgs("Fetching", "x", closed, s => s.label.text = "never"));
        Until(() => closed.isDone);
        RunSeconds(1);
        Assert.Contains(closed.error, Texts());
        Assert.DoesNotContain("never", Texts());
    }

    [Fact]
    public void NoticesReachEveryHandlerAndAClickStopsAtTheFirstThatTakesIt()
    {
        EngineHost.LoadScene("LibraryHome");
        RunSeconds(1);
        var manager = Object.FindObjectOfType<QualeniaNotificationManager>();
        var first = manager.GetComponent<QualeniaNotificationHandler>();
        var second = manager.gameObject.AddComponent<QualeniaNotificationHandler>();
        // With priority 1 the second handler runs ahead of the first, both for receiving and for
        // clicks.
        second.priority = 1;
        string received = "", clicked = "";
        bool passOn = true;
        first.OnReceive.AddListener(n => received += "first ");
        first.OnClick.AddListener(n => clicked += "first ");
        second.OnReceive.AddListener(n => received += "second ");
        // The second handler marks a click handled only when passOn is false; while it passes on,
        // the click also reaches the first, and once handled it goes no further.
        second.OnClick.AddListener(n => { clicked += "second "; second.ClickHandled = !passOn; });

        manager.TestNotification("Your turn");
        Assert.Equal("second first ", received);
        var alert = Object.FindObjectOfType<QualeniaNotificationAlert>();
        Assert.Equal("Your turn", alert.text.text);
        alert.OnClick();
        Assert.Equal("second first ", clicked);
        passOn = false;
        alert.OnClick();
        Assert.Equal("second first second ", clicked);
        // The alert removes itself within 3.5 seconds of being shown.
        RunSeconds(3.5f);
        Assert.Null(Object.FindObjectOfType<QualeniaNotificationAlert>());

        // With ShowAlert false the notice is delivered without drawing an alert.
        manager.ReceiveNotification(new QualeniaNotification { message = "quiet", ShowAlert = false });
        Assert.Null(Object.FindObjectOfType<QualeniaNotificationAlert>());
    }

    [Fact]
    public void EachUserKeepsTheirOwnProfileAndPurchaseInSecurePrefs()
    {
        // LoginInfo is shared, so the test logs out first and again at the end to leave no user
        // signed in.
        var login = LoginInfo.Instance;
        login.RecordLogout();
        int logins = 0;
        login.OnLogin += () => logins++;
        Assert.False(login.Purchased);

        // Each user starts with the default Follower avatar; profile and purchase are kept per
        // user, so the second user sees neither and the first gets both back on logging in again,
        // with OnLogin firing once per login, three times here.
        login.RecordLogin("ann", "t1");
        Assert.Equal("Follower", login.Profile.Avatar);
        login.Profile.Avatar = "Scout";
        login.SaveProfile();
        new PurchaseRepository().SetPurchased(true);
        Assert.True(login.Purchased);

        login.RecordLogout();
        Assert.False(login.Purchased);
        Assert.Null(login.UserToken);
        login.RecordLogin("ben", "t2");
        Assert.False(login.Purchased);
        Assert.Equal("Follower", login.Profile.Avatar);

        login.RecordLogout();
        login.RecordLogin("ann", "t1");
        Assert.True(login.Purchased);
        Assert.Equal("Scout", login.Profile.Avatar);
        Assert.Equal(3, logins);
        login.RecordLogout();
    }

    [Fact]
    public void ALoginWithoutALogoutReadsItsOwnProfileAndALoggedOutOneReadsTheDefault()
    {
        var login = LoginInfo.Instance;
        // Logging in as another user without logging out still switches which profile is read, and
        // after logout the default one is read.
        login.RecordLogin("ann", "t1");
        login.Profile.Avatar = "Scout";
        login.SaveProfile();
        login.RecordLogin("ben", "t2");
        Assert.Equal("Follower", login.Profile.Avatar);
        login.SaveProfile();
        login.RecordLogin("ann", "t1");
        Assert.Equal("Scout", login.Profile.Avatar);

        login.RecordLogout();
        Assert.Equal("Follower", login.Profile.Avatar);
        login.SaveProfile();
    }

    // Music with two tracks; the stand-in's tracks play until stopped, so a Stop is a track's end.
    [Fact]
    public void MusicGoesOnToTheNextTrackAfterAPause()
    {
        // The manager is added to an inactive object so source, mixer and tracks are set before it
        // starts.
        var go = new GameObject("MusicManager");
        go.SetActive(false);
        var music = go.AddComponent<MusicManager>();
        music.source = go.AddComponent<AudioSource>();
        music.mixer = new UnityEngine.Audio.AudioMixer();
        music.musicClips = new[] { new MusicInfo { id = "a", clip = new AudioClip { name = "a" } }, new MusicInfo { id = "b", clip = new AudioClip { name = "b" } } };
        go.SetActive(true);
        EngineHost.RunFrames(3);
        AudioClip track = music.source.clip;
        music.Pause();
        EngineHost.RunFrames(3);
        music.UnPause();
        EngineHost.RunFrames(3);
        // Unpausing resumes the same track instead of moving on, while the later Stop makes the
        // manager play a different one.
        Assert.Same(track, music.source.clip);
        music.source.Stop();
        EngineHost.RunFrames(3);
        Assert.True(music.source.isPlaying);
        Assert.NotSame(track, music.source.clip);
    }

    [Fact]
    public void AWideImageShowsItsMiddleAtItsOwnShape()
    {
        var go = new GameObject("Ad");
        var fill = go.AddComponent<ImageAspectFill>();
        fill.rectTransform.sizeDelta = new Vector2(100, 100);
        // For a square rect and a texture with width ratio r, the visible UV width is min(1, 1/r),
        // centred: r = 2 shows width 0.5 from x 0.25, while r = 0.8 keeps full width and shows
        // height 0.8.
        foreach (float ratio in new[] { 1.25f, 2f, 0.8f })
        {
            fill.texture = new Texture2D((int)(100 * ratio), 100);
            // Sending the layout callback makes the component apply the new texture's shape.
            go.SendMessage("OnRectTransformDimensionsChange");
            float shown = System.Math.Min(1, 1 / ratio);
            Assert.Equal(shown, fill.uvRect.width, 4);
            Assert.Equal((1 - shown) / 2, fill.uvRect.x, 4);
            Assert.Equal(System.Math.Min(1, ratio), fill.uvRect.height, 4);
        }
    }

    [Fact]
    public void ConditionsSwitchObjectsOnAndOffAndChooseTheirParent()
    {
        GameObject Obj(string name) { var go = new GameObject(name); return go; }
        var activer = Obj("Activer").AddComponent<GameObjectActiver>();
        GameObject listed = Obj("Listed"), a = Obj("A"), b = Obj("B");
        activer.list = new[] { listed };
        activer.conditionalItems = new[]
        {
            new GameObjectActiver.ConditionalActiverItem { condition = "a", objects = new[] { a } },
            new GameObjectActiver.ConditionalActiverItem { condition = "b", objects = new[] { b } },
        };
        // After one frame the list and all conditional objects are inactive, before any condition
        // is set.
        EngineHost.RunFrames(1);
        Assert.False(listed.activeSelf || a.activeSelf || b.activeSelf);

        // With condition a active, Toggle switches on the list and the objects of a only; a second
        // Toggle turns the list off.
        activer.ActivateCondition("a", false);
        activer.Toggle();
        Assert.True(listed.activeSelf && a.activeSelf);
        Assert.False(b.activeSelf);
        activer.Toggle();
        Assert.False(activer.IsListActive);

        var reparenter = Obj("Reparenter").AddComponent<ConditionalReparenter>();
        reparenter.items = new[]
        {
            new ConditionalReparenter.ConditionalReparenterItem { condition = "hand", transform = a.transform },
            new ConditionalReparenter.ConditionalReparenterItem { condition = "deck", transform = b.transform },
        };
        // Reparent moves the object under the transform whose condition matches; an unmatched
        // condition leaves the parent as it was.
        reparenter.Reparent(listed, "deck");
        Assert.Same(b.transform, listed.transform.parent);
        reparenter.Reparent(listed, "nowhere");
        Assert.Same(b.transform, listed.transform.parent);
    }

    [Fact]
    public void TheCardSystemMovesCardsAndSwitchesInputModesInTurn()
    {
        EngineHost.LoadScene("LibraryHome");
        RunSeconds(1);
        var cards = GameObject.Find("CardSystem").GetComponent<QualeniaCardSystem>();
        var helper = cards.GetComponent<CardSystemHelper>();

        string log = "";
        // Builds a mode on an inactive object with a Hand assignment child; its listeners log
        // activation, deactivation and each assigned card with its parent's name, so the log
        // records the exact order of events.
        QualeniaInputMode Mode(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var mode = go.AddComponent<QualeniaInputMode>();
            var hand = new GameObject("Hand").AddComponent<QualeniaInputAssignment>();
            hand.transform.SetParent(go.transform, false);
            hand.OnAssignTarget.AddListener(card => log += name + ":" + card.transform.parent.name + " ");
            mode.assignments = new QualeniaInputAssignment[0];
            mode.keyHandlers = new QualeniaInputModeKeyHandler[0];
            mode.OnActivated.AddListener(() => log += "+" + name + " ");
            mode.OnDeactivated.AddListener(() => log += "-" + name + " ");
            go.SetActive(true);
            return mode;
        }
        QualeniaInputMode browse = Mode("Browse"), pick = Mode("Pick");

        helper.CreateCard("Deck");
        helper.CreateCard("Deck");
        // Both created cards move from Deck to Hand; setting the mode logs its activation and then
        // each Hand card assigned to it.
        helper.MoveCards("Deck", "Hand");
        cards.SetInputMode(browse);
        RunSeconds(2);
        Assert.Empty(cards.GetScroller("Deck").elements);
        Assert.Equal(2, cards.GetScroller("Hand").elements.Count);
        Assert.Equal("+Browse Browse:Hand Browse:Hand ", log);

        log = "";
        // Pushing deactivates the current mode before activating the new one; of the two pops only
        // the first takes effect, leaving the base mode current and reassigned to both cards.
        cards.PushInputMode(pick);
        Assert.Same(pick, cards.CurrentInputMode);
        RunSeconds(0.1f);
        cards.PopInputMode();
        cards.PopInputMode();
        RunSeconds(0.1f);
        Assert.Equal("-Browse +Pick Pick:Hand Pick:Hand -Pick +Browse Browse:Hand Browse:Hand ", log);
        Assert.Same(browse, cards.CurrentInputMode);
        // Pushing the mode that is already current is expected to throw, and a scroller name that
        // does not exist returns null.
        Assert.Throws<UnityException>(() => cards.PushInputMode(browse));
        Assert.Null(cards.GetScroller("Discard"));
    }
}
