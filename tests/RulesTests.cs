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
        int hand = me.hand.Count, combat = me.combat;
        Click("Blob Fighter");
        Assert.Equal(combat + 3, me.combat);
        Assert.Equal(hand - 1, me.hand.Count);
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
        Program.Settle();
        Console("combat 8");
        int authority = opp.authority;

        Click("OppPlayer");
        Assert.Equal(authority, opp.authority);
        Assert.Contains("Must attack outpost first", messages);

        Click(outpost.gameObject.name);
        Assert.Contains(outpost, opp.discard);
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
        var both = new StartGameInfo(game);
        both.Players.Single(p => p.aiType == null).aiType = "Medium";
        AppUi.LoadSinglePlayerGame(both);
        EngineHost.LoadScene("gameboard");
        EngineHost.Frame();
        ui = AppUi.Find();
        bool ended = EngineHost.RunUntil(() =>
        {
            foreach (GamePlayer p in game.players)
                Assert.True(p.trade >= 0 && p.combat >= 0, p + " spent what it did not have");
            return game.IsEnded;
        }, 100000);
        Assert.True(ended, "still at turn " + game.Turn);
        Assert.NotNull(game.Winner);
        var all = game.players.SelectMany(p => p.hand.Concat(p.deck).Concat(p.played).Concat(p.discard).Concat(p.mPermanents)).ToList();
        Assert.Equal(all.Count, all.Distinct().Count());
        Assert.All(game.players, p => Assert.All(p.discard, c => Assert.Equal(CardLoc.Discard, c.loc)));
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void AGameStateSavedAndRestoredIsTheSame()
    {
        StartBoard("easy");
        Click("Play All");
        me.effects.Add(new DiscardCardGameEffect { Value = 2, ScrapCard = true });
        var saved = new StartGameInfo(game);

        var restored = new GameState();
        restored.StartGame(GameMode.SinglePlayer, MySerializer.DeserializeObject<StartGameInfo>(MySerializer.SerializeObject(saved)));

        for (int i = 0; i < 2; i++)
        {
            GamePlayer a = game.players[i], b = restored.players[i];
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
        Assert.Equal(game.rand.Next(), restored.rand.Next());
    }

    [Fact]
    public void TheTradeDeckHoldsTheChosenExpansions()
    {
        var game = new GameState();
        var deck = new List<GameCard>();
        new CampaignSetter().CreateTradeDeck(game, deck, new SelectedExpansions());
        Assert.Equal(80, deck.Count);

        var all = new SelectedExpansions { CrisisBasesAndShips = true, GambitsShipsOnly = true, CrisisFleets = true, CrisisEvents = true, CrisisHeroes = true };
        deck.Clear();
        new CampaignSetter().CreateTradeDeck(game, deck, all);
        Assert.Equal(143, deck.Count);
    }
}
