/*
 * Plays games on the battle board through the same clicks, key presses and debug-console commands
 * a player would use, then checks game state, drawn text, score flashes and logged exceptions.
 * Each test calls StartBoard first, because game, me and ui are all read from the board that call
 * finds. Console cheats such as trade, combat and draw set up the position, so each rule under
 * test is reached in a few steps instead of a played-out game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardJobTests : BoardTest
{
    [Fact]
    public void AGameAgainstTheEasyComputerIsPlayedToItsEnd()
    {
        StartBoard("easy");
        Assert.Same(me, game.currentPlayer);
        Assert.InRange(me.hand.Count, 3, 5);
        // The turn is captured so the end-of-turn check can expect two steps: one for ending this
        // turn and one for the computer's turn that follows.
        int turn = game.Turn;

        Click("Play All");
        Assert.Empty(me.hand);
        // Sets enough trade for the Explorer bought next; a bought card is expected in the discard
        // pile, not the hand.
        Console("trade 2");
        Click("Explorer");
        Assert.Contains(me.discard, c => c.def.name == "Explorer");
        Console("combat 3");
        // With 3 combat set, one click on the opponent lowers its authority by exactly 3, for
        // example 50 to 47.
        int authority = game.remotePlayer.authority;
        Click("OppPlayer");
        Assert.Equal(authority - 3, game.remotePlayer.authority);

        EndTurn();
        Assert.Equal(turn + 2, game.Turn);
        Assert.Same(me, game.currentPlayer);
        // After the computer's turn the local player holds a freshly drawn hand of five.
        Assert.Equal(5, me.hand.Count);

        // 60 combat is expected to cover the opponent's remaining authority, so this attack
        // decides the game.
        Console("combat 60");
        Click("OppPlayer");
        Assert.Same(me, game.Winner);
        Assert.True(Drawn("You have won!"));
        Click("OK");
        // Closing the win notice leaves no save game, so a finished game is not offered for
        // resuming.
        Assert.False(SaveGameManager.HasSaveGame);
        // Joining the exceptions into the failure message shows every one logged during the game
        // if the check fails.
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Theory]
    [InlineData("medium")]
    [InlineData("hard")]
    public void TheMediumAndHardComputersTakeTheirTurns(string level)
    {
        StartBoard(level);
        GamePlayer ai = game.remotePlayer;
        int turn = game.Turn;
        Click("Play All");
        // Cleared after the local plays, so only score flashes from the computer's turn remain for
        // the +1 Trade check.
        messages.Clear();
        EndTurn();
        Assert.Equal(turn + 2, game.Turn);
        Assert.Same(me, game.currentPlayer);
        Assert.Equal(5, ai.hand.Count);
        Assert.Contains("+1 Trade", messages);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void AQuitGameResumesWhereItStopped()
    {
        StartBoard("easy");
        Click("Scout");
        Console("trade 4");
        // Names pairs each card name with its id, so the comparison after reloading checks the
        // same cards, not just the same names.
        string hand = Names(me.hand), played = Names(me.played);
        int turn = game.Turn;

        // Quitting is expected to save the game; StartBoard with no choice then loads the board
        // without starting a new game, which resumes the save.
        Application.Quit();
        StartBoard();

        Assert.Equal(hand, Names(me.hand));
        Assert.Equal(played, Names(me.played));
        Assert.Equal(4, me.trade);
        Assert.Equal(turn, game.Turn);
    }

    [Fact]
    public void ChoicesAndPromptsApplyWhatIsChosenAndRefuseMistakes()
    {
        StartBoard("easy");
        // The console puts a Barter World into play, and its ability is reached through the card,
        // the Use button and then the prompt's choice.
        Console("c Barter World");
        Click("Barter World");
        GameCard world = me.mPermanents.Single(c => c.def.name == "Barter World");
        int trade = me.trade;
        Click(world.gameObject.name);
        Click("Use");
        Assert.True(Drawn("[Add 2 Trade]"));
        Click("Add 2 Trade");
        Assert.Equal(trade + 2, me.trade);

        // With only one of two required cards picked, the confirm button is not drawn, so a short
        // selection can't be submitted.
        Console("discardme 2");
        GameCard[] two = me.hand.Take(2).ToArray();
        Click(two[0].gameObject.name);
        Assert.False(Drawn("[Discard 2]"));
        Click(two[1].gameObject.name);
        Click("Discard 2");
        // Intersect keeps the discard pile's order, so this also expects both cards there in the
        // order they were clicked.
        Assert.Equal(two, me.discard.Intersect(two));

        // With trade at zero, any trade-row card costing more than zero can't be bought: it stays
        // in the row and a refusal message is logged.
        Console("trade 0");
        GameCard wanted = game.CenterRowCardList.First(c => c.def.tradeCost > 0);
        Click(wanted.gameObject.name);
        Assert.Contains(wanted, game.CenterRowCardList);
        Assert.Contains("Not enough trade to acquire " + wanted.def.name, messages);
    }

    [Fact]
    public void TheMenuShowsTheGameTheLogListsItAndConcedingEndsIt()
    {
        StartBoard("easy");
        // Each key press is followed by Settle so the menu is drawn before its text is checked.
        EngineHost.PressKey(KeyCode.Escape);
        Program.Settle();
        Assert.True(Drawn("Turn " + game.Turn));
        Assert.True(Drawn("Objective: Defeat your opponent!"));
        Click("Game Log");
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("=== It is now"));

        EngineHost.PressKey(KeyCode.Escape);
        Program.Settle();
        // Conceding asks for confirmation first; only after OK does the opponent become the
        // winner.
        Click("Concede");
        Assert.True(Drawn("Concede the game?"));
        Click("OK");
        Assert.Same(game.remotePlayer, game.Winner);
    }

    [Fact]
    public void TheDebugConsoleReachesTheGame()
    {
        StartBoard("easy");
        Console("trade 7");
        // The counter text shows the console change reached the UI, not only the player model.
        Assert.Equal("7", ui.tradeCounter.text);
        int hand = me.hand.Count;
        Console("draw");
        Assert.Equal(hand + 1, me.hand.Count);
        Console("win");
        Assert.True(Drawn("You have won!"));
    }

    [Fact]
    public void PassAndPlayAlternatesThePeople()
    {
        // In pass-and-play both players are people at this device, so after the turn ends the
        // second named person becomes the local player and the first, now remote, has a refilled
        // hand of five.
        StartBoard("passandplay", "Alice", "Bob");
        Assert.Equal("Alice", me.name);
        Click("Play All");
        EndTurn();
        Assert.Equal("Bob", game.currentPlayer.name);
        Assert.Same(game.currentPlayer, me);
        Assert.Equal(5, game.remotePlayer.hand.Count);
    }

    [Fact]
    public void AReceivedChangeCreditedToACardThisSideDoesNotKnowStillShows()
    {
        StartBoard("easy");
        // The message credits the change to a card id no card on this board is given; the trade
        // must still be applied and shown without any exception.
        new SetPlayerVarNetworkMessage { ctxCardId = 9999, ctxSrc = "play", playerId = me.PlayerId, pv = PlayerVar.Trade, v = 3 }.HandleMessage(game);
        Program.Settle();
        Assert.Equal(3, me.trade);
        Assert.Equal("3", ui.tradeCounter.text);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }
}
