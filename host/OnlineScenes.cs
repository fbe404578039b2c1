// The online scenes, made by hand as the engine's scene files would hold them: the login, the
// account screens, the network progress screen, the lobby and the profile.
using UnityEngine;
using static MenuScenes;

public static class OnlineScenes
{
    /// <summary>
    /// Keys are the scene names that LoadMenu receives. Several screens here also target names that
    /// other classes register, such as CreateAccountScreen.
    /// </summary>
    public static void Register()
    {
        EngineHost.Scenes["PerformNetworkScreen"] = PerformNetwork;
        EngineHost.Scenes["OnlineLoginScreen"] = Login;
        EngineHost.Scenes["OnlineCodeValidationScreen"] = CodeValidation;
        EngineHost.Scenes["OnlineRegisterScreen"] = RegisterAccount;
        // The lobby is reached under both names: after the login, and from a turn notice.
        EngineHost.Scenes["OnlineMainScreen"] = () => Lobby("OnlineMainScreen");
        EngineHost.Scenes["OnlineMainMenu"] = () => Lobby("OnlineMainMenu");
        EngineHost.Scenes["OnlineChangePasswordScreen"] = ChangePassword;
        EngineHost.Scenes["UserProfileScreen"] = Profile;
        EngineHost.Scenes["OnlineStartGameMenu"] = StartGame;
        EngineHost.Scenes["OnlineStartChallengeScreen"] = Challenge;
        EngineHost.Scenes["LeaderboardScreen"] = Leaderboard;
    }

    /// <summary>
    /// Every text field sits at x 0.3 with width 0.4. The pref argument defaults to null: the
    /// password fields are built without one, while the login and challenge fields get fixed keys.
    /// </summary>
    static T Field<T>(Transform parent, string name, float y, string pref = null) where T : GuiTextField
    {
        var f = Widget<T>(parent, name, 0.3f, y, 0.4f, 0.06f);
        f.PrefName = pref;
        return f;
    }

    // One of a code's three fields of four letters.
    internal static GuiTextField CodeField(Transform t, int i)
    {
        // With i from 1 to 3, as both callers pass it, x = 0.1 + 0.27(i - 1) gives 0.10, 0.37 and
        // 0.64. Each field is 0.25 wide, so there is a gap of 0.02 and the last field ends at
        // 0.89. The expansion code screen reuses this, so a layout change here moves both screens.
        var f = Widget<GuiTextField>(t, "Code" + i, 0.1f + 0.27f * (i - 1), 0.2f, 0.25f, 0.06f);
        // controlName differs per index, from code1 to code3, and every field is limited to four
        // characters.
        f.controlName = "code" + i;
        f.MaxLength = 4;
        return f;
    }

    static void PerformNetwork()
    {
        // The header and text labels start empty and are handed to the script. Cancel sends GoBack
        // to the screen root.
        var go = Screen<PerformNetworkScript>("PerformNetworkScreen");
        var screen = go.GetComponent<PerformNetworkScript>();
        screen.headerLabel = Label(go.transform, "", 0.1f);
        screen.textLabel = Label(go.transform, "", 0.3f);
        screen.cancelBtn = Button(go.transform, "Cancel", go, "GoBack", null, 0.5f);
        go.SetActive(true);
    }

    static void Login()
    {
        var go = Screen<OnlineLoginScript>("OnlineLoginScreen");
        var screen = go.GetComponent<OnlineLoginScript>();
        var t = go.transform;
        Label(t, "Play Online", 0.1f);
        // Only the email field gets a stored key, online.login; the password field has none.
        screen.LoginField = Field<GuiTextField>(t, "Email", 0.2f, "online.login");
        screen.PasswordField = Field<GuiPasswordField>(t, "Password", 0.28f);
        Button(t, "Log In", go, "PerformLogin", null, 0.38f);
        // The script keeps Forgot Password and Get An Account as fields, while the other buttons
        // are wired only by message.
        screen.passwordButton = Button(t, "Forgot Password", go, "ForgotPassword", null, 0.46f);
        screen.getAcctBtn = Button(t, "Get An Account", go, "LoadMenu", "OnlineCodeValidationScreen", 0.54f);
        Button(t, "Create Account", go, "LoadMenu", "CreateAccountScreen", 0.62f);
        Button(t, "Buy Now", go, "BuyNow", null, 0.67f);
        Button(t, "Back", go, "GoBack", null, 0.72f);
        go.SetActive(true);
    }

