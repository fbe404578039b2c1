// The campaign's scenes, made by hand as the engine's scene files would hold them: the chapter
// choice, the mission briefing (a scene of its own), the gambit choice and the cutscene.
using UnityEngine;
using static MenuScenes;

public static class CampaignScenes
{
    /// <summary>
    /// Registers each builder under the scene name it builds.
    /// </summary>
    public static void Register()
    {
        EngineHost.Scenes["SelectChapterScreen"] = SelectChapter;
        EngineHost.Scenes["MissionIntroScreen"] = MissionIntro;
        EngineHost.Scenes["SelectGambitScreen"] = SelectGambit;
        EngineHost.Scenes["Cutscene"] = Cutscene;
    }

    /// <summary>
    /// Unlike Root, this leaves the object active. Its children still stay asleep while their scene
    /// root is inactive.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// All labels share x 0.2, width 0.6 and height 0.06; only the vertical position varies.
    /// </summary>
    static GuiLabel Label(Transform parent, string name, float y) => Widget<GuiLabel>(parent, name, 0.2f, y, 0.6f, 0.06f);

    // Each scene is built inactive and switched on once its fields are set, as a loaded scene is.
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static void SelectChapter()
    {
        var go = Root("SelectChapterScreen");
        go.AddComponent<SelectChapterScreen>();
        Label(go.transform, "Title", 0.1f).text = "Campaign";
        // The chapter buttons differ only in caption, argument and height, set 0.08 apart.
        Button(go.transform, "Chapter One", go, "LoadChapter", "chapterone", 0.2f);
        Button(go.transform, "Chapter Three", go, "LoadChapter", "chapterthree", 0.28f);
        Button(go.transform, "Chapter Four", go, "LoadChapter", "chapterfour", 0.36f);
        Button(go.transform, "Back", go, "GoBack", null, 0.5f);
        go.SetActive(true);
    }

    /// <summary>
    /// Fills a mission-intro page with one side's view: labels, an avatar, four card slots, a More
    /// Cards button and a zoom card. MissionIntro uses it for the player page and for the AI page.
    /// </summary>
    static MissionIntroPlayerScreen PlayerScreen(GuiElement page)
    {
        var t = page.transform;
        var screen = page.gameObject.AddComponent<MissionIntroPlayerScreen>();
        screen.authLabel = Label(t, "Authority", 0.3f);
        screen.headerLabel = Label(t, "DeckHeader", 0.35f);
        screen.playerNameLabel = Label(t, "PlayerName", 0.4f);
        screen.avatarImage = Widget<GuiImage>(t, "Avatar", 0.05f, 0.3f, 0.1f, 0.1f);
        screen.cardObjects = new GameObject[4];
        // Slots step 0.2 across from x 0.1, so with width 0.15 the four faces at 0.1, 0.3, 0.5 and
        // 0.7 leave gaps of 0.05.
        for (int i = 0; i < screen.cardObjects.Length; i++)
        {
            var slot = Make("CardSlot" + i, t);
            var face = Widget<GuiLabel>(slot.transform, "Card", 0.1f + 0.2f * i, 0.5f, 0.15f, 0.2f);
            // Each face is a label with a GuiImage added to the same object.
            face.gameObject.AddComponent<GuiImage>();
            screen.cardObjects[i] = slot;
        }
        screen.scrollerButton = Button(t, "More Cards", page.gameObject, "NextPage", null, 0.75f);
        var zoom = Make("ZoomCard", t).AddComponent<MissionIntroZoomCardScript>();
        zoom.cardImage = Widget<GuiImage>(zoom.transform, "ZoomImage", 0.3f, 0.2f, 0.4f, 0.6f);
        zoom.cancelPlane = Button(zoom.transform, "Close Card", zoom.gameObject, "DismissZoom", null, 0.85f);
        screen.zoomCard = zoom;
        return screen;
    }

