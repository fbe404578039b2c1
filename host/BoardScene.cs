// The board scene ("gameboard"): what the engine's scene file would hold, made by hand. Each
// object is built inactive and switched on once its fields are set, as a loaded scene would be.
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;

public static class BoardScene
{
    /// <summary>
    /// Creates a GameObject that is inactive from the start, parents it without keeping its world
    /// position, and adds the given components. Because the object is inactive, the components'
    /// Awake and OnEnable wait until the caller has filled their fields and activates it.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params System.Type[] types)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Makes a bare, active object that carries only a name and a world position.
    /// </summary>
    static void Place(string name, float x, float y, float z) => new GameObject(name).transform.position = new Vector3(x, y, z);

    /// <summary>
    /// Adds a GUI widget of type T, with its location rect, to a new inactive object. The caller
    /// must activate it, either directly or through a loop over its parent's children.
    /// </summary>
    static T Widget<T>(string name, Transform parent, Rect location) where T : GuiElement
    {
        var go = Make(name, parent);
        var w = go.AddComponent<T>();
        w.location = location;
        return w;
    }

    /// <summary>
    /// The MeshRenderer goes on before the TextMesh. The counter is activated at once, unlike the
    /// objects the other helpers make.
    /// </summary>
    static TextMesh Counter(string name, Transform parent)
    {
        var go = Make(name, parent, typeof(MeshRenderer));
        var tm = go.AddComponent<TextMesh>();
        go.SetActive(true);
        return tm;
    }