    static void CodeValidation()
    {
        var go = Screen<OnlineCodeValidationScript>("OnlineCodeValidationScreen");
        var screen = go.GetComponent<OnlineCodeValidationScript>();
        var t = go.transform;
        Label(t, "Enter your registration code", 0.1f);
        screen.CodeField1 = CodeField(t, 1);
        screen.CodeField2 = CodeField(t, 2);
        screen.CodeField3 = CodeField(t, 3);
        Button(t, "Validate", go, "PerformValidation", null, 0.32f);
        Button(t, "Back", go, "GoBack", null, 0.42f);
        go.SetActive(true);
    }

    static void RegisterAccount()
    {
        var go = Screen<OnlineRegisterScript>("OnlineRegisterScreen");
        var screen = go.GetComponent<OnlineRegisterScript>();
        var t = go.transform;
        Label(t, "Register", 0.1f);
        // None of these fields gets a PrefName. Later sends its own message instead of GoBack.
        screen.EmailField = Field<GuiTextField>(t, "Email", 0.2f);
        screen.ConfirmEmailField = Field<GuiTextField>(t, "ConfirmEmail", 0.28f);
        screen.PasswordField = Field<GuiPasswordField>(t, "Password", 0.36f);
        screen.NameField = Field<GuiTextField>(t, "Name", 0.44f);
        Button(t, "Register", go, "PerformRegister", null, 0.54f);
        Button(t, "Later", go, "Later", null, 0.62f);
        go.SetActive(true);
    }

    static void Lobby(string name)
    {
        // The same layout is built under whichever name was requested, so the root is named after
        // the scene that loaded it.
        var go = Screen<OnlineMainScript>(name);
        var lobby = go.GetComponent<OnlineMainScript>();
        var t = go.transform;
        lobby.headerLabel = Label(t, "Your Games", 0.05f);
        lobby.profileBtn = Button(t, "Profile", go, "LoadMenu", "UserProfileScreen", 0.12f);
        lobby.waitLabel = Label(t, "", 0.2f);
        // Four game rows, named Game1 to Game4, sit at y = 0.2 + 0.07i: 0.20, 0.27, 0.34 and 0.41.
        // Changing the array length adds rows without moving the buttons below, which start at
        // 0.5.
        lobby.rows = new LobbyButton[4];
        for (int i = 0; i < lobby.rows.Length; i++)
            lobby.rows[i] = Widget<LobbyButton>(t, "Game" + (i + 1), 0.2f, 0.2f + 0.07f * i, 0.6f, 0.06f);
        // Previous and Next are stored as GameObjects, not as buttons.
        lobby.prevBtn = Button(t, "Previous", go, "ScrollPrev", null, 0.5f).gameObject;
        lobby.nextBtn = Button(t, "Next", go, "ScrollNext", null, 0.56f).gameObject;
        var newGame = Button(t, "New Game", go, "StartGame", null, 0.64f);
        // The flashing script goes on the New Game button's own object and is aimed at that
        // button.
        lobby.flashNewGameBtn = newGame.gameObject.AddComponent<FlashingGuiElementScript>();
        lobby.flashNewGameBtn.target = newGame;
        Button(t, "Challenge", go, "LoadMenu", "OnlineStartChallengeScreen", 0.67f);
        Button(t, "Refresh", go, "RefreshList", null, 0.7f);
        Button(t, "Change Password", go, "ChangePassword", null, 0.76f);
        Button(t, "Leaderboard", go, "Open_Leaderboard", null, 0.82f);
        Button(t, "Back", go, "GoBack", null, 0.9f);
        // The ended-game prompt is a child that is never activated here, so it starts hidden. Its
        // label and the Replay, Rechallenge and Close buttons all send to the lobby root.
        var prompt = Make("PromptEndedGame", t);
        lobby.PromptEndedGameLabel = Label(prompt.transform, "", 0.3f);
        Button(prompt.transform, "Replay", go, "EndedGame_Replay", null, 0.4f);
        Button(prompt.transform, "Rechallenge", go, "EndedGame_Rechallenge", null, 0.46f);
        Button(prompt.transform, "Close", go, "EndedGame_Close", null, 0.52f);
        lobby.PromptEndedGameMsgBox = prompt;
        go.SetActive(true);
    }

    static void ChangePassword()
    {
        var go = Screen<OnlineChangePasswordScript>("OnlineChangePasswordScreen");
        var screen = go.GetComponent<OnlineChangePasswordScript>();
        var t = go.transform;
        Label(t, "Change Password", 0.1f);
        screen.newPasswordField = Field<GuiPasswordField>(t, "NewPassword", 0.2f);
        screen.confirmField = Field<GuiPasswordField>(t, "ConfirmPassword", 0.28f);
        Button(t, "Change", go, "DoChangePassword", null, 0.38f);
        Button(t, "Back", go, "GoBack", null, 0.46f);
        go.SetActive(true);
    }

