/*
 * Online tests, part of the OnlineTests class, that start the program, drive its screens by clicks
 * and typing, and check the text drawn. Buy buttons end in an unable-to-find message from billing,
 * so ownership in later steps is set directly on Registration. Some tests change process-wide
 * state (the platform, the server's latest version or an environment variable) and restore it in
 * finally, so later tests start as before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;
using Xunit;

// The store, Steam sign-in, push devices, the update check, house ads and analytics, against the
// game server stand-in.
public partial class OnlineTests
{
    [Fact]
    public void BillingAnswersUnpaidSoTheMainGameIsNotSold()
    {
        StartProgram();
        Click("Play Online");
        Click("Buy Now");
        Assert.True(Drawn("Unable to find sku com.starrealms.mainexp"));
        Assert.False(Drawn("[Buy Now]"));
        Assert.False(Registration.Instance.IsPurchase(PackageNames.MainPackage));
    }

    void OpenExpansion(PackageNames package)
    {
        // The package to show is set before the screen opens, and the board is then settled.
        BuyExpansionScript.InitPackage = package;
        GuiNavManager.Instance.Go("BuyExpansionScreen");
        Program.Settle();
    }

    [Fact]
    public void TheExpansionScreenAsksForALoginThenTheFullGameAndACodeIsRefused()
    {
        OnlineServer.Server.AddUser("hal", "pw");
        StartProgram();
        OpenExpansion(PackageNames.CrisisEvents);
        Assert.True(Drawn("Buy Events"));
        // Logged out, the buy button asks for a login, and Enter Code opens no code screen.
        Assert.True(Drawn("[Please Login To Buy]"));
        Click("Enter Code");
        Assert.Null(GameObject.Find("OnlineExpansionCodeScreen"));

        LogIn("hal");
        OpenExpansion(PackageNames.CrisisEvents);
        // Logged in without the main game, buying is refused but codes can be entered. A made-up
        // code is rejected and nothing is registered.
        Assert.True(Drawn("[Buy the Full Game First]"));
        Click("Enter Code");
        Assert.True(Drawn("Register Events"));
        Type("Code1", "abcd");
        Type("Code2", "efgh");
        Type("Code3", "ijkl");
        Network("Register", "This code is not valid.");
        Assert.False(Registration.Instance.IsPurchase(PackageNames.CrisisEvents));

        // With the main game owned, the buy goes to billing, which finds no such product. Once the
        // expansion is owned, the screen says it is already bought.
        Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
        OpenExpansion(PackageNames.CrisisEvents);
        Assert.True(Drawn("Unable to find sku expansion.events"));
        Registration.Instance.SetPurchased(PackageNames.CrisisEvents, true);
        OpenExpansion(PackageNames.CrisisEvents);
        Assert.True(Drawn("[Already Bought]"));
    }

    [Fact]
    public void ASteamUserLinksAnAccountAndThenSignsInWithATicket()
    {
        OnlineServer.Server.AddUser("ivy", "pw");
        StartProgram();
        // No account is linked yet, so the Steam sign-in at startup fails and the player stays
        // logged out.
        Network("Steam", "No account is linked to this Steam user.");
        Assert.False(OnlineInfoManager.Instance.IsLoggedIn);
        Click("OK");
        Click("Link Account");
        Type("Email", "ivy");
        Type("Password", "wrong");
        Network("Link", "Invalid user name or password.");
        Click("Cancel");
        // Only the password is typed again; the email typed earlier still stands.
        Type("Password", "pw");
        Network("Link", "Attempting to join servers...");
        Assert.Equal("ivy", OnlineInfoManager.Instance.PlayerName);
        Network("Play Online", "[ivy");
    }

    [Fact]
    public void AnAndroidDeviceIsRegisteredAtLoginAndTheNotificationSettingsAreKept()
    {
        OnlineServer.Server.AddUser("jo", "pw");
        // Android is set before the online singleton is removed and restored in finally, so only
        // the login below sees it.
        Application.platform = RuntimePlatform.Android;
        // The notification manager is picked when the online singleton starts.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<OnlineInfoManager>()?.gameObject);
        try
        {
            LogIn("jo");
            // The device registered at login appears on the server as this user's single device.
            WaitFor(() => OnlineServer.Server.DevicesOf("jo").Length == 1);
        }
        finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        Click("Back");
        Click("Back");
        Click("Notifications");
        Assert.True(Drawn("[Sound]"));
        Click("Sound");
        // Turning notifications off hides the Sound option.
        Click("Notify Me");
        Assert.False(Drawn("[Sound]"));

        // After a restart both settings are kept: Sound stays hidden until notifications are
        // turned on again, and the sound switched off by the first click is still off.
        StartProgram();
        Click("Notifications");
        Assert.False(Drawn("[Sound]"));
        Click("Notify Me");
        Assert.True(Drawn("[Sound]"));
        Assert.False(GCM.IsNotificationSoundEnabled());
    }

    [Fact]
    public void TheUpdateNoticeShowsOnlyForANewerVersion()
    {
        try
        {
            // When the latest version reported is the program's own, no notice must appear. The
            // Quit entry shows the main menu has finished drawing before the check.
            OnlineServer.Server.LatestVersion = QualeniaVersionNumber.Instance.ToString();
            StartProgram();
            RunSeconds(1);
            WaitFor(() => Drawn("[Quit]"));
            Assert.False(Drawn("[Update Available]"));

            // A version string higher than the program's brings the notice, along with its version
            // text.
            OnlineServer.Server.LatestVersion = "3.1.0";
            StartProgram();
            WaitFor(() => Drawn("[Update Available]"));
            Assert.True(Drawn("Version 3.1.0 is out."));
        }
        finally { OnlineServer.Server.LatestVersion = "1.0"; }
    }

    // The ads that rotate through, seen over a few rounds.
    static HashSet<string> AdsShown(QualeniaAdScript ads)
    {
        var seen = new HashSet<string>();
        // Waits for the first ad, then eight times records the shown ad's url, lets one full show
        // and pause go by, and waits for the next ad's image to load.
        WaitFor(() => ads.ActiveAd != null);
        for (int i = 0; i < 8; i++)
        {
            seen.Add(ads.ActiveAd.url);
            RunSeconds(ads.showAdTime + ads.noAdTime);
            WaitFor(() => ads.ActiveAd.image != null);
        }
        return seen;
    }

    [Fact]
    public void HouseAdsShowWhatIsNotOwnedAndOpenItsBuyScreen()
    {
        // The game server serves the ad list through GAME_AD_URL, which is set before startup and
        // cleared in finally.
        Environment.SetEnvironmentVariable("GAME_AD_URL", OnlineServer.Server.Url + "/ads");
        try
        {
            StartProgram();
            var ads = UnityEngine.Object.FindObjectOfType<QualeniaAdScript>();
            // With nothing owned, the main game's ad and a news link rotate, and clicking the main
            // game's ad opens its buy screen.
            Assert.Equal(new[] { "#MainPackage", "https://cardgame.example/news" }, AdsShown(ads).OrderBy(u => u));
            ads.ActiveAd = new AdData { url = "#MainPackage" };
            Click("Ad");
            Assert.True(Drawn("Buy the Full Game"));

            // Once the main game and the heroes expansion are owned, their ads leave the rotation
            // and another expansion's ad shows.
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Registration.Instance.SetPurchased(PackageNames.CrisisHeroes, true);
            StartProgram();
            ads = UnityEngine.Object.FindObjectOfType<QualeniaAdScript>();
            var seen = AdsShown(ads);
            Assert.Contains("#GambitsExpansion", seen);
            Assert.DoesNotContain("#MainPackage", seen);
            Assert.DoesNotContain("#CrisisHeroes", seen);
            ads.ActiveAd = new AdData { url = "#GambitsExpansion" };
            Click("Ad");
            Assert.True(Drawn("Buy Gambits"));
        }
        finally { Environment.SetEnvironmentVariable("GAME_AD_URL", null); }
    }

    [Fact]
    public void TheEndOfLevelEventLeavesWithItsFields()
    {
        var log = new List<string>();
        // Every engine log line is kept, so the analytics event can be found among them.
        Application.logMessageReceived += (text, trace, type) => log.Add(text);
        StartBoard("easy");
        Console("win");
        // The event line carries the level, the expansions the game started with, one win, no
        // losses and an unregistered user.
        Assert.Contains("Track: EndLevel: Level=" + game.LevelStrShort + " ExpFlags=" + game.StartExpansions + " WinCount=1 LoseCount=0 RegisteredUser=False", log);
    }
}