    static void MissionIntro()
    {
        // The backdrop is made outside the scene root and is active at once. It is tagged Backdrop
        // and held by no field here.
        var backdrop = Make("Backdrop");
        backdrop.tag = "Backdrop";
        backdrop.AddComponent<GuiImage>();

        var go = Root("MissionIntroScreen");
        var t = go.transform;
        var s = go.AddComponent<MissionIntroScreen2>();
        s.buttonInfo = new MissionButtonInfo[8];
        // Buttons m1 to m8 each get their own new 2 by 2 textures for the normal and locked looks.
        for (int i = 0; i < s.buttonInfo.Length; i++)
            s.buttonInfo[i] = new MissionButtonInfo { buttonName = "m" + (i + 1), normalTexture = new Texture2D(2, 2), lockedTexture = new Texture2D(2, 2) };
        s.missionButtonPrefab = EngineHost.Prefab("MissionButton", typeof(GuiImage), typeof(GuiButton), typeof(MissionButtonScript));
        s.missionButtonRow = Widget<GuiElement>(t, "MissionButtons", 0.1f, 0.05f, 0.8f, 0.06f);
        s.chatperTitleLabel = Label(t, "ChapterTitle", 0.0f);
        s.difficultyButton = Widget<GuiButton>(t, "Difficulty", 0.8f, 0.0f, 0.15f, 0.05f);
        s.difficultyButton.target = go;
        s.difficultyButton.targetMessage = "ToggleDifficulty";
        s.normalModeText = "Normal";
        s.hardModeText = "Hard";
        s.subheadText = Label(t, "SubHead", 0.12f);
        // Only the subhead is listed among the colored elements.
        s.coloredElements = new GuiElement[] { s.subheadText };

        s.mainBox = Widget<GuiElement>(t, "MainBox", 0, 0.15f, 1, 0.85f);
        var box = s.mainBox.transform;
        s.headerLabel = Label(box, "Header", 0.0f);
        s.header2Label = Label(box, "Header2", 0.05f);
        s.screen2SubHeader = Label(box, "SubHeader2", 0.1f);
        s.synopsisLabel = Label(box, "Synopsis", 0.15f);
        s.aiLabel = Label(box, "Opponent", 0.2f);
        // All five pages share one rect inside the main box. In order they hold the story, the
        // rules, the player's side, the AI's side and the achievements.
        s.pages = new GuiElement[5];
        for (int i = 0; i < s.pages.Length; i++)
            s.pages[i] = Widget<GuiElement>(box, "Page" + i, 0, 0.25f, 1, 0.55f);
        s.storyLabel = Label(s.pages[0].transform, "Story", 0.1f);
        s.rulesLabel = Label(s.pages[1].transform, "Rules", 0.1f);
        s.rulesScroller = Button(s.pages[1].transform, "More Rules", go, "NextRules", null, 0.8f);
        s.playerScreen = PlayerScreen(s.pages[2]);
        s.aiScreen = PlayerScreen(s.pages[3]);
        s.achievementsHeader = Label(s.pages[4].transform, "AchievementsHeader", 0.1f);
        s.achievementLines = new AchievementLine[3];
        // Achievement lines sit at y 0.2, 0.3 and 0.4, each with a star label filling the right
        // tenth of its line.
        for (int i = 0; i < 3; i++)
        {
            var line = Label(s.pages[4].transform, "Achievement" + i, 0.2f + 0.1f * i);
            var star = Widget<GuiLabel>(line.transform, "Star", 0.9f, 0, 0.1f, 1);
            star.text = "*";
            s.achievementLines[i] = new AchievementLine { label = line, star = star.gameObject };
        }
        // Next and Previous are stored as their GameObjects, while Accept is stored as the button
        // itself.
        s.nextButton = Button(box, "Next", go, "NextPage", null, 0.85f).gameObject;
        s.prevButton = Button(box, "Previous", go, "PrevPage", null, 0.92f).gameObject;
        s.acceptButton = Button(box, "Accept Mission", go, "AcceptMission", null, 0.78f);
        s.lockIcon = Widget<GuiImage>(box, "Lock", 0.45f, 0.7f, 0.1f, 0.05f);
        s.lockLabel = Label(box, "LockLabel", 0.72f);
        Button(t, "Back", go, "GoBack", null, 0.95f);
        // The narrator audio source lives on the screen object.
        s.narratorAudio = go.AddComponent<AudioSource>();
        go.SetActive(true);
    }

    static void SelectGambit()
    {
        var go = Root("SelectGambitScreen");
        var t = go.transform;
        var s = go.AddComponent<SelectGambitScript>();
        Label(t, "Title", 0.05f).text = "Choose your gambits";
        // Nine gambit cards step 0.1 across from x 0.05 with width 0.09, so the last one spans
        // 0.85 to 0.94.
        s.cards = new GambitCard[9];
        for (int i = 0; i < s.cards.Length; i++)
        {
            var card = Widget<GambitCard>(t, "Gambit" + i, 0.05f + 0.1f * i, 0.2f, 0.09f, 0.3f);
            // Within a card, the picture takes the top 80%, the name the next 10% and the chosen
            // mark the last 10%.
            card.EnabledTexture = Widget<GuiImage>(card.transform, "Picture", 0, 0, 1, 0.8f);
            card.cardName = Widget<GuiLabel>(card.transform, "Name", 0, 0.8f, 1, 0.1f);
            card.highlightTexture = Widget<GuiImage>(card.transform, "Chosen", 0, 0.9f, 1, 0.1f);
            card.selectGambitScript = s;
            // A uGUI Button on each card toggles that card's gambit when clicked.
            card.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(card.ToggleGambit);
            s.cards[i] = card;
        }
        var zoomed = Make("ZoomedCard", t).AddComponent<SelectGambitZoomedCard>();
        zoomed.panel = Make("ZoomPanel", zoomed.transform);
        zoomed.image = Widget<GuiImage>(zoomed.panel.transform, "ZoomPicture", 0.3f, 0.2f, 0.4f, 0.5f);
        zoomed.label = Label(zoomed.panel.transform, "ZoomLabel", 0.75f);
        Button(zoomed.panel.transform, "Close", zoomed.gameObject, "Close", null, 0.82f);
        // The zoom panel starts hidden. The Close button inside it targets the zoomed-card object.
        zoomed.panel.SetActive(false);
        Button(t, "Start Mission", go, "StartMission", null, 0.6f);
        Button(t, "Back", go, "GoBack", null, 0.7f);
        go.SetActive(true);
    }

    static void Cutscene()
    {
        var go = Root("Cutscene");
        var t = go.transform;
        var c = go.AddComponent<CutsceneScript>();
        c.headerLabel = Label(t, "Header", 0.05f);
        c.synopsisLabel = Label(t, "Synopsis", 0.2f);
        // Story and synopsis share the same spot, and the story starts with a clear color.
        c.storyLabel = Label(t, "Story", 0.2f);
        c.storyLabel.GuiColor = Color.clear;
        c.bkgImage = Make("Background", t).AddComponent<GuiBackgroundImage>();
        c.transitionPrefab = EngineHost.Prefab("Transition", typeof(SMTransition));
        Button(t, "Read Story", go, "OnReadStoryClick", null, 0.7f);
        Button(t, "Begin", go, "OnBeginClick", null, 0.78f);
        Button(t, "Back", go, "OnBackClick", null, 0.86f);
        go.SetActive(true);
    }
}