    static void Profile()
    {
        var go = Screen<UserProfileScreen>("UserProfileScreen");
        var screen = go.GetComponent<UserProfileScreen>();
        var t = go.transform;
        screen.nameLabel = Label(t, "", 0.1f);
        screen.avatarImage = Widget<GuiImage>(t, "Avatar", 0.4f, 0.16f, 0.2f, 0.2f);
        screen.detailLabel = Label(t, "", 0.4f);
        screen.syncButton = Button(t, "Sync", go, "SyncData", null, 0.6f);
        // Restore Purchases gets no target or message here; it is only handed to the screen.
        screen.restorePurchasesBtn = Button(t, "Restore Purchases", null, null, null, 0.66f);
        Button(t, "Log Out", go, "Logout", null, 0.72f);
        screen.okButton = Button(t, "OK", go, "GoBack", null, 0.8f);
        go.SetActive(true);
    }

    // Radio buttons that select their index when clicked.
    static RadioButtonScript Radio(Transform parent, string name, float y, params string[] choices)
    {
        // The root is a widget spanning 0.2 to 0.8. Its PrefName is online. followed by the
        // lower-cased name, so TurnTime becomes online.turntime. OnClick is created fresh here so
        // that callers can add listeners to it.
        var radio = Widget<RadioButtonScript>(parent, name, 0.2f, y, 0.6f, 0.06f);
        radio.PrefName = "online." + name.ToLower();
        radio.OnClick = new UnityEngine.Events.UnityEvent();
        radio.radios = new GuiButton[choices.Length];
        // Choice i sits at x = 0.2 + 0.3i, width 0.28, at the radio's own y, and sends Select to
        // the radio root with its index as a string. For two choices that gives x 0.2 with "0" and
        // x 0.5 with "1".
        for (int i = 0; i < choices.Length; i++)
        {
            radio.radios[i] = Widget<GuiButton>(radio.transform, choices[i], 0.2f + 0.3f * i, y, 0.28f, 0.06f);
            radio.radios[i].text = choices[i];
            radio.radios[i].target = radio.gameObject;
            radio.radios[i].targetMessage = "Select";
            radio.radios[i].targetParam = i.ToString();
        }
        return radio;
    }

    static void StartGame()
    {
        var go = Screen<OnlineStartGameMenuScript>("OnlineStartGameMenu");
        var screen = go.GetComponent<OnlineStartGameMenuScript>();
        var t = go.transform;
        Label(t, "New Online Game", 0.1f);
        screen.TimePerTurnRadio = Radio(t, "TurnTime", 0.2f, "Long Turns", "Short Turns");
        // The quick-match label and the expansion toggles share y 0.36. The screen keeps both, the
        // label as a GameObject.
        screen.quickMatchLabel = Label(t, "Quick match: any opponent, the base game.", 0.36f).gameObject;
        screen.expansions = Expansions(t, 0.36f);
        // The pairing radio is built after the objects its listener refers to, and then its
        // OnClick is wired to the screen's OnPairingClick.
        screen.PairingRadio = Radio(t, "Pairing", 0.28f, "Quick Match", "Choose Expansions");
        screen.PairingRadio.OnClick.AddListener(screen.OnPairingClick);
        Button(t, "Start", go, "StartGame", null, 0.5f);
        Button(t, "Back", go, "GoBack", null, 0.58f);
        go.SetActive(true);
    }

    static void Challenge()
    {
        var go = Screen<OnlineStartChallengeScript>("OnlineStartChallengeScreen");
        var screen = go.GetComponent<OnlineStartChallengeScript>();
        var t = go.transform;
        Label(t, "Challenge a Player", 0.1f);
        // The opponent field remembers its value under OnlineChallenge.Player.
        screen.playerField = Field<GuiTextField>(t, "Opponent", 0.2f, "OnlineChallenge.Player");
        screen.selexp = Expansions(t, 0.3f);
        Button(t, "Challenge", go, "StartChallenge", null, 0.44f);
        Button(t, "Back", go, "GoBack", null, 0.52f);
        go.SetActive(true);
    }

    static void Leaderboard()
    {
        var go = Screen<LeaderboardScreen>("LeaderboardScreen");
        var screen = go.GetComponent<LeaderboardScreen>();
        Label(go.transform, "Leaderboard", 0.05f);
        // One tall label, 0.6 by 0.6, holds the list.
        screen.listLabel = Widget<GuiLabel>(go.transform, "List", 0.2f, 0.12f, 0.6f, 0.6f);
        Button(go.transform, "Back", go, "GoBack", null, 0.8f);
        go.SetActive(true);
    }
}
