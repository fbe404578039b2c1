/*
 * Walks the campaign menus from the program's start: opening chapters, briefing and selecting
 * missions, accepting them onto the board, and recording what a won mission earns. Mission
 * selection is driven by sending messages to the MissionIntroScreen object, and board state is
 * read only after ui is looked up again, since accepting a mission loads the board. Progress is
 * held by LevelManager and DataManager, so some tests clear the DataManager singleton by
 * reflection to check what survives a reload.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CampaignTests : MenuTest
{
    void OpenChapter(string chapter)
    {
        StartProgram();
        Click("Campaign");
        Click(chapter);
    }

    void Send(string method, string arg)
    {
        // SendMessage calls the named method on every component of the intro screen object; Settle
        // lets the screen redraw before checks.
        GameObject.Find("MissionIntroScreen").SendMessage(method, arg);
        Program.Settle();
    }

    [Fact]
    public void AMissionIsBriefedLockedUntilItsPrereqAndAcceptedOntoTheBoard()
    {
        OpenChapter("Chapter One");
        Assert.True(Drawn("Mission 1: Border Patrol"));
        Assert.Contains(EngineHost.Drawn, t => t.Contains("Drive them off"));
        Click("Next");
        Click("Next");
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("Standard rules apply. Both sides start with 50 authority"));

        // Index 1 is the second mission, still locked while the first is incomplete, so no accept
        // button is drawn.
        Send("SelectMissionLevel", "1");
        Assert.True(Drawn("Complete the previous mission to unlock."));
        Assert.False(Drawn("[Accept Mission]"));

        Send("SelectMissionLevel", "0");
        Click("Accept Mission");
        // The board's UI exists only once the mission is accepted, so it is found again here.
        ui = AppUi.Find();
        Assert.Equal("levels/level1", game.LevelStr);
        Assert.IsType<EasyAiBehavior>(game.remotePlayer.ai);
    }

    [Fact]
    public void AWonMissionKeepsItsStarsUnlocksTheNextGrantsItsGambitAndSurvivesARestart()
    {
        // Marking the three earlier levels complete lets level4 start as if reached in order.
        foreach (string done in new[] { "levels/level1", "levels/level2", "levels/level3" })
            LevelManager.Instance.MarkComplete(done);
        StartLevel("levels/level4");
        Console("combat 99");
        Click("OppPlayer");
        Assert.True(Drawn("[Continue]"));
        Click("Continue");
        Assert.True(Drawn("Earned Bold Raid"));
        Assert.True(LevelManager.IsLevelComplete("levels/level4"));
        Assert.Equal(1, LevelManager.Instance.GetOwnedGambitCount("Bold Raid"));
        int stars = DataManager.Instance.GetData<int>("levels/level4_achievement");
        Assert.InRange(stars, 1, 3);

        // Level progress is expected to stay out of the SyncedData preference, yet after the
        // singleton is cleared the completed state and stars are read back unchanged.
        Assert.DoesNotContain("level4", PlayerPrefs.GetString("SyncedData"));
        typeof(DataManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.True(LevelManager.IsLevelComplete("levels/level4"));
        Assert.Equal(stars, DataManager.Instance.GetData<int>("levels/level4_achievement"));
    }

    [Fact]
    public void HardModeNeedsTheMainPackage()
    {
        OpenChapter("Chapter One");
        Click("Normal");
        Assert.True(Drawn("[Normal]"));

        // Hard mode shows only after the main package is owned, and even then stays locked until
        // normal mode is completed.
        Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
        Click("Normal");
        Assert.True(Drawn("[Hard]"));
        Assert.True(Drawn("Complete normal mode to unlock."));
    }

    [Fact]
    public void ChosenGambitsStartTheMissionInPlay()
    {
        // The expansion must be owned and a gambit earned before the chooser appears; Smuggling
        // Run is clicked too, but only the owned Bold Raid starts in play.
        Registration.Instance.SetPurchased(PackageNames.GambitsExpansion, true);
        LevelManager.Instance.EarnGambit("Bold Raid", 1);
        OpenChapter("Chapter Three");
        Click("Accept Mission");
        Assert.True(Drawn("Choose your gambits"));
        Click("Bold Raid");
        Click("Smuggling Run");
        Click("Start Mission");
        ui = AppUi.Find();
        Assert.Equal("levels/c6m1", game.LevelStr);
        Assert.Equal(new[] { "Bold Raid" }, me.mPermanents.Select(c => c.def.name));
    }

    [Fact]
    public void OwnedGambitCountsAreTakenOneAtATimeAndNeverLoweredByAnOldSave()
    {
        LevelManager.Instance.EarnGambit("Bold Raid", 2);
        LevelManager.Instance.EarnGambit("Smuggling Run", 1);
        // Removing takes one of each listed gambit: Bold Raid goes from 2 to 1 and Smuggling Run
        // from 1 to 0.
        LevelManager.Instance.RemoveGambits(new System.Collections.Generic.List<string> { "Bold Raid", "Smuggling Run" });
        Assert.Equal(1, LevelManager.Instance.GetOwnedGambitCount("Bold Raid"));
        Assert.Equal(0, LevelManager.Instance.GetOwnedGambitCount("Smuggling Run"));

        // An older version kept the counts as plain ints of their own.
        PlayerPrefs.SetInt("Bold Raid", 1);
        PlayerPrefs.SetInt("Smuggling Run", 2);
        // With old counts 1 and 2 present, Bold Raid at 1 plus 2 earned reads 3 and Smuggling Run
        // at 0 reads 2, so each reload keeps the larger of the two values.
        LevelManager.Instance.EarnGambit("Bold Raid", 2);
        DataManager.Instance.SaveData();
        typeof(DataManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.Equal(3, LevelManager.Instance.GetOwnedGambitCount("Bold Raid"));
        Assert.Equal(2, LevelManager.Instance.GetOwnedGambitCount("Smuggling Run"));
    }

    [Fact]
    public void TheCutsceneShowsTheStoryAndBeginsATutorial()
    {
        StartProgram();
        Click("Tutorial");
        Assert.True(Drawn("Tutorial 1: Trade and Acquire"));
        Click("Read Story");
        // Forty frames give the story text time to fade fully in to white.
        EngineHost.RunFrames(40);
        Assert.Equal(Color.white, GameObject.Find("Story").GetComponent<GuiLabel>().GuiColor);
        Click("Back");
        Assert.True(Drawn("[Campaign]"));

        Click("Tutorial");
        Click("Begin");
        ui = AppUi.Find();
        Assert.Equal("levels/tutorial1", game.LevelStr);
        // Escape on the tutorial board shows its instructions; the second press closes them before
        // the console command.
        EngineHost.PressKey(KeyCode.Escape);
        Program.Settle();
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("Play your cards, then click a card in the trade row"));
        EngineHost.PressKey(KeyCode.Escape);
        Console("combat 99");
        Click("OppPlayer");
        Click("Continue");
        Assert.True(LevelManager.IsLevelComplete("levels/tutorial1"));
    }

    [Fact]
    public void UnlockAllOpensEveryMission()
    {
        OpenChapter("Chapter Four");
        // UnlockAll marks every mission complete, the chapter's boss included, so the fourth
        // mission can be accepted at once.
        GameObject.Find("MissionIntroScreen").SendMessage("UnlockAll");
        Program.Settle();
        Send("SelectMissionLevel", "3");
        Assert.True(Drawn("[Accept Mission]"));
        Assert.True(LevelManager.IsLevelComplete("levels/c7boss"));
    }
}
