using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

/// <summary>
/// A computer player's strategy. GameAI plays the turn and asks the behaviour what to do at each
/// step; the abilities ask it (through GameContext.ai) whenever a card wants a choice made. The
/// decisions every strategy must make are abstract here and get their default rules in
/// DarwinAiBehavior; the rest have plain defaults that a strategy may keep.
/// </summary>
public abstract class AiBehavior
{
    /// <summary>
    /// The scene component that plays for this behaviour; AppUi sets it at the start of each of
    /// the computer's turns.
    /// </summary>
    public GameAI ai;

    /// <summary>
    /// Runs once at the start of the computer's turn, before any card is played.
    /// </summary>
    public virtual IEnumerator StartTurnCoroutine()
    {
        yield break;
    }

    /// <summary>
    /// Plays, activates or scraps one card; false when there is nothing more to do, which ends
    /// the play phase.
    /// </summary>
    public abstract bool TryPlayCard();

    /// <summary>
    /// The card to buy next with the given trade, or null to stop buying.
    /// </summary>
    public abstract GameCard TryAcquire(int trade);

    /// <summary>
    /// Makes one attack; false when the combat is spent or can do nothing more.
    /// </summary>
    public abstract bool TrySpendCombat();

    /// <summary>
    /// Makes one attack. Outposts fall first; a killing blow is always taken; otherwise
    /// attackThreshold combat is kept for hitting the opponent directly and only the combat above
    /// it goes to the opponent's other bases, the most valuable one it can destroy first. Whatever
    /// is left hits the opponent. With 5 combat and a threshold of 0 a 5-health base is destroyed;
    /// with a threshold of 10 the 5 combat goes to the opponent instead.
    /// </summary>
    public virtual bool TrySpendCombat(int attackThreshold)
    {
        GameState game = ai.game;
        GamePlayer opp = ai.opponent;
        int combat = ai.player.combat;

        if (combat <= 0)
            return false;

        if (opp.HasOutposts)
        {
            GameCard outpost = GameCardConsiderRec.Consider(opp.RealBases, delegate(GameCard gc) {
                if (!gc.def.isOutpost || gc.def.health > combat)
                    return -1f;
                return BaseKillValue(gc);
            });
            // An outpost that cannot be destroyed blocks every other attack.
            if (outpost == null)
                return false;
            game.AttackCard(outpost);
            return true;
        }

        if (combat >= opp.authority)
        {
            game.AttackCard(null);
            return true;
        }

        int spare = combat - Math.Max(0, attackThreshold);
        GameCard target = GameCardConsiderRec.Consider(opp.RealBases, delegate(GameCard gc) {
            if (gc.def.health > spare)
                return -1f;
            return BaseKillValue(gc);
        });
        if (target != null)
        {
            game.AttackCard(target);
            return true;
        }

        game.AttackCard(null);
        return true;
    }

    /// <summary>
    /// Dearer bases are worth more to destroy; between equal costs the tougher one, which is
    /// harder to destroy later.
    /// </summary>
    private static float BaseKillValue(GameCard gc)
    {
        return gc.def.tradeCost * 10f + gc.def.health;
    }

    /// <summary>
    /// The card to discard from hand; never null while the hand holds a card.
    /// </summary>
    public abstract GameCard ChooseDiscardFromHand();

    /// <summary>
    /// The card to scrap from the owner's hand, or null to scrap none.
    /// </summary>
    public abstract GameCard ChooseScrapFromHand(GameContext ctx);

    /// <summary>
    /// The card to scrap from pl's hand or discard pile, or null to scrap none.
    /// </summary>
    public abstract GameCard TryScrapHandDiscard(GamePlayer pl);

    /// <summary>
    /// The card from cards to scrap before drawing a replacement, or null to stop; count is how
    /// many scraps are still allowed.
    /// </summary>
    public abstract GameCard TryScrapRedraw(GameContext ctx, List<GameCard> cards, int count);

    /// <summary>
    /// The hand card to discard before drawing a replacement, or null to stop; count is how many
    /// discards are still allowed.
    /// </summary>
    public abstract GameCard TryRecycleCard(GameContext ctx, int count);

