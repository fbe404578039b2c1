/*
 * Copies one GamePlayer's name, avatar, totals and card zones into plain fields, passing each zone
 * through StartGameCardInfo.FromCards.
 */
using System.Collections.Generic;

/// <summary>
/// One player of a saved game.
/// </summary>
public class StartGamePlayerInfo {
    public string Name;
    public string Avatar;
    public string aiType;
    public int Authority;
    public int Trade;
    public int Combat;
    public int DiscardAtStart;
    public List<StartGameCardInfo> Deck;
    public List<StartGameCardInfo> Hand;
    public List<StartGameCardInfo> Bases;
    public List<StartGameCardInfo> Discard;
    public List<StartGameCardInfo> Played;
    public List<GamePlayerEffect> gameEffects;

    public StartGamePlayerInfo() {
    }

    public StartGamePlayerInfo(GamePlayer pl) {
        Name = pl.name;
        Avatar = pl.avatar;
        // The AI is kept as its short type name; null marks a player with no AI.
        aiType = pl.ai == null ? null : pl.ai.GetType().Name;
        Authority = pl.authority;
        Trade = pl.trade;
        Combat = pl.combat;
        DiscardAtStart = pl.discardAtStart;
        Deck = StartGameCardInfo.FromCards(pl.deck);
        Hand = StartGameCardInfo.FromCards(pl.hand);
        // Bases are taken from the player's mPermanents.
        Bases = StartGameCardInfo.FromCards(pl.mPermanents);
        Discard = StartGameCardInfo.FromCards(pl.discard);
        Played = StartGameCardInfo.FromCards(pl.played);
        // The effects list is new, but the effect objects in it are the player's own.
        gameEffects = new List<GamePlayerEffect>(pl.effects);
    }
}
