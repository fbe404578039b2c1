using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The default rule-based computer player that the other behaviours refine. It plays its whole
/// hand (bases first, then card draw, then the rest), uses its bases' actions and its allies,
/// scraps cards when that pays, buys the set of affordable cards it rates highest and attacks
/// outposts, then bases, then the opponent.
/// </summary>
public class DarwinAiBehavior: AiBehavior
{
    /// <summary>
    /// Once the opponent's authority is within this much of the computer's combat, all of it
    /// goes at the opponent rather than at bases.
    /// </summary>
    private const int DirectAttackMargin = 10;

    /// <summary>
    /// The rule-based play first, then the scraps that pay off now.
    /// </summary>
    public override bool TryPlayCard()
    {
        if (BasicTryPlayCard())
            return true;
        return TryUsefulScrap();
    }

    /// <summary>
    /// One step of plain play: bases from hand (their faction makes allies of what follows), then
    /// ships that draw, then redraw actions while the hand still holds starters to swap, then the
    /// rest of the hand with cards that copy others last, then base actions, then allies.
    /// </summary>
    protected bool BasicTryPlayCard()
    {
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.IsBase;
        }))
            return true;

        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.HasPlayAbility(typeof(DrawCardAbility)) && gc.def.beforePlayAbility.IsNull();
        }))
            return true;

        if (StarterCount(ai.player.hand) > 0 && ai.ActivateBases(delegate(GameCard gc) {
            return IsRedrawAbility(gc.def.actionAbility);
        }))
            return true;

        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.beforePlayAbility.IsNull();
        }))
            return true;

        if (ai.PlayCards(delegate(GameCard gc) {
            return true;
        }))
            return true;

        if (ai.ActivateBases(delegate(GameCard gc) {
            return true;
        }))
            return true;

        if (ai.ActivateAlly(delegate(GameCard gc) {
            return true;
        }))
            return true;

        return false;
    }

    /// <summary>
    /// Scraps one card in play when it pays now: combat scraps that finish the opponent off,
    /// heroes that wake an ally or whose effect is needed, gambits, trade scraps that buy a better
    /// card, and cheap combat ships (Explorers most of all) once their scrap is worth more than
    /// keeping them.
    /// </summary>
    private bool TryUsefulScrap()
    {
        GamePlayer pl = ai.player;

        if (CanFinishWithScraps())
        {
            if (ai.ScrapCards(delegate(GameCard gc) {
                return gc.def.scrapAbility.GetPotentialCombatGain() > 0;
            }))
                return true;
        }

        if (ai.ScrapCards(delegate(GameCard gc) {
            return gc.def.cardType == CardType.Hero && IsHeroScrapUseful(gc);
        }))
            return true;

        if (ai.ScrapCards(delegate(GameCard gc) {
            return gc.def.IsGambit && IsGambitScrapUseful(gc);
        }))
            return true;

        if (ai.ScrapCards(delegate(GameCard gc) {
            if (gc.def.IsGambit || gc.def.cardType == CardType.Hero)
                return false;
            int trade = gc.def.scrapAbility.GetPotentialTradeGain();
            return trade > 0 && IsTradeUseful(trade, gc.def.IsBase ? 6 : 5);
        }))
            return true;

        if (ai.ScrapCards(delegate(GameCard gc) {
            if (gc.def.cardType != CardType.Ship || gc.def.tradeCost > 2)
                return false;
            int combat = gc.def.scrapAbility.GetPotentialCombatGain();
            if (combat <= 0)
                return false;
            if (gc.def.name == "Explorer" && ai.GetCount("TradeCard") >= 4)
                return true;
            return ai.IsCombatUsefulToKillBases(pl, pl.combat, combat);
        }))
            return true;

        return false;
    }

    /// <summary>
    /// True when the combat in hand falls short of breaking every outpost and the opponent's
    /// authority, and the combat scraps in play make up the difference.
    /// </summary>
    private bool CanFinishWithScraps()
    {
        GamePlayer pl = ai.player;
        GamePlayer opp = ai.opponent;
        int need = opp.authority;
        foreach (GameCard gc in opp.RealBases)
        {
            if (gc.def.isOutpost)
                need += gc.def.health;
        }
        if (pl.combat >= need)
            return false;

        int combat = pl.combat;
        foreach (GameCard gc in pl.played)
            combat += gc.def.scrapAbility.GetPotentialCombatGain();
        foreach (GameCard gc in pl.Permanents)
            combat += gc.def.scrapAbility.GetPotentialCombatGain();
        return combat >= need;
    }

    /// <summary>
    /// A hero is scrapped when it makes an ally of a card in play whose ally is not yet available,
    /// or when its combat destroys a base or its authority is badly needed.
    /// </summary>
    private bool IsHeroScrapUseful(GameCard hero)
    {
        GamePlayer pl = ai.player;
        if (!ai.game.GlobalAlly.Contains(hero.def.faction))
        {
            List<GameCard> inPlay = new List<GameCard>(pl.played);
            inPlay.AddRange(pl.Permanents);
            foreach (GameCard gc in inPlay)
            {
                if (gc != hero && gc.HasFaction(hero.def.faction) && !gc.def.allyAbility.IsNull()
                    && !gc.allyAvailable && !gc.allyActivated)
                    return true;
            }
        }

        int combat = hero.def.scrapAbility.GetPotentialCombatGain();
        if (combat > 0 && ai.IsCombatUsefulToKillBases(pl, pl.combat, combat))
            return true;

        if (hero.def.scrapAbility.HasAbility(typeof(AddAuthorityAbility)) && pl.authority <= 15)
            return true;

        return false;
    }

    /// <summary>
    /// A gambit that protects while it stays (it has a trigger) is kept; one that salvages waits
    /// for a card bought this turn; one that destroys a base needs a base to destroy; combat
    /// waits for a base it can destroy, trade for a better card it can buy, a free card for one
    /// worth taking. The rest (draw, authority) are used at once.
    /// </summary>
    private bool IsGambitScrapUseful(GameCard gambit)
    {
        CardAbility ab = gambit.def.scrapAbility;
        GamePlayer pl = ai.player;

        if (gambit.def.triggerAbility.GetType() != typeof(TriggerAbility))
            return false;
        if (ab.HasAbility(typeof(FromDiscardToDeckTopAbility)))
            return false;
        if (ab.HasAbility(typeof(DestroyTargetBaseAbility)))
            return ai.opponent.RealBaseCount > 0;

        int combat = ab.GetPotentialCombatGain();
        if (combat > 0)
            return ai.IsCombatUsefulToKillBases(pl, pl.combat, combat);

        int trade = ab.GetPotentialTradeGain();
        if (trade > 0)
            return IsTradeUseful(trade, 3);

        AcquireCardForFreeAbility free = ab as AcquireCardForFreeAbility;
        if (free != null)
        {
            return AiLib.BuildConsiders(ai.game, free.mMaxCost - 1, free.mMaxCost, false).Count > 0;
        }

        return true;
    }

    /// <summary>
    /// True when extra trade lets the computer buy a card costing at least minCost that its trade
    /// alone cannot pay for.
    /// </summary>
    private bool IsTradeUseful(int extra, int minCost)
    {
        int trade = ai.player.trade;
        List<GameCard> list = AiLib.BuildConsiders(ai.game, Math.Max(minCost, trade + 1), trade + extra, false);
        return list.Count > 0;
    }

    private static bool IsRedrawAbility(CardAbility ab)
    {
        return ab.HasAbility(typeof(DiscardHandAndRedrawAbility)) || ab.HasAbility(typeof(ScrapAndRedrawAbility))
            || ab.HasAbility(typeof(DrawAndDiscardAbility));
    }

    private static int StarterCount(IEnumerable<GameCard> cards)
    {
        int n = 0;
        foreach (GameCard gc in cards)
        {
            if (gc.def.name == "Scout" || gc.def.name == "Viper")
                n++;
        }
        return n;
    }

    /// <summary>
    /// Runs after each buy: a gambit that salvages puts the card just bought (or the dearest in
    /// the discard pile) on top of the deck.
    /// </summary>
    public virtual bool TryPlayCardAfterAcquire()
    {
        return ai.ScrapCards(delegate(GameCard gc) {
            if (!gc.def.IsGambit || !gc.def.scrapAbility.HasAbility(typeof(FromDiscardToDeckTopAbility)))
                return false;
            return GameAI.AnyCards(ai.player.discard, delegate(GameCard d) {
                return d.def.tradeCost >= 3;
            });
        });
    }

    /// <summary>
    /// Whether to go back to playing after each buy; the play loop ends at once when nothing is
    /// left to play.
    /// </summary>
    public virtual bool ContinuePlayingCards()
    {
        return true;
    }

    /// <summary>
    /// The combat kept for attacking the opponent directly (see AiBehavior.TrySpendCombat(int)):
    /// all of it in kill mode or when the opponent's authority is within DirectAttackMargin of
    /// it, otherwise none, so bases are destroyed first.
    /// </summary>
    public virtual int GetDirectAttackCombat()
    {
        RankingAiBehavior ranking = this as RankingAiBehavior;
        if ((ranking != null && ranking.IsKillMode) || ai.opponent.authority <= ai.player.combat + DirectAttackMargin)
            return ai.player.combat;
        return 0;
    }

    public override bool TrySpendCombat()
    {
        return TrySpendCombat(GetDirectAttackCombat());
    }

    /// <summary>
    /// Buys the dearest card of the best-rated set the trade pays for; the next call, with the
    /// trade left, buys the next.
    /// </summary>
    public override GameCard TryAcquire(int trade)
    {
        List<GameCard> considers = AiLib.BuildConsiders(ai.game, 0, trade, true);
        if (considers.Count == 0)
            return null;

        ai.SetupCounts();
        List<GameCard> buy = GameAI.Consider(trade, considers, BuyRating);
        if (buy.Count == 0)
            return null;

        buy.Sort(delegate(GameCard x, GameCard y) {
            return y.def.tradeCost.CompareTo(x.def.tradeCost);
        });
        return buy[0];
    }

    /// <summary>
    /// 10 per point of cost, 3 per card of the same faction owned, and 1 per starter card owned
    /// for cards that scrap cards. Explorers rate 8 (4 late in the game), below any real card.
    /// </summary>
    private float BuyRating(GameCard gc)
    {
        if (gc.def.name == "Explorer")
            return ai.game.Turn > 16 ? 4f : 8f;

        float r = gc.def.tradeCost * 10f;
        foreach (string faction in gc.def.factions)
        {
            if (faction != "Unaligned")
                r += ai.GetCount(faction) * 3f;
        }
        if (gc.def.HasAbility(typeof(ScrapHandDiscardAbility)) || gc.def.HasAbility(typeof(ScrapHandAbility))
            || gc.def.HasAbility(typeof(ScrapAndRedrawAbility)))
            r += ai.GetCount("Basic");
        return r;
    }

    /// <summary>
    /// Starters go first (Vipers, Scouts, then Explorers), then the cheapest card.
    /// </summary>
    public override GameCard ChooseDiscardFromHand()
    {
        return GameCardConsiderRec.Consider(ai.player.hand, delegate(GameCard gc) {
            if (gc.def.name == "Viper")
                return 30f;
            if (gc.def.name == "Scout")
                return 29f;
            if (gc.def.name == "Explorer")
                return 28f;
            return Math.Max(0f, 20f - 2f * gc.def.tradeCost);
        });
    }

    /// <summary>
    /// Vipers, and Scouts once the deck has two other cards that give trade; from the discard
    /// pile first so the hand keeps its cards. -1 for anything else, which is kept.
    /// </summary>
    private float StarterScrapRating(GameCard gc, GameContext ctx)
    {
        if (ctx != null && gc == ctx.card)
            return -1f;
        bool inDiscard = gc.loc == CardLoc.Discard;
        if (gc.def.name == "Viper")
            return inDiscard ? 5f : 3f;
        if (gc.def.name == "Scout" && ai.GetCount("TradeCard") >= 2)
            return inDiscard ? 4f : 2f;
        return -1f;
    }

    public override GameCard ChooseScrapFromHand(GameContext ctx)
    {
        return GameCardConsiderRec.Consider(ctx.card.owner.hand, delegate(GameCard gc) {
            return StarterScrapRating(gc, ctx);
        });
    }

    public override GameCard TryScrapHandDiscard(GamePlayer pl)
    {
        List<GameCard> list = new List<GameCard>(pl.hand);
        list.AddRange(pl.discard);
        return GameCardConsiderRec.Consider(list, delegate(GameCard gc) {
            return StarterScrapRating(gc, null);
        });
    }

    public override GameCard TryScrapRedraw(GameContext ctx, List<GameCard> cards, int count)
    {
        return GameCardConsiderRec.Consider(cards, delegate(GameCard gc) {
            return StarterScrapRating(gc, ctx);
        });
    }

    /// <summary>
    /// Swaps Vipers, then Scouts, for new cards.
    /// </summary>
    public override GameCard TryRecycleCard(GameContext ctx, int count)
    {
        return GameCardConsiderRec.Consider(ctx.card.owner.hand, delegate(GameCard gc) {
            if (gc == ctx.card)
                return -1f;
            if (gc.def.name == "Viper")
                return 2f;
            if (gc.def.name == "Scout")
                return 1f;
            return -1f;
        });
    }

    /// <summary>
    /// Takes away the card the opponent wants most: cost, plus 2 for each card of its faction the
    /// opponent owns, less 2 for each the computer owns; nothing when every card rates below 0.
    /// </summary>
    public override GameCard TryScrapTradeRow(GameContext ctx)
    {
        ai.SetupCounts();
        return GameCardConsiderRec.Consider(ai.game.CenterRowCardList, delegate(GameCard gc) {
            return gc.def.tradeCost + 2f * ai.GetCount("opp:" + gc.def.faction) - 2f * ai.GetCount(gc.def.faction);
        });
    }

    /// <summary>
    /// Rates each choice by what it gives now: combat (more when it destroys a base or wins),
    /// trade (more when it buys a dearer card), authority (more when low), redraws for the
    /// starters in hand, draws, and for a faction choice the cards of that faction in play and
    /// in hand.
    /// </summary>
    public override ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx)
    {
        ChoiceItem best = (ChoiceItem)ObjectConsiderRec.ConsiderObjects(new List<object>(choices), delegate(object obj) {
            return ChoiceRating((ChoiceItem)obj);
        });
        return best != null ? best : choices[0];
    }

    private float ChoiceRating(ChoiceItem choice)
    {
        CardAbility ab = choice.Ability;
        GamePlayer pl = ai.player;
        float r = 0f;

        int combat = ab.GetPotentialCombatGain();
        if (combat > 0)
        {
            r += combat * 1.2f;
            if (ai.IsCombatUsefulToKillBases(pl, pl.combat, combat))
                r += 3f;
            if (!ai.opponent.HasOutposts && ai.opponent.authority <= pl.combat + combat)
                r += 10f;
        }

        int trade = ab.GetPotentialTradeGain();
        if (trade > 0)
        {
            r += trade * 1.2f;
            if (IsTradeUseful(trade, 0))
                r += 3f;
        }

        if (ab.HasAbility(typeof(AddAuthorityAbility)))
            r += pl.authority < 15 ? 8f : (pl.authority < 30 ? 4f : 2f);

        if (ab.HasAbility(typeof(DiscardHandAndRedrawAbility)))
            r += 2f * StarterCount(pl.hand);

        if (ab.HasAbility(typeof(DrawForEachBlobPlayedAbility)))
            r += 3f * ai.game.blobsPlayedThisTurn;

        if (ab.HasAbility(typeof(DrawCardAbility)))
            r += 3f;

        string faction = AddedFaction(ab);
        if (faction != null)
        {
            List<GameCard> cards = new List<GameCard>(pl.played);
            cards.AddRange(pl.Permanents);
            cards.AddRange(pl.hand);
            foreach (GameCard gc in cards)
            {
                if (gc.HasFaction(faction))
                    r += 1f;
            }
        }

        return r;
    }

    /// <summary>
    /// The faction an AddFactionAbility in ab (directly or in a sequence) gives; null when none.
    /// </summary>
    private static string AddedFaction(CardAbility ab)
    {
        AddFactionAbility add = ab as AddFactionAbility;
        if (add != null)
            return add.Faction;
        SeqAbility seq = ab as SeqAbility;
        if (seq != null)
        {
            foreach (CardAbility a in seq.mAbilities)
            {
                add = a as AddFactionAbility;
                if (add != null)
                    return add.Faction;
            }
        }
        return null;
    }
}
