/*
 * Rule tests that drive a started board the way a player would, through console commands and
 * clicks on objects by name, then read the players' piles, authority, trade and combat, the
 * messages shown and any exceptions logged. Most tests start from StartBoard and read its "me" and
 * "game" fields. A card put straight into a pile with CreateCardIntoGame is followed by
 * Program.Settle, so the board catches up before the next click. Two tests rebuild a game from a
 * serialized StartGameInfo and compare it with the live one, and one builds a trade deck with no
 * board at all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : BoardTest
{
    [Fact]
    public void AllyAbilitiesFireWhenASecondCardOfTheFactionIsPlayed()
    {
        StartBoard("easy");
        Console("c Blob Fighter");
        Console("c Blob Fighter");
        // Both counts are taken after the two fighters are in hand, so every later assertion is
        // measured from this point.
        int hand = me.hand.Count, combat = me.combat;
        Click("Blob Fighter");
        Assert.Equal(combat + 3, me.combat);
        Assert.Equal(hand - 1, me.hand.Count);
        // After the second play the hand count is back where it started, although two cards have
        // left the hand, so two cards were drawn. Combat grows only by the same 3 per ship: 0 + 3
        // + 3 = 6 above the start.
        Click("Blob Fighter");
        Assert.Equal(combat + 6, me.combat);
        Assert.Equal(hand, me.hand.Count);
    }

    [Fact]
    public void ScrappingAPlayedCardUsesItsScrapAbilityAndRemovesIt()
    {
        StartBoard("easy");
        Console("c Explorer");
        Click("Explorer");
        GameCard explorer = me.played.Single(c => c.def.name == "Explorer");
        int combat = me.combat;
        // Clicking a card that is already in the played pile scraps it instead of playing it
        // again. Its scrap ability adds 2 combat, and the card then sits in none of the player's
        // piles.
        Click(explorer.gameObject.name);
        Assert.Equal(combat + 2, me.combat);
        Assert.DoesNotContain(explorer, me.played.Concat(me.discard).Concat(me.hand));
    }

    [Fact]
    public void OutpostsMustFallBeforeThePlayerCanBeAttacked()
    {
        StartBoard("easy");
        GamePlayer opp = game.remotePlayer;
        GameCard outpost = game.CreateCardIntoGame("Defense Center", opp, opp.mPermanents, CardLoc.Base);
        // The base is put in place without the usual play, so the board is settled before anything
        // clicks on it.
        Program.Settle();
        Console("combat 8");
        int authority = opp.authority;

        // While an outpost stands, the attack on the player is refused: authority stays the same
        // and the reason is shown.
        Click("OppPlayer");
        Assert.Equal(authority, opp.authority);
        Assert.Contains("Must attack outpost first", messages);

        Click(outpost.gameObject.name);
        Assert.Contains(outpost, opp.discard);
        // Destroying the outpost took its defense out of the combat pool: 8 at the start and 3
        // left, so it cost 5. The attack on the player that follows takes exactly those 3 points
        // of authority.
        Assert.Equal(3, me.combat);
        Click("OppPlayer");
        Assert.Equal(authority - 3, opp.authority);
    }

    [Fact]
    public void BasesTooStrongForTheCombatStay()
    {
        StartBoard("easy");
        GamePlayer opp = game.remotePlayer;
        GameCard outpost = game.CreateCardIntoGame("Defense Center", opp, opp.mPermanents, CardLoc.Base);
        Program.Settle();
        // 4 combat is short of the 5 this outpost cost above, so the click leaves the base in play
        // and the combat unspent.
        Console("combat 4");
        Click(outpost.gameObject.name);
        Assert.Contains(outpost, opp.mPermanents);
        Assert.Equal(4, me.combat);
        Assert.Contains("Not enough combat to destroy Defense Center", messages);
    }

    [Fact]
    public void TwoComputerPlayersFinishAGameWithLegalMoves()
    {
        StartBoard("easy");
        // The running game's start info is saved, its one human slot is handed to the Medium
        // computer player, and the result is loaded afresh, so the computer plays both seats.
        var both = new StartGameInfo(game);
        both.Players.Single(p => p.aiType == null).aiType = "Medium";
        AppUi.LoadSinglePlayerGame(both);
        EngineHost.LoadScene("gameboard");
        EngineHost.Frame();
        ui = AppUi.Find();
        // The check runs at every step: trade or combat below zero would mean a player spent what
        // it did not have. The cap of 100000 given to RunUntil bounds the run, and the failure
        // message names the turn it reached.
        bool ended = EngineHost.RunUntil(() =>
        {
            foreach (GamePlayer p in game.players)
                Assert.True(p.trade >= 0 && p.combat >= 0, p + " spent what it did not have");
            return game.IsEnded;
        }, 100000);
        Assert.True(ended, "still at turn " + game.Turn);
        Assert.NotNull(game.Winner);
        // Every card object of both players is gathered from all five piles. If Distinct shrinks
        // the count, one card sits in two piles at once.
        var all = game.players.SelectMany(p => p.hand.Concat(p.deck).Concat(p.played).Concat(p.discard).Concat(p.mPermanents)).ToList();
        Assert.Equal(all.Count, all.Distinct().Count());
        Assert.All(game.players, p => Assert.All(p.discard, c => Assert.Equal(CardLoc.Discard, c.loc)));
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void AGameStateSavedAndRestoredIsTheSame()
    {
        StartBoard("easy");
        // Playing all cards first puts cards in the played pile, and the pending discard effect
        // checks that an effect and its fields survive serialization.
        Click("Play All");
        me.effects.Add(new DiscardCardGameEffect { Value = 2, ScrapCard = true });
        var saved = new StartGameInfo(game);

        var restored = new GameState();
        // The snapshot goes through a full serialize and deserialize round trip before the new
        // game starts from it, so the new game shares no objects with the live one.
        restored.StartGame(GameMode.SinglePlayer, MySerializer.DeserializeObject<StartGameInfo>(MySerializer.SerializeObject(saved)));

        for (int i = 0; i < 2; i++)
        {
            GamePlayer a = game.players[i], b = restored.players[i];
            // Piles are compared as card names joined in order, so the same cards in another order
            // fail.
            Assert.Equal(Names(a.hand) + "|" + Names(a.deck) + "|" + Names(a.played) + "|" + Names(a.discard),
                Names(b.hand) + "|" + Names(b.deck) + "|" + Names(b.played) + "|" + Names(b.discard));
            Assert.Equal((a.authority, a.trade, a.combat, a.IsAi), (b.authority, b.trade, b.combat, b.IsAi));
        }
        Assert.Equal(Names(game.centerRow), Names(restored.centerRow));
        Assert.Equal(Names(game.mainDeck), Names(restored.mainDeck));
        Assert.Equal(game.Turn, restored.Turn);
        Assert.Equal(System.Array.IndexOf(game.players, game.currentPlayer), System.Array.IndexOf(restored.players, restored.currentPlayer));
        var effect = Assert.IsType<DiscardCardGameEffect>(restored.localPlayer.effects.Single());
        Assert.Equal((2, true), (effect.Value, effect.ScrapCard));
        // One number is drawn from each generator to check that the random state carried across,
        // not only the cards.
        Assert.Equal(game.rand.Next(), restored.rand.Next());
    }

    [Fact]
    public void TheTradeDeckHoldsTheChosenExpansions()
    {
        var game = new GameState();
        var deck = new List<GameCard>();
        // With no expansion selected, the trade deck has 80 cards. The list is cleared before the
        // second call, so the second count covers only the deck built with all five expansion
        // flags set: 143 cards.
        new CampaignSetter().CreateTradeDeck(game, deck, new SelectedExpansions());
        Assert.Equal(80, deck.Count);

        var all = new SelectedExpansions { CrisisBasesAndShips = true, GambitsShipsOnly = true, CrisisFleets = true, CrisisEvents = true, CrisisHeroes = true };
        deck.Clear();
        new CampaignSetter().CreateTradeDeck(game, deck, all);
        Assert.Equal(143, deck.Count);
    }

    [Fact]
    public void OnlyAnEnergyShieldInPlayExcusesALastPointOfCombat()
    {
        StartBoard("easy");
        GamePlayer opp = game.remotePlayer;
        game.CreateCardIntoGame("Energy Shield", opp, opp.hand, CardLoc.Hand);
        Program.Settle();
        Console("combat 1");
        // An Energy Shield in hand does not count, so one point of combat still blocks the end of
        // the turn.
        Assert.Equal("You have unspent combat", game.CanEndTurn());

        game.CreateCardIntoGame("Energy Shield", opp, opp.mPermanents, CardLoc.Base);
        Program.Settle();
        Console("combat 1");
        // Once a shield is among the opponent's permanents, the same single point no longer brings
        // that refusal; any other answer from CanEndTurn passes.
        Assert.NotEqual("You have unspent combat", game.CanEndTurn());
    }

    [Fact]
    public void TheComputerPassesOverACardItsRankingsLeaveOut()
    {
        StartBoard("medium");
        // The card definition is made here for this test only, so none of the computer's rankings
        // includes it. The card goes into the explorer row, where the computer could acquire it.
        CardDefs.Instance.cardDefs["Test Drone"] = new GameCardDef("Test Drone", CardType.Ship, ASFaction.Blob, 0, 0);
        game.remotePlayer.ai = AiBehavior.Create("Medium");
        GameCard drone = game.CreateCardIntoGame("Test Drone", null, game.explorerRow, CardLoc.ExplorerRow);
        Program.Settle();
        Click("Play All");
        // Ending the turn runs the computer's whole turn. Play comes back to the player with the
        // drone still in the row and no exception logged, which shows the computer passed the card
        // by.
        EndTurn();
        Assert.Same(me, game.currentPlayer);
        Assert.Contains(drone, game.explorerRow);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void ACardAcquiredToHandReachesTheOtherSideInTheHand()
    {
        StartBoard("easy");
        Console("trade 20");
        // The state is saved before the purchase, so it can be reloaded later as the other side's
        // starting point.
        string before = MySerializer.SerializeObject(new StartGameInfo(game));
        GameCard card = game.CenterRowCardList.First();
        // In Interface mode the acquire's network messages gather in MessageQueue, which is
        // cleared first so it holds only this acquire's messages. The mode is reset in finally, so
        // a throw does not leave it set for later tests.
        NetworkManager.Instance.Mode = NetworkManagerMode.Interface;
        NetworkManager.Instance.MessageQueue.Clear();
        try
        {
            game.AcquireToHand(card);
        }
        finally
        {
            NetworkManager.Instance.Mode = NetworkManagerMode.None;
        }
        var sent = NetworkManager.Instance.MessageQueue.ToList();
        NetworkManager.Instance.MessageQueue.Clear();
        Program.Settle();
        Assert.Contains(card, me.hand);
        // The refilled center row is recorded so the replay can be checked to refill it with the
        // same cards.
        string row = Names(game.CenterRowCardList);

        // The reloaded saved state stands in for the other side, which then handles the captured
        // messages in order.
        AppUi.LoadSinglePlayerGame(MySerializer.DeserializeObject<StartGameInfo>(before));
        EngineHost.LoadScene("gameboard");
        Program.Settle();
        ui = AppUi.Find();
        foreach (NetworkMessage m in sent)
            m.HandleMessage(game);
        Program.Settle();
        // The card is looked up by its id, because the reloaded game holds new card objects.
        Assert.Contains(game.FindCard(card.CardId), me.hand);
        Assert.Equal(row, Names(game.CenterRowCardList));
    }

    [Fact]
    public void AScriptedConditionWithBothBoundsHoldsOnlyBetweenThem()
    {
        StartBoard("easy");
        var doc = new System.Xml.XmlDocument();
        doc.LoadXml("<haveAuthority gte='10' lte='20'/>");
        var condition = StarRealms.ScriptedAi.AiScriptPlayItem.Create(doc.DocumentElement);
        // The condition reads its player through a GameAI found in the scene. That GameAI is
        // pointed at the remote player, so changing that player's authority changes what is
        // tested.
        var ai = (GameAI)Object.FindObjectOfType(typeof(GameAI));
        ai.player = game.remotePlayer;
        var ctx = new StarRealms.ScriptedAi.ScriptedAiContext(ai, null);
        // The bounds are 10 and 20: 5 is below them, 15 between and 25 above, so only the middle
        // value holds.
        foreach (var (authority, holds) in new[] { (5, false), (15, true), (25, false) })
        {
            game.remotePlayer.authority = authority;
            Assert.Equal(holds, condition.Execute(ctx));
        }
    }
}
