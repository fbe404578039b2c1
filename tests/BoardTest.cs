/*
 * Base for board tests: it loads the gameboard scene the way the host does, finds the game, local
 * player and UI the scene built, and wraps clicks and console commands so each is followed by
 * Program.Settle before the next check. The constructor hooks the Unity log so score flashes and
 * exceptions raised during a test are kept for assertions.
 */
using System.Linq;
using UnityEngine;

// A test on the battle board, started as the host starts it.
public abstract class BoardTest : EngineTest
{
    protected AppUi ui;
    protected readonly System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
    protected readonly System.Collections.Generic.List<string> exceptions = new System.Collections.Generic.List<string>();

    protected BoardTest()
    {
        // The saved progress is read anew, as at a restart.
        typeof(DataManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Application.logMessageReceived += (text, trace, type) =>
        {
            // Substring(14) drops the 14-character score-flash prefix, so a log line "[score
            // flash] +1 Trade" is kept as "+1 Trade".
            if (text.StartsWith("[score flash] ")) messages.Add(text.Substring(14));
            if (type == LogType.Exception) exceptions.Add(text);
        };
    }
    protected GameState game => ui.game;
    protected GamePlayer me => game.localPlayer;

    protected void StartBoard(params string[] choice)
    {
        AppUi.Reset();
        // The builder is registered before LoadScene, which is the call that builds the board.
        EngineHost.Scenes["gameboard"] = BoardScene.Build;
        // With no choice no new game is started, so loading the scene picks up a saved game
        // instead.
        if (choice.Length > 0) Program.StartBoard(choice);
        EngineHost.LoadScene("gameboard");
        Program.Settle();
        // ui is looked up only after Settle, once the scene has created it; game and me are read
        // through it on every use.
        ui = AppUi.Find();
    }

    // A campaign level started as a mission's Accept starts it.
    protected void StartLevel(string level)
    {
        AppUi.Reset();
        EngineHost.Scenes["gameboard"] = BoardScene.Build;
        AppUi.StartNewSinglePlayerLevel(level);
        EngineHost.LoadScene("gameboard");
        Program.Settle();
        ui = AppUi.Find();
    }

    protected void Click(string name)
    {
        Program.Click(name);
        Program.Settle();
    }

    protected void Console(string command)
    {
        GameObject.Find("Console").SendMessage("ConsoleInput", command);
        Program.Settle();
    }

    protected void EndTurn()
    {
        Click("End Turn");
        // Ending a turn can bring up a notice with an OK button; it is dismissed so play
        // continues.
        if (Drawn("[OK]")) Click("OK");
    }

    protected bool Drawn(string text) => EngineHost.Drawn.Contains(text);

    /// <summary>
    /// Null entries are skipped, and each card is written as its name followed directly by its id.
    /// </summary>
    protected static string Names(System.Collections.Generic.IEnumerable<GameCard> cards) =>
        string.Join(",", cards.Where(c => c != null).Select(c => c.def.name + c.CardId));
}
