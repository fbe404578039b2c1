/*
 * Copies a running GameState into plain public fields, turning each player into a
 * StartGamePlayerInfo and each card collection into a StartGameCardInfo list, so that the whole
 * state can be stored and later handed back. The empty constructor leaves every field at its
 * default, to be filled in one by one.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A whole snapshot of a GameState, which GameState.StartGame(mode, info) restores: the format of
/// the saved games and of the online turn data.
/// </summary>
public class StartGameInfo {
    public string Campaign;
    public string Level;
    public int OnlineGameId;
    public int ExpansionBitfield;
    public int CurrentTurn;
    public int CurrentPlayerIndex;
    public uint RandSeed;
    public List<StartGamePlayerInfo> Players;
    public List<StartGameCardInfo> MainDeck;
    public List<StartGameCardInfo> Explorers;
    public List<StartGameCardInfo> CenterRow;
    public List<string> GlobalAlly;
    public int NextAcquireTopDeck;
    public int NextAcqBaseToGame;
    public int blobsPlayedThisTurn;
    public int basesPlayedThisTurn;
    public int authCameFromBases;
    public int tradeCameFromBases;
    public int turnThatPlayedGambit;
    public int maxCombatDealtInOneTurn;
    public int combatDealtThisTurn;
    public int additionalDrawnCards;
    public int totalScrapedCount;
    public List<StartGameCardInfo> purchasedCards;
    public List<StartGameCardInfo> scrapedCards;

    public StartGameInfo() {
    }

    public StartGameInfo(GameState game) {
        // Campaign is null both when there is no campaign and when it is a plain CampaignSetter.
        // Only other campaign types keep their full type name.
        Campaign = game.Campaign == null || game.Campaign.GetType() == typeof(CampaignSetter) ? null : game.Campaign.GetType().FullName;
        Level = game.LevelStr;
        OnlineGameId = game.OnlineGameId;
        ExpansionBitfield = game.StartExpansions.BitField;
        CurrentTurn = game.Turn;
        // IndexOf gives -1 when the current player is not among the players.
        CurrentPlayerIndex = Array.IndexOf(game.players, game.currentPlayer);
        RandSeed = game.rand.Seed;
        Players = new List<StartGamePlayerInfo>();
        foreach (var pl in game.players)
            Players.Add(new StartGamePlayerInfo(pl));
        MainDeck = StartGameCardInfo.FromCards(game.mainDeck);
        Explorers = StartGameCardInfo.FromCards(game.explorerRow);
        CenterRow = StartGameCardInfo.FromCards(game.centerRow);
        // This is a new list, so later changes to the game's ally list don't reach the snapshot.
        GlobalAlly = new List<string>(game.GlobalAlly);
        NextAcquireTopDeck = game.NextAcquireTopDeck;
        NextAcqBaseToGame = game.NextAcqBaseToGame;
        blobsPlayedThisTurn = game.blobsPlayedThisTurn;
        basesPlayedThisTurn = game.basesPlayedThisTurn;
        authCameFromBases = game.authCameFromBases;
        tradeCameFromBases = game.tradeCameFromBases;
        turnThatPlayedGambit = game.turnThatPlayedGambit;
        maxCombatDealtInOneTurn = game.maxCombatDealtInOneTurn;
        // Some fields are named differently from their sources: combatDealtThisTurn comes from
        // combatDealtInThisTurn, and totalScrapedCount from totalScrapHandDiscard.
        combatDealtThisTurn = game.combatDealtInThisTurn;
        additionalDrawnCards = game.additionalDrawnCards;
        totalScrapedCount = game.totalScrapHandDiscard;
        purchasedCards = StartGameCardInfo.FromCards(game.purchasedCards);
        scrapedCards = StartGameCardInfo.FromCards(game.scrapedCards);
    }
}