    /// <summary>
    /// The trade row card to scrap, or null to leave the row as it is.
    /// </summary>
    public abstract GameCard TryScrapTradeRow(GameContext ctx);

    /// <summary>
    /// One of choices; never null.
    /// </summary>
    public abstract ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx);

    /// <summary>
    /// The trade row or explorer card costing at most maxcost to take for free, the dearest one;
    /// null when none qualifies.
    /// </summary>
    public virtual GameCard AcquireCardForFree(GameContext ctx, int maxcost)
    {
        List<GameCard> list = AiLib.BuildConsiders(ctx.card.game, 0, maxcost, true);
        return GameCardConsiderRec.Consider(list, delegate(GameCard gc) {
            return (float)gc.def.tradeCost;
        });
    }

    /// <summary>
    /// The trade row or explorer ship costing at most maxcost to take for free onto the top of
    /// the deck, the dearest one; null when none qualifies.
    /// </summary>
    public virtual GameCard AcquireShipToTop(GameContext ctx, int maxcost)
    {
        List<GameCard> list = AiLib.BuildConsiders(ctx.card.game, 0, maxcost, true);
        return GameCardConsiderRec.Consider(list, delegate(GameCard gc) {
            if (gc.def.cardType != CardType.Ship)
                return -1f;
            return (float)gc.def.tradeCost;
        });
    }

    /// <summary>
    /// The discard pile card to put on top of the deck, the dearest one; null when the pile is
    /// empty.
    /// </summary>
    public virtual GameCard SalvageCard(GameContext ctx)
    {
        return GameCardConsiderRec.Consider(ctx.card.owner.discard, delegate(GameCard gc) {
            if (gc == ctx.card)
                return -1f;
            return (float)gc.def.tradeCost;
        });
    }

    /// <summary>
    /// Lets a behaviour play a card with another ability than the one printed on it; GameAI asks
    /// before each play, activation, ally or scrap. The default keeps the printed one.
    /// </summary>
    public virtual CardAbility SubstituteCardAbility(GameCard gc, CardAbility ab)
    {
        return ab;
    }

    /// <summary>
    /// True to take another pass through the turn (play, buy, attack) instead of ending it now.
    /// </summary>
    public virtual bool OverrideEndTurn()
    {
        return false;
    }

    /// <summary>
    /// The last step of the computer's turn: hands the turn to the other player.
    /// </summary>
    public virtual void EndTurn()
    {
        ai.game.EndTurn();
    }

    /// <summary>
    /// "Easy", "Medium" and "Hard" are the three difficulty levels; any other name is the name of
    /// a behaviour class, with or without its "AiBehavior" suffix and in any letter case, e.g.
    /// "Nemesis", "Heretics_Hard" or "BlobAiBehavior". An unknown name throws.
    /// </summary>
    public static AiBehavior Create(string name)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentException("AiBehavior.Create: no behaviour name given");

        switch (name)
        {
            case "Easy": return new EasyAiBehavior();
            case "Medium": return new MediumAiBehavior();
            case "Hard": return new HardAiBehavior();
        }

        Type t = FindBehaviorType(name + "AiBehavior");
        if (t == null)
            t = FindBehaviorType(name);
        if (t == null)
            throw new ArgumentException("AiBehavior.Create: unknown AI \"" + name + "\"; expected Easy, Medium, Hard or the name of a concrete AiBehavior class, with or without its AiBehavior suffix");

        try
        {
            return (AiBehavior)Activator.CreateInstance(t);
        }
        catch (TargetInvocationException ex)
        {
            // The behaviour's own constructor failed (e.g. a missing ranking file): pass its
            // exception on rather than the reflection wrapper.
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            throw;
        }
    }

    private static Type FindBehaviorType(string typeName)
    {
        Type t = Type.GetType(typeName, false, true);
        if (t == null || t.IsAbstract || !typeof(AiBehavior).IsAssignableFrom(t))
            return null;
        return t;
    }
}