    public static void Build()
    {
        // The camera gets the MainCamera tag so that Camera.main finds it, and it carries
        // CameraScript for shakes.
        var cam = Make("Main Camera", null, typeof(Camera), typeof(CameraScript));
        cam.tag = "MainCamera";
        cam.SetActive(true);

        // The places that cards move to.
        Place("deck0", -7, 0, -3); Place("deck1", -7, 0, 3);
        Place("discard0", 7, 0, -3); Place("discard1", 7, 0, 3);
        Place("mainDeck0", -9, 0, 0); Place("explorer0", -7, 0, 0);
        Place("drawLoc0", -5, 1, -4); Place("drawLoc1", -5, 1, 4);
        Place("hover", 0, 2, -1); Place("eventLoc", 0, 3, 0); Place("ZoomDiscard0", -4, 3, 2);
        // Four rows of five slots at x = -3 + 1.5i run from -3 to 3; for example, center2 lands at
        // x 0. The hand and played rows sit on the negative-z side and opphand on the positive
        // side.
        for (int i = 0; i < 5; i++)
        {
            Place("center" + i, -3 + 1.5f * i, 0, 0);
            Place("hand" + i, -3 + 1.5f * i, 0, -5);
            Place("played" + i, -3 + 1.5f * i, 0, -2.5f);
            Place("opphand" + i, -3 + 1.5f * i, 0, 5);
        }
        // Three local base slots run from x 4 to 7, and four opposing ones from 3 to 7.5, on
        // either side of the center row.
        for (int i = 0; i < 3; i++) Place("base" + i, 4 + 1.5f * i, 0, -2.5f);
        for (int i = 0; i < 4; i++) Place("oppbase" + i, 3 + 1.5f * i, 0, 2.5f);

        // AppUi stays inactive until near the end of Build, so it wakes only after every field
        // below has been set.
        var uiGo = Make("AppUi");
        var ui = uiGo.AddComponent<AppUi>();
        ui.cardFab = EngineHost.Prefab("Card", typeof(CardScript), typeof(BoxCollider));
        ui.endGameWinPrefab = EngineHost.Prefab("EndGameWin");

        // Each scroller gets its ui link before it is activated.
        ScrollerManager Scroller(string name)
        {
            var s = Make(name, null, typeof(ScrollerManager)).GetComponent<ScrollerManager>();
            s.ui = ui;
            s.gameObject.SetActive(true);
            return s;
        }
        ui.handScroller = Scroller("HandScroller");
        ui.oppHandScroller = Scroller("OppHandScroller");
        ui.playedScroller = Scroller("PlayedScroller");
        ui.baseScroller = Scroller("BaseScroller");
        ui.oppBaseScroller = Scroller("OppBaseScroller");

        PlayerClick Player(string name)
        {
            var go = Make(name, null, typeof(BoxCollider), typeof(PlayerClick));
            go.SetActive(true);
            return go.GetComponent<PlayerClick>();
        }
        ui.LocalPlayerScript = Player("LocalPlayer");
        ui.OppPlayerScript = Player("OppPlayer");

        // The discard plane's two scroll buttons are its children and carry the Scroller tag. Its
        // label is activated separately because Widget leaves it off.
        var discard = Make("DiscardPlane", null, typeof(MeshRenderer), typeof(BoxCollider));
        var dp = discard.AddComponent<DiscardPlane>();
        dp.Ui = ui;
        ButtonScript ScrollButton(string name)
        {
            var go = Make(name, discard.transform, typeof(BoxCollider), typeof(ButtonScript));
            go.tag = "Scroller";
            go.SetActive(true);
            return go.GetComponent<ButtonScript>();
        }
        dp.UpScroller = ScrollButton("DiscardUp");
        dp.DownScroller = ScrollButton("DiscardDown");
        dp.Label = Widget<GuiLabel>("DiscardLabel", discard.transform, new Rect(0.3f, 0.05f, 0.4f, 0.05f));
        dp.Label.gameObject.SetActive(true);
        ui.discardPlane = dp;
        discard.SetActive(true);

        // Both flash components sit on one object: defFlash and msgFlash are two separate
        // ScoreFlash instances.
        var flash = Make("ScoreFlash");
        ui.defFlash = flash.AddComponent<ScoreFlash>();
        ui.msgFlash = flash.AddComponent<ScoreFlash>();
        flash.SetActive(true);

        var trade = Make("TradeIcon");
        ui.tradeCounter = Counter("TradeCounter", trade.transform);
        trade.SetActive(true);
        var combat = Make("CombatIcon");
        ui.combatCounter = Counter("CombatCounter", combat.transform);
        combat.SetActive(true);
        // The deck counters have no icon parent.
        ui.deck0Count = Counter("Deck0Count", null);
        ui.deck1Count = Counter("Deck1Count", null);

        // The Play All button's target is the AppUi object.
        ui.PlayAllBtn = Widget<GuiButton>("PlayAllBtn", null, new Rect(0.85f, 0.85f, 0.13f, 0.08f));
        ui.PlayAllBtn.target = uiGo;
        ui.PlayAllBtn.gameObject.SetActive(true);

        ui.cardMenuSystem = Make("CardMenuSystem", null, typeof(CardMenuSystem)).GetComponent<CardMenuSystem>();
        ui.cardMenuSystem.gameObject.SetActive(true);
        ui.dcIndicator = Make("DcIndicator", null, typeof(DcIndicatorScript)).GetComponent<DcIndicatorScript>();
        ui.dcIndicator.gameObject.SetActive(true);
        ui.achievementButton = Make("AchievementButton", null, typeof(BoxCollider), typeof(AchievementButton)).GetComponent<AchievementButton>();
        ui.achievementButton.gameObject.SetActive(true);

        // The game menu (Escape): objective, turn, expansions, concede and the game log.
        var menuGo = Make("GameMenu");
        var menu = menuGo.AddComponent<GameMenu>();
        menu.Ui = ui;
        menu.UiParent = Widget<GuiElement>("GameMenuPanel", menuGo.transform, new Rect(0.25f, 0.2f, 0.5f, 0.6f));
        var panel = menu.UiParent.transform;
        menu.TurnLabel = Widget<GuiLabel>("TurnLabel", panel, new Rect(0.3f, 0.22f, 0.4f, 0.05f));
        menu.MainLabel = Widget<GuiLabel>("MainLabel", panel, new Rect(0.3f, 0.3f, 0.4f, 0.1f));
        menu.OnlineLabel = Widget<GuiLabel>("OnlineLabel", panel, new Rect(0.3f, 0.42f, 0.4f, 0.05f));
        var exp = Make("MenuExpansions", panel);
        menu.expansions = exp.AddComponent<SelectedExpansionsScript2>();
        menu.concedeButton = Widget<GuiButton>("ConcedeButton", panel, new Rect(0.3f, 0.6f, 0.18f, 0.06f));
        menu.concedeButton.text = "Concede";
        menu.concedeButton.target = uiGo;
        menu.concedeButton.targetMessage = "Concede";
        // One new skin is shared by AppUi and the game log.
        var skin = ScriptableObject.CreateInstance<GUISkin>();
        ui.guiSkin = skin;
        // The log has no parent and a clear GuiColor. Its button on the menu panel is given both
        // the log and the menu.
        var log = Widget<GameLogScript>("GameLog", null, new Rect(0.05f, 0.1f, 0.3f, 0.6f));
        log.skin = skin;
        log.GuiColor = Color.clear;
        var logBtn = Widget<GameLogScriptButton>("GameLogButton", panel, new Rect(0.52f, 0.6f, 0.18f, 0.06f));
        logBtn.text = "Game Log";
        logBtn.targetLog = log;
        logBtn.menu = menu;
        // Only the panel's children are switched on here. The panel itself ends inactive when
        // Build closes, so the menu stays hidden while its contents are ready.
        foreach (Transform t in panel) t.gameObject.SetActive(true);
        menuGo.SetActive(true);
        log.gameObject.SetActive(true);
        ui.gameMenu = menu;

        Make("AchievementPanel", null, typeof(AchievementPanel)).SetActive(true);
        // The card won in a mission, shown after its stars; OK goes back to the menu.
        var endGame = Make("EndGameScreen");
        var endScreen = endGame.AddComponent<EndGameScreen>();
        endScreen.wonCard = Widget<GuiImage>("WonCard", endGame.transform, new Rect(0.4f, 0.2f, 0.2f, 0.4f));
        endScreen.rewardsLabel = Widget<GuiLabel>("Rewards", endGame.transform, new Rect(0.3f, 0.65f, 0.4f, 0.05f));
        // The OK button is a uGUI Button. Its click sends the Ok message to the end-game object,
        // which reaches EndGameScreen there.
        var endOk = Make("EndGameOk", endGame.transform, typeof(UnityEngine.UI.Button), typeof(Text));
        endOk.GetComponent<Text>().text = "OK";
        endOk.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => endGame.SendMessage("Ok"));
        foreach (Transform child in endGame.transform) child.gameObject.SetActive(true);
        endGame.SetActive(true);
        Make("GameboardTimeTracker", null, typeof(GameboardTimeTracker)).SetActive(true);
        Make("GameAI", null, typeof(GameAI)).SetActive(true);
        Make("SoundManager", null, typeof(SoundManager)).SetActive(true);
        var deckBottom = Make("DeckBottom", null, typeof(BoxCollider));
        deckBottom.AddComponent<DeckBottomScript>().ui = ui;
        deckBottom.SetActive(true);

        // The debug console (BackQuote): its lines go to the board's console commands.
        var consoleGo = Make("Console");
        var console = consoleGo.AddComponent<Console>();
        var canvas = Make("ConsoleCanvas", consoleGo.transform);
        console.inputKey = KeyCode.BackQuote;
        console.canvasRoot = canvas;
        console.text = canvas.AddComponent<Text>();
        console.input = canvas.AddComponent<InputField>();
        console.scrollRect = canvas.AddComponent<ScrollRect>();
        // Lines typed in the console reach AppUi.ConsoleInput through ConsoleInput's onInput
        // event.
        consoleGo.AddComponent<ConsoleInput>().onInput.AddListener(ui.ConsoleInput);
        consoleGo.SetActive(true);

        // The tint test buttons, on a card of their own.
        var testGui = Make("TestGui", null, typeof(TestGuiScript));
        var testCard = Make("TestCard", null, typeof(CardScript));
        testCard.SetActive(true);
        testGui.GetComponent<TestGuiScript>().card = testCard.GetComponent<CardScript>();
        testGui.SetActive(true);

        // AppUi is activated last, after the scroller, menu, end-game and console objects exist.
        uiGo.SetActive(true);
        panel.gameObject.SetActive(false);
    }
}
