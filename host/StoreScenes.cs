// The store, Steam and notification scenes, made by hand as the engine's scene files would hold
// them: the buy screens, the expansion code, the Steam menu and its link screen, the notification
// settings; the main menu's house ads and update notice, and telemetry.
using System;
using UnityEngine;
using com.belvaro;
using static MenuScenes;

public static class StoreScenes
{
    /// <summary>
    /// Other screens reach these names: SteamMenu and PushNotifSettingsScreen are opened from the
    /// main menu.
    /// </summary>
    public static void Register()
    {
        EngineHost.Scenes["BuyMainPackageScreen"] = BuyMainPackage;
        EngineHost.Scenes["BuyExpansionScreen"] = BuyExpansion;
        EngineHost.Scenes["OnlineExpansionCodeScreen"] = ExpansionCode;
        EngineHost.Scenes["SteamMenu"] = SteamMenu;
        EngineHost.Scenes["SteamLinkScreen"] = SteamLink;
        EngineHost.Scenes["PushNotifSettingsScreen"] = PushNotifSettings;
    }

    static void BuyMainPackage()
    {
        var go = Screen<BuyNowScript>("BuyMainPackageScreen");
        var screen = go.GetComponent<BuyNowScript>();
        var t = go.transform;
        Label(t, "Buy the Full Game", 0.1f);
        screen.buyButton = Button(t, "Buy Now", go, "BuyNow", null, 0.3f);
        screen.statusText = Label(t, "", 0.4f);
        // Restore Purchases gets no target or message. It is only handed to the screen, which
        // holds it alongside the buy button and the status label.
        screen.restoreBtn = Button(t, "Restore Purchases", null, null, null, 0.5f);
        Button(t, "Back", go, "GoBack", null, 0.6f);
        go.SetActive(true);
    }

    static void BuyExpansion()
    {
        var go = Screen<BuyExpansionScript>("BuyExpansionScreen");
        var screen = go.GetComponent<BuyExpansionScript>();
        var t = go.transform;
        screen.title = Label(t, "", 0.05f);
        // The ad is built with new instead of being added as a component, and its header, graphic
        // and text are ordinary widgets under the screen. The screen receives an array holding
        // just this one ad.
        var ad = new BuyExpansionScriptAd();
        ad.header = Label(t, "", 0.12f);
        ad.graphic = Widget<GuiImage>(t, "Graphic", 0.3f, 0.18f, 0.4f, 0.12f);
        ad.text = Label(t, "", 0.32f);
        screen.ads = new[] { ad };
        screen.buyButton = Button(t, "Buy", go, "BuyNow", null, 0.42f);
        screen.statusText = Label(t, "", 0.5f);
        screen.restoreBtn = Button(t, "Restore Purchases", null, null, null, 0.58f);
        Button(t, "Enter Code", go, "RegistrationCode", null, 0.66f);
        Button(t, "Back", go, "GoBack", null, 0.74f);
        go.SetActive(true);
    }

    static void ExpansionCode()
    {
        var go = Screen<OnlineExpansionCodeScript>("OnlineExpansionCodeScreen");
        var screen = go.GetComponent<OnlineExpansionCodeScript>();
        var t = go.transform;
        screen.header = Label(t, "", 0.1f);
        // The code fields come from OnlineScenes, so both code screens share the same layout and
        // four-letter limit.
        screen.CodeField1 = OnlineScenes.CodeField(t, 1);
        screen.CodeField2 = OnlineScenes.CodeField(t, 2);
        screen.CodeField3 = OnlineScenes.CodeField(t, 3);
        screen.RegisterBtn = Button(t, "Register", go, "PerformValidation", null, 0.32f);
        Button(t, "Back", go, "GoBack", null, 0.42f);
        go.SetActive(true);
    }

    static void SteamMenu()
    {
        var go = Screen<SteamLoginScript>("SteamMenu");
        var t = go.transform;
        Label(t, "Steam", 0.1f);
        go.GetComponent<SteamLoginScript>().statusText = Label(t, "", 0.2f);
        // Play Online goes to OnlineMainScreen, which OnlineScenes registers as the lobby, not to
        // the login screen.
        Button(t, "Play Online", go, "LoadMenu", "OnlineMainScreen", 0.3f);
        Button(t, "Link Account", go, "LoadMenu", "SteamLinkScreen", 0.38f);
        Button(t, "Create Account", go, "LoadMenu", "CreateAccountScreen", 0.46f);
        Button(t, "Back", go, "GoBack", null, 0.56f);
        go.SetActive(true);
    }

