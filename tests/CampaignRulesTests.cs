/*
 * Checks each campaign mission's special rules by starting levels as a mission's Accept would and
 * then reading card definitions, player values and game state. Card costs are read from the shared
 * CardDefs instance, so each StartLevel is expected to apply its own mission's changes and drop
 * those of the level before, as the return to level1 shows. Other tests drive turn hooks, boss
 * authority, achievement trackers and level files directly or through console cheats.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class CampaignRulesTests : BoardTest
{
    [Fact]
    public void CostRulesLowerTheirFactionsCardsButNotBelowOne()
    {
        // The expected values are costs after this mission's reduction; a card the reduction would
        // take under 1 stays at 1.
        StartLevel("levels/c6m2");
        Assert.IsType<CampaignC6M2>(game.Campaign);
        Assert.Equal(1, CardDefs.Instance.GetDef("Cutter").tradeCost);
        Assert.Equal(5, CardDefs.Instance.GetDef("Battlecruiser").tradeCost);
        Assert.Equal(6, CardDefs.Instance.GetDef("Dreadnaught").tradeCost);
        Assert.Equal(1, CardDefs.Instance.GetDef("Imperial Fighter").tradeCost);

        StartLevel("levels/c6m3");
        Assert.Equal(1, CardDefs.Instance.GetDef("Federation Shuttle").tradeCost);
        Assert.Equal(6, CardDefs.Instance.GetDef("Command Ship").tradeCost);
        Assert.Equal(4, CardDefs.Instance.GetDef("Barter World").tradeCost);

        // An ordinary level restores the unchanged cost, so reductions do not stay in the shared
        // definitions.
        StartLevel("levels/level1");
        Assert.Equal(2, CardDefs.Instance.GetDef("Cutter").tradeCost);
    }

    [Fact]
    public void TheOtherMissionRulesChangeWhatTheirCodeSays()
    {
        // Both missions give Battle Pod the same cost but Supply Bot different ones, so each level
        // applies its own rule set.
        StartLevel("levels/c7m1");
        Assert.Equal(1, CardDefs.Instance.GetDef("Battle Pod").tradeCost);
        Assert.Equal(3, CardDefs.Instance.GetDef("Supply Bot").tradeCost);
        StartLevel("levels/c7m6");
        Assert.Equal(1, CardDefs.Instance.GetDef("Battle Pod").tradeCost);
        Assert.Equal(2, CardDefs.Instance.GetDef("Supply Bot").tradeCost);

        StartLevel("levels/c6m6");
        GamePlayer ai = game.remotePlayer;
        // Setting currentPlayer and calling StartTurn runs only the campaign's turn hook, not a
        // played turn; the computer gains 2 combat and 1 trade here.
        game.currentPlayer = ai;
        game.Campaign.StartTurn(game);
        Assert.Equal((2, 1), (ai.combat, ai.trade));
        game.currentPlayer = me;
        // Combat is zeroed first so any gain from the hook for the local player would show.
        me.combat = 0;
        game.Campaign.StartTurn(game);
        Assert.Equal(0, me.combat);

        StartLevel("levels/c6boss-hard");
        // The proposed new authority is checked against the boss's current value: a lower value is
        // refused, a higher one allowed, and zero allowed.
        Assert.False(game.Campaign.IsChangeApplicable(game.remotePlayer, PlayerVar.Authority, game.remotePlayer.authority - 1));
        Assert.True(game.Campaign.IsChangeApplicable(game.remotePlayer, PlayerVar.Authority, game.remotePlayer.authority + 1));
        Assert.True(game.Campaign.IsChangeApplicable(game.remotePlayer, PlayerVar.Authority, 0));
    }

    [Fact]
    public void TurnRulesGiveTradeEachTurnAndRefillByAuthority()
    {
        StartLevel("levels/c6m1");
        // This mission gives the local player 2 trade at the start, its hard version 1, and event
        // cards are expected in the deck or trade row.
        Assert.Equal(2, me.trade);
        Assert.Contains(game.mainDeck.Concat(game.CenterRowCardList), c => c.def.cardType == CardType.SrEvent);

        StartLevel("levels/c6m1-hard");
        Assert.Equal(1, me.trade);

        StartLevel("levels/c6m4");
        // Authority is set before the turn ends; in this mission the refill depends on authority,
        // and at 30 the new hand holds six cards.
        Console("auth 30");
        Click("Play All");
        EndTurn();
        Assert.Equal(6, me.hand.Count);
    }

    [Fact]
    public void BasesBoughtInTheirMissionGoToTheHand()
    {
        StartLevel("levels/level2");
        Console("trade 20");
        // Falls back to the first explorer when the row has no ship; a bought ship still goes to
        // the discard pile.
        GameCard ship = game.CenterRowCardList.FirstOrDefault(c => c.def.cardType == CardType.Ship) ?? game.explorerRow[0];
        Click(ship.gameObject.name);
        Assert.Contains(ship, me.discard);
        Console("ct Trading Post");
        Console("rot");
        // After the console commands a base is expected in the trade row, and buying it puts it
        // straight into the hand.
        GameCard tradingBase = game.CenterRowCardList.First(c => c.def.cardType == CardType.Base);
        Click(tradingBase.gameObject.name);
        Assert.Contains(tradingBase, me.hand);
    }

    [Fact]
    public void BossesOnlyFallToABlowThatFinishesThem()
    {
        StartLevel("levels/c6boss");
        GamePlayer boss = game.remotePlayer;
        int authority = boss.authority;
        // One combat short of the boss's authority leaves it unchanged rather than lowering it;
        // exactly its authority ends the game.
        Console("combat " + (authority - 1));
        Click("OppPlayer");
        Assert.Equal(authority, boss.authority);
        Console("combat " + authority);
        Click("OppPlayer");
        Assert.True(game.IsEnded);

        StartLevel("levels/c7boss");
        GameCard conduit = game.remotePlayer.mPermanents.Single(c => c.def.name == "Plasma Conduit");
        // The conduit is an outpost scrapped on destruction, so after the attack it is in neither
        // the permanents nor the discard pile.
        Assert.True(conduit.def.isOutpost && conduit.def.scrapOnDestroy);
        Console("combat 20");
        Click(conduit.gameObject.name);
        Assert.DoesNotContain(conduit, game.remotePlayer.mPermanents.Concat(game.remotePlayer.discard));
    }

    [Fact]
    public void AchievementTrackersScoreTheTierAWonGameReached()
    {
        StartLevel("levels/level1");
        // Turn and authority are set directly: the score falls from 3 to 2 when authority drops
        // from 40 to 20, and to 1 when the game runs to turn 30.
        game.Turn = 10;
        me.authority = 40;
        Assert.Equal(3, Achievements.Instance.ComputeAchievements(game));
        me.authority = 20;
        Assert.Equal(2, Achievements.Instance.ComputeAchievements(game));
        game.Turn = 30;
        Assert.Equal(1, Achievements.Instance.ComputeAchievements(game));

        var doc = new XmlDocument();
        // False before and true after two console additions means the StarEmpire count went from
        // one or two to more than two, if each command adds one card.
        doc.LoadXml("<cardInDeck faction='StarEmpire' morethan='2'/>");
        var tracker = new CardInDeckTracker();
        tracker.Parse(doc.DocumentElement);
        Assert.False(tracker.IsAchieved(game));
        Console("c Imperial Fighter");
        Console("c Imperial Fighter");
        Assert.True(tracker.IsAchieved(game));
        // A turn element with no bound attribute is expected to be rejected with a UnityException.
        Assert.Throws<UnityException>(() => new TurnTracker().Parse(Doc("<turn/>")));
    }

    [Fact]
    public void TheComputerDestroysOnlyABaseTheTargetingRulesAllow()
    {
        StartLevel("levels/c7boss");
        GameCard conduit = game.CreateCardIntoGame("Plasma Conduit", me, me.mPermanents, CardLoc.Base);
        GamePlayer ai = game.remotePlayer;
        GameCard mech = game.CreateCardIntoGame("Missile Mech", ai, ai.hand, CardLoc.Hand);
        Program.Settle();
        Click("Play All");
        EndTurn();
        Assert.Contains(mech, ai.discard);
        Assert.Contains(conduit, me.mPermanents);
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    [Fact]
    public void ALevelSavedAndLoadedAgainKeepsItsShuffleAndDraw()
    {
        // GAME_DATA_PATH must be set; Path.Combine throws when it is null.
        string path = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "level.xml");
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path, "<level name='Drill'><cutscene header='Drill'><synopsis><li>Win.</li></synopsis><story><p>Go.</p></story>"
            + "<rules><p>Standard.</p></rules></cutscene><achievements><achievement exp='Win' star='1'><turn lessthan='999'/></achievement>"
            + "<achievement exp='Fast' star='2'><turn lessthan='20'/></achievement><achievement exp='Faster' star='3'><turn lessthan='10'/></achievement>"
            + "</achievements><tradedeck/><player name='You' avatar='Scout'><deck shuffle='false'><card qty='10' name='Scout'/></deck></player>"
            + "<player name='Drone' avatar='Trade Bot' ai='Easy'/></level>");
        var level = new GameObject("Level").AddComponent<SrLevel>();
        level.LoadXml(path);
        Assert.False(level.Player1.ShuffleDeck);
        // Only the second player's StartDraw is changed before Save; after reloading, the first
        // keeps 3 with no such setting in the file, the second keeps 4, and shuffle stays off.
        level.Player2.StartDraw = 4;
        level.Save();

        level.LoadXml(path);
        Assert.False(level.Player1.ShuffleDeck);
        Assert.Equal((3, 4), (level.Player1.StartDraw, level.Player2.StartDraw));
    }

    /// <summary>
    /// Returns the root element, the node the trackers' Parse takes.
    /// </summary>
    static XmlNode Doc(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }
}
