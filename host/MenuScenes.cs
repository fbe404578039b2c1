// The menu scenes, made by hand as the engine's scene files would hold them: the first scene that
// loads the bundles, the main menu, and the screens that GuiNavManager loads on top of it (each a
// scene of its own, named after the screen).
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;

public static class MenuScenes
{
    /// <summary>
    /// Each key is a scene name that the menus pass as the LoadMenu parameter, so a button's
    /// targetParam must match a key registered here or in the other scene classes. The indexer
    /// overwrites instead of throwing, so calling Register twice just rewrites the same entries,
    /// and a later class that reuses a key replaces the earlier builder.
    /// </summary>
    public static void Register()
    {
        EngineHost.Scenes["LoadBundle"] = LoadBundle;
        EngineHost.Scenes["MainMenu"] = MainMenu;
        EngineHost.Scenes["SelectAiDifficultyScreen"] = SelectAiDifficulty;
        EngineHost.Scenes["PassAndPlayScreen"] = PassAndPlay;
        EngineHost.Scenes["SettingsScreen"] = Settings;
        EngineHost.Scenes["CreateAccountScreen"] = CreateAccount;
        CampaignScenes.Register();
        OnlineScenes.Register();
        StoreScenes.Register();
        LibraryScenes.Register();
    }

    /// <summary>
    /// Objects start inactive so that every component added afterwards has its fields wired before
    /// Unity wakes it, and callers activate the object last. Passing false to SetParent keeps the
    /// local transform as set, instead of adjusting it to hold the world position.
    /// </summary>
    internal static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    // A widget under a screen, at a place given in fractions of its parent.
    internal static T Widget<T>(Transform parent, string name, float x, float y, float w, float h) where T : GuiElement
    {
        // The widget is activated at once. Under a screen that is still inactive, though, it stays
        // inactive in the hierarchy until the screen root is activated, so its component does not
        // wake before the screen's fields are wired.
        var go = Make(name, parent);
        var widget = go.AddComponent<T>();
        widget.location = new Rect(x, y, w, h);
        go.SetActive(true);
        return widget;
    }

    /// <summary>
    /// Every button sits at x 0.35 with width 0.3, spanning 0.35 to 0.65, and only y varies. The
    /// caption doubles as the object name. Target, message and param are stored for the GuiButton,
    /// and param is null for buttons that need none.
    /// </summary>
    internal static GuiButton Button(Transform parent, string text, GameObject target, string message, string param, float y)
    {
        var b = Widget<GuiButton>(parent, text, 0.35f, y, 0.3f, 0.06f);
        b.text = text;
        b.target = target;
        b.targetMessage = message;
        b.targetParam = param;
        return b;
    }

    /// <summary>
    /// Labels span x 0.2 to 0.8 and are all named Label, so they cannot be told apart by name.
    /// Screens that fill a label later keep the returned reference instead.
    /// </summary>
    internal static GuiLabel Label(Transform parent, string text, float y)
    {
        var l = Widget<GuiLabel>(parent, "Label", 0.2f, y, 0.6f, 0.06f);
        l.text = text;
        return l;
    }