    static void SteamLink()
    {
        var go = Screen<SteamLinkScript>("SteamLinkScreen");
        var screen = go.GetComponent<SteamLinkScript>();
        var t = go.transform;
        Label(t, "Link your Steam account", 0.1f);
        screen.LoginField = Widget<GuiTextField>(t, "Email", 0.3f, 0.2f, 0.4f, 0.06f);
        // This login field has its own key, steam.login, separate from the online login's key.
        screen.LoginField.PrefName = "steam.login";
        screen.PasswordField = Widget<GuiPasswordField>(t, "Password", 0.3f, 0.28f, 0.4f, 0.06f);
        Button(t, "Link", go, "PerformLogin", null, 0.38f);
        Button(t, "Forgot Password", go, "ForgotPassword", null, 0.46f);
        Button(t, "Create Account", go, "CreateAccount", null, 0.54f);
        Button(t, "Back", go, "GoBack", null, 0.64f);
        go.SetActive(true);
    }

    static void PushNotifSettings()
    {
        var go = Screen<PushNotifSettingsScreen>("PushNotifSettingsScreen");
        var screen = go.GetComponent<PushNotifSettingsScreen>();
        var t = go.transform;
        Label(t, "Notifications", 0.1f);
        GuiToggleButton Toggle(string text, string property, float y)
        {
            // The local Toggle passes a property-style name as the toggle's message, with no
            // parameter.
            var b = Widget<GuiToggleButton>(t, text, 0.35f, y, 0.3f, 0.06f);
            b.text = text;
            b.target = go;
            b.targetMessage = property;
            return b;
        }
        // The screen does not keep the Notify Me toggle; it keeps the other three.
        Toggle("Notify Me", "IsNotify", 0.2f);
        screen.notif_soundToggle = Toggle("Sound", "IsNotifySound", 0.28f);
        screen.notif_vibrationToggle = Toggle("Vibration", "IsNotifyVibration", 0.36f);
        screen.notif_lightToggle = Toggle("Lights", "IsNotifyLights", 0.44f);
        Button(t, "Back", go, "GoBack", null, 0.54f);
        go.SetActive(true);
    }

    // Under the main menu: the update notice, and the house ads when their server is set
    // (GAME_AD_URL).
    public static void MainMenuParts(GameObject menu)
    {
        // The updater is always added, whatever the environment holds.
        var updater = Make("Updater", menu.transform);
        var ui = updater.AddComponent<UpdaterUI>();
        ui.versionText = Label(updater.transform, "", 0.94f);
        ui.updateNotifier = Button(updater.transform, "Update Available", null, null, null, 0.97f);
        // The template holds one {0} slot.
        ui.versionTextTemplate = "Version {0} is out.";
        updater.SetActive(true);

        string adUrl = Environment.GetEnvironmentVariable("GAME_AD_URL");
        // Only a null check is made, so the ad block is built whenever the variable is defined.
        if (adUrl != null)
        {
            var ads = Make("Ads", menu.transform);
            var script = ads.AddComponent<QualeniaAdScript>();
            var handler = ads.AddComponent<AdScriptHandler>();
            script.AdUrl = adUrl;
            // The handler gets the menu's StartMenuScreen and an image widget. The four ad events
            // are each created here and wired to the handler, with HideAd reached through a lambda
            // that drops the ad argument.
            handler.menu = menu.GetComponent<StartMenuScreen>();
            handler.adButton = Widget<GuiImage>(ads.transform, "AdImage", 0.7f, 0.2f, 0.25f, 0.2f);
            script.HandleShowAd = new HandleAdEvent();
            script.HandleShowAd.AddListener(handler.ShowAd);
            script.HandleHideAd = new HandleAdEvent();
            script.HandleHideAd.AddListener(ad => handler.HideAd());
            script.FilterAd = new HandleAdEvent();
            script.FilterAd.AddListener(handler.FilterAds);
            script.HandleCustomAdClick = new HandleAdEvent();
            script.HandleCustomAdClick.AddListener(handler.HandleCustomAd);
            // A separate Ad button below the image sends OnAdClick to the Ads object.
            var click = Widget<GuiButton>(ads.transform, "Ad", 0.7f, 0.42f, 0.25f, 0.05f);
            click.text = "Ad";
            click.target = ads;
            click.targetMessage = "OnAdClick";
            ads.SetActive(true);
        }
    }

    // In the first scene, telemetry when its server is set (GAME_TELEMETRY_URL); it is kept across
    // loads.
    public static void StartTelemetry()
    {
        string telemetryUrl = Environment.GetEnvironmentVariable("GAME_TELEMETRY_URL");
        // The lookup stops a second Telemetry object from being made if the first scene loads
        // again while one already exists.
        if (telemetryUrl != null && UnityEngine.Object.FindObjectOfType<Telemetry>() == null)
        {
            var telemetry = Make("Telemetry");
            var tm = telemetry.AddComponent<Telemetry>();
            tm.ServerUrl = telemetryUrl;
            // StaticProps starts as an empty array.
            tm.StaticProps = new TelemetryProp[0];
            telemetry.SetActive(true);
        }
    }
}
