/*
 * Drives the menu scenes end to end through the MenuTest helpers. Each test starts the program,
 * clicks labelled controls and types into named fields, then asserts on drawn text, component
 * state, PlayerPrefs and engine settings. Program.Settle follows each scene change or navigation
 * jump, so the next screen is in place before it is clicked or checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : MenuTest
{
    [Fact]
    public void TheBundlesLoadWithProgressThenTheMainMenuAppears()
    {
        AppUi.Reset();
        // Starts from LoadBundle rather than StartProgram, so the loading screen itself can be
        // observed.
        EngineHost.LoadScene("LoadBundle");
        string progress = null;
        EngineHost.RunUntil(() =>
        {
            // The first drawn text starting with Loading is kept once seen, because later frames
            // replace it. The run ends when MainMenu is the loaded level, with 1000 as the limit.
            progress = progress ?? EngineHost.Drawn.FirstOrDefault(t => t.StartsWith("Loading"));
            return Application.loadedLevelName == "MainMenu";
        }, 1000);
        Program.Settle();
        Assert.NotNull(progress);
        Assert.True(Drawn("[Play vs Computer]"));
        // A successful load after the scene switch shows the bundles stay available to the menu.
        Assert.NotNull(BundleManager.Instance.LoadAsset<Texture2D>("cards", "card-back"));
    }

    [Fact]
    public void TheComputerScreenRemembersItsLevelAndStartsTheBoard()
    {
        StartProgram();
        Click("Play vs Computer");
        Click("Hard");
        Click("Events");
        Click("Start");
        // The board replaces the menu, so ui is fetched again and game is read from the new board.
        ui = AppUi.Find();
        Assert.Equal("VsAi-Hard", game.LevelStr);
        Assert.True(game.StartExpansions.CrisisEvents);
        // The chosen difficulty is kept in PlayerPrefs, in lower case.
        Assert.Equal("hard", PlayerPrefs.GetString("ai.difficulty"));

        Click("Play All");
        AppUi.Find().BackToMainMenu();
        Program.Settle();
        Click("Play vs Computer");
        // Back at the menu, the Hard toggle is restored from that kept choice.
        Assert.True(GameObject.Find("Hard").GetComponent<GuiToggleButton>().Toggled);
    }

    [Fact]
    public void PassAndPlayRefusesBadNamesSwapsAndStarts()
    {
        StartProgram();
        Click("Pass and Play");
        // Resume appears only once a pass-and-play game has been started, as the end of this test
        // shows.
        Assert.False(Drawn("[Resume]"));
        Type("Player1", "Ann");
        Click("Start");
        Assert.True(Drawn("Enter two different player names."));
        Click("OK");
        Type("Player2", "Ann");
        Click("Start");
        Assert.True(Drawn("Enter two different player names."));
        Click("OK");
        Type("Player2", "Ben");
        // Swap exchanges the two fields, so Player1 now holds the name typed into Player2.
        Click("Swap");
        Assert.Equal("Ben", GameObject.Find("Player1").GetComponent<GuiTextField>().text);
        Click("Start");
        ui = AppUi.Find();
        // Sorted, because only the set of names is checked, not the seat order.
        Assert.Equal(new[] { "Ann", "Ben" }, game.players.Select(p => p.name).OrderBy(n => n));

        AppUi.Find().BackToMainMenu();
        Program.Settle();
        Click("Pass and Play");
        Assert.True(Drawn("[Resume]"));
        Assert.Equal("Ben", GameObject.Find("Player1").GetComponent<GuiTextField>().text);
    }

    [Fact]
    public void TheLicenceMustBeAcceptedBeforeTheAccountForm()
    {
        StartProgram();
        Click("Create Account");
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("LICENSE AGREEMENT"));
        Click("Continue");
        // Continue does nothing until the acceptance toggle is on.
        Assert.False(Drawn("Create an account"));
        Click("I accept the terms of the License Agreement");
        Click("Continue");
        Assert.True(Drawn("Create an account"));
    }

    [Fact]
    public void SettingsAreKeptAndReadBackAtTheNextStart()
    {
        StartProgram();
        Click("Settings");
        // The volume goes through the screen's own handler, as the slider would send it.
        GameObject.Find("SettingsScreen").SendMessage("OnVolumeSliderChange", 0.25f);
        Click("Music");
        Click("Fantastic");
        Click("Fantastic");
        Click("Apply");

        // Volume is reset so the later check proves it was read back from the kept settings.
        AudioListener.volume = 1;
        StartProgram();
        Assert.Equal(0.25f, AudioListener.volume);
        Click("Settings");
        Assert.Equal(0.25f, GameObject.Find("Volume").GetComponent<UnityEngine.UI.Slider>().value);
        Assert.False(GameObject.Find("Music").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void NavigationMessageBoxesAndTheSmallerScriptsWork()
    {
        StartProgram();
        Click("Pass and Play");
        // Two screens were opened from the main menu, and b:2 brings it back, as the next assert
        // shows.
        GuiNavManager.Instance.Go("s:SettingsScreen");
        Program.Settle();
        GuiNavManager.Instance.Go("b:2");
        Program.Settle();
        Assert.True(Drawn("[Play vs Computer]"));

        GuiNavManager.Instance.Go("m:Hello there");
        Program.Settle();
        Assert.True(Drawn("Hello there"));
        Click("OK");
        Assert.False(Drawn("Hello there"));

        Click("Quit");
        Assert.True(Drawn("Quit the game?"));
        Click("Stay");
        Assert.False(Drawn("Quit the game?"));

        Click("Pause");
        Assert.True(GameObject.Find("Pauser").GetComponent<Pauser>().IsPaused);
        Click("Paused");
        Assert.False(GameObject.Find("Pauser").GetComponent<Pauser>().IsPaused);
        Assert.EndsWith("fps)", GameObject.Find("FpsCounter").GetComponent<UnityEngine.UI.Text>().text);

        Click("Quit");
        Click("Leave");
        // Leave confirms the quit, whereas Stay above only closed the prompt.
        Assert.True(Application.Quitting);
    }

    [Fact]
    public void TheTintTestButtonsTintTheirCard()
    {
        StartBoard("easy");
        Click("Tint1");
        // Tint1 gives the red tint style to the card named TestCard.
        Assert.Equal(CardTintStyle.Red, GameObject.Find("TestCard").GetComponent<CardScript>().Tint);
    }
}