    // A uGUI control with a caption, which the host clicks by that caption.
    internal static T Control<T>(Transform parent, string caption) where T : Selectable
    {
        var go = Make(caption, parent);
        var c = go.AddComponent<T>();
        // The caption lives in a Text on the same object as the control, and the object is named
        // after it as well.
        go.AddComponent<Text>().text = caption;
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Only the root and its one screen component are made here. The caller fetches that component
    /// with GetComponent, wires its fields and sets the root active last.
    /// </summary>
    internal static GameObject Screen<T>(string name) where T : StartMenuScreen
    {
        var go = Make(name);
        go.AddComponent<T>();
        return go;
    }

    static void LoadBundle()
    {
        // The bundle loader is added before the screen component. Both stay asleep until the root
        // is activated at the end, after the progress label has been assigned.
        var go = Make("LoadBundleScreen");
        go.AddComponent<BundleLoader>();
        var screen = go.AddComponent<LoadBundleScreen>();
        screen.LoadingText = "Loading";
        screen.mProgressLabel = Label(go.transform, "", 0.5f);
        // These helper objects have no parent, so each is a root of its own and wakes as soon as
        // it is activated, ahead of the loading screen.
        var fps = Make("SetFrameRate");
        fps.AddComponent<SetFrameRate>().targetFrameRate = 60;
        fps.SetActive(true);
        // Without a slider, it applies the stored volume at start.
        Make("Volume").AddComponent<VolumeScript>().gameObject.SetActive(true);
        // Telemetry is started before the loading screen wakes.
        StoreScenes.StartTelemetry();
        go.SetActive(true);
    }

    static void MainMenu()
    {
        // The buttons below send either LoadMenu with a registered scene name or LoadLevel with a
        // level path, in both cases to the menu root itself. On screen the order follows y, not
        // statement order, so Settings at 0.44 sits above Notifications at 0.48.
        var menu = Screen<StartMenuScreen>("MainMenu");
        var t = menu.transform;
        Label(t, "Main Menu", 0.1f);
        Button(t, "Campaign", menu, "LoadMenu", "SelectChapterScreen", 0.16f);
        Button(t, "Tutorial", menu, "LoadLevel", "levels/tutorial1", 0.2f);
        Button(t, "Play vs Computer", menu, "LoadMenu", "SelectAiDifficultyScreen", 0.24f);
        Button(t, "Pass and Play", menu, "LoadMenu", "PassAndPlayScreen", 0.28f);
        Button(t, "Play Online", menu, "LoadMenu", "OnlineLoginScreen", 0.32f);
        Button(t, "Create Account", menu, "LoadMenu", "CreateAccountScreen", 0.36f);
        Button(t, "Steam", menu, "LoadMenu", "SteamMenu", 0.4f);
        Button(t, "Notifications", menu, "LoadMenu", "PushNotifSettingsScreen", 0.48f);
        Button(t, "Settings", menu, "LoadMenu", "SettingsScreen", 0.44f);

        // The quit box is a separate root, not placed under the menu. Its panel is never activated
        // here, so the question and its two buttons start hidden. Stay goes through the GuiButton
        // message Hide, while Leave is a uGUI button that calls Application.Quit directly.
        var quit = Make("QuitConfirmation");
        var panel = Make("QuitPanel", quit.transform);
        quit.AddComponent<QuitConfirmation>().panel = panel;
        Button(t, "Quit", quit, "Show", null, 0.52f);
        Label(panel.transform, "Quit the game?", 0.6f);
        Button(panel.transform, "Stay", quit, "Hide", null, 0.68f);
        Control<UnityEngine.UI.Button>(panel.transform, "Leave").onClick.AddListener(Application.Quit);
        quit.SetActive(true);

        // The Pause and Paused buttons both send to the Pauser root. The Paused one is handed to
        // the Pauser component, which is added after both buttons exist, so its field is set
        // before the root is activated.
        var pauser = Make("Pauser");
        Button(pauser.transform, "Pause", pauser, "StartPause", null, 0.84f);
        var paused = Button(pauser.transform, "Paused", pauser, "EndPause", null, 0.9f);
        pauser.AddComponent<Pauser>().pauseButton = paused;
        pauser.SetActive(true);

        var fps = Make("FpsCounter");
        // The Text is added to the same object and passed straight to the counter.
        fps.AddComponent<FpsCounter>().text = fps.AddComponent<Text>();
        fps.SetActive(true);
        // The store parts are added under the menu while it is still inactive, so they wake
        // together with it.
        StoreScenes.MainMenuParts(menu);
        menu.SetActive(true);
    }

    /// <summary>
    /// Builds one row of six toggles at height y under a shared root and assigns each toggle to its
    /// field. The local Toggle places toggle i at x = 0.05 + 0.15i with width 0.14, which leaves
    /// 0.01 between neighbours. For example, i = 5 gives x 0.80, ending at 0.94.
    /// </summary>
    internal static SelectedExpansionsScript2 Expansions(Transform parent, float y)
    {
        var go = Make("Expansions", parent);
        var exp = go.AddComponent<SelectedExpansionsScript2>();
        ExpansionToggleButton Toggle(string text, int i)
        {
            var b = Widget<ExpansionToggleButton>(go.transform, text, 0.05f + 0.15f * i, y, 0.14f, 0.05f);
            b.text = text;
            return b;
        }
        exp.gambitCardsToggle = Toggle("Gambits", 0);
        exp.gambitShipsToggle = Toggle("Gambit Ships", 1);
        exp.crisisBasesAndShipsToggle = Toggle("Bases and Battleships", 2);
        exp.crisisEventsToggle = Toggle("Events", 3);
        exp.crisisHeroesToggle = Toggle("Heroes", 4);
        exp.crisisFleetsToggle = Toggle("Fleets and Fortresses", 5);
        go.SetActive(true);
        return exp;
    }

    static void SelectAiDifficulty()
    {
        var go = Screen<SelectAiDifficultyScreen>("SelectAiDifficultyScreen");
        var screen = go.GetComponent<SelectAiDifficultyScreen>();
        var t = go.transform;
        Label(t, "Choose your opponent", 0.1f);
        // The local Level builds toggle buttons that send their message, with no parameter, to the
        // screen root. The three are then handed to the screen as easyBtn, medBtn and hardBtn.
        GuiToggleButton Level(string text, string message, float y)
        {
            var b = Widget<GuiToggleButton>(t, text, 0.35f, y, 0.3f, 0.06f);
            b.text = text;
            b.target = go;
            b.targetMessage = message;
            return b;
        }
        screen.easyBtn = Level("Easy", "EasyClick", 0.2f);
        screen.medBtn = Level("Medium", "MedClick", 0.28f);
        screen.hardBtn = Level("Hard", "HardClick", 0.36f);
        // The expansion row is placed between the difficulty buttons and Start.
        screen.expansions = Expansions(t, 0.46f);
        Button(t, "Start", go, "StartGame", null, 0.6f);
        Button(t, "Back", go, "GoBack", null, 0.7f);
        go.SetActive(true);
    }

    static void PassAndPlay()
    {
        var go = Screen<PassAndPlayScreen>("PassAndPlayScreen");
        var screen = go.GetComponent<PassAndPlayScreen>();
        var t = go.transform;
        Label(t, "Players", 0.1f);
        screen.p1 = Widget<GuiTextField>(t, "Player1", 0.3f, 0.18f, 0.4f, 0.06f);
        // PrefName gives each name field its own stored key, one per player.
        screen.p1.PrefName = "passandplay.player1";
        screen.p2 = Widget<GuiTextField>(t, "Player2", 0.3f, 0.26f, 0.4f, 0.06f);
        screen.p2.PrefName = "passandplay.player2";
        Button(t, "Swap", go, "Swap", null, 0.34f);
        screen.expansions = Expansions(t, 0.44f);
        Button(t, "Start", go, "StartGame", null, 0.54f);
        screen.resumeBtn = Button(t, "Resume", go, "ResumeGame", null, 0.62f);
        Button(t, "Back", go, "GoBack", null, 0.7f);
        // The warning box is never activated here, so its label and OK button start hidden. The
        // screen keeps the box as warningBox.
        var warning = Make("WarningBox", t);
        Label(warning.transform, "Enter two different player names.", 0.8f);
        Button(warning.transform, "OK", go, "WarningOk", null, 0.88f);
        screen.warningBox = warning;
        go.SetActive(true);
    }

    static void Settings()
    {
        var go = Screen<StartMenuScreen>("SettingsScreen");
        var t = go.transform;
        Label(t, "Settings", 0.1f);

        // Unlike the first scene's VolumeScript, this one has a slider, and the slider's change
        // event is wired to OnVolumeSliderChange.
        var volume = go.AddComponent<VolumeScript>();
        volume.volumeSlider = Control<Slider>(t, "Volume");
        volume.volumeSlider.onValueChanged.AddListener(volume.OnVolumeSliderChange);

        var music = Make("MusicManager", t);
        var mm = music.AddComponent<MusicManager>();
        mm.source = music.AddComponent<AudioSource>();
        mm.mixer = new UnityEngine.Audio.AudioMixer();
        music.SetActive(true);
        var musicToggle = Control<Toggle>(t, "Music");
        var sfxToggle = Control<Toggle>(t, "Sound Effects");
        // The toggles take their starting values from the manager before any listeners are
        // attached, so setting isOn does not write the same value back through a listener.
        musicToggle.isOn = mm.MusicOn;
        sfxToggle.isOn = mm.SfxOn;
        musicToggle.onValueChanged.AddListener(v => mm.MusicOn = v);
        sfxToggle.onValueChanged.AddListener(v => mm.SfxOn = v);
        // One clip named click is shared by the MusicHelper and QualeniaSound buttons.
        var clip = new AudioClip { name = "click" };
        var helper = music.AddComponent<MusicHelper>();
        helper.clip = clip;
        Control<UnityEngine.UI.Button>(t, "Play Music").onClick.AddListener(helper.Play);
        var sound = music.AddComponent<QualeniaSound>();
        sound.clip = clip;
        Control<UnityEngine.UI.Button>(t, "Play Sound").onClick.AddListener(sound.Play);

        var graphics = Make("Graphics", t);
        var gss = graphics.AddComponent<GraphicsSettingsScript>();
        gss.fullScreenToggle = Control<Toggle>(graphics.transform, "Full Screen");
        // The scroller, its ToggleGroup and its ScrollRect all sit on the Graphics object. The
        // ScrollRect's content is the Qualities child, and the template item's SelectScrollBoxItem
        // is pointed at the Toggle and Text on its own object.
        var qualities = gss.qualityScroller = graphics.AddComponent<SelectScrollBox>();
        qualities.toggleGroup = graphics.AddComponent<ToggleGroup>();
        qualities.scrollRect = graphics.AddComponent<ScrollRect>();
        var list = Make("Qualities", graphics.transform);
        qualities.scrollRect.content = list.AddComponent<RectTransform>();
        list.SetActive(true);
        var item = EngineHost.Prefab("Quality", typeof(SelectScrollBoxItem), typeof(Toggle), typeof(Text));
        item.GetComponent<SelectScrollBoxItem>().text = item.GetComponent<Text>();
        item.GetComponent<SelectScrollBoxItem>().toggle = item.GetComponent<Toggle>();
        qualities.itemPrefab = item.GetComponent<SelectScrollBoxItem>();
        Control<UnityEngine.UI.Button>(graphics.transform, "Apply").onClick.AddListener(gss.Apply);
        graphics.SetActive(true);

        Button(t, "Back", go, "GoBack", null, 0.8f);
        go.SetActive(true);
    }

    static void CreateAccount()
    {
        var go = Screen<StartMenuScreen>("CreateAccountScreen");
        // The EULA popup sits on the screen root and gets a blank skin and a rect covering 0.1 to
        // 0.9 on both axes.
        var eula = go.AddComponent<EULAPopupGUIManager>();
        eula.skin = ScriptableObject.CreateInstance<GUISkin>();
        eula.location = new Rect(0.1f, 0.1f, 0.8f, 0.8f);
        // The form is a child that is never activated here, so it starts hidden and is handed to
        // the EULA popup at the end. Create sends PerformRegister to the form, where
        // CreateAccountScript lives, while Back goes to the screen root.
        var form = Make("AccountForm", go.transform);
        var account = form.AddComponent<CreateAccountScript>();
        var t = form.transform;
        Label(t, "Create an account", 0.1f);
        account.EmailField = Widget<GuiTextField>(t, "Email", 0.3f, 0.2f, 0.4f, 0.06f);
        account.ConfirmEmailField = Widget<GuiTextField>(t, "ConfirmEmail", 0.3f, 0.28f, 0.4f, 0.06f);
        account.PasswordField = Widget<GuiPasswordField>(t, "Password", 0.3f, 0.36f, 0.4f, 0.06f);
        account.NameField = Widget<GuiTextField>(t, "Name", 0.3f, 0.44f, 0.4f, 0.06f);
        Button(t, "Create", form, "PerformRegister", null, 0.54f);
        Button(t, "Back", go, "GoBack", null, 0.62f);
        eula.createAccoutForm = form;
        go.SetActive(true);
    }
}
