using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene component that plays the computer's turn. AppUi binds it to the game, the computer
/// player and that player's behaviour at the start of each computer turn and calls StartAi; the
/// turn then runs as a coroutine that asks the behaviour what to do and does it through the same
/// GameState calls a person's input reaches, waiting for the board's animations after each step.
/// It also offers the card queries and actions the behaviours share.
/// </summary>
public class GameAI : MonoBehaviour
{
    public GameState game;
    public GamePlayer player;
    public GamePlayer opponent;
    public AiBehavior behavior;

    /// <summary>
    /// Caps each loop of the turn, so a behaviour that keeps reporting success without changing
    /// anything cannot hang the game.
    /// </summary>
    private const int MaxStepsPerPhase = 60;
    private const int MaxPasses = 4;

    private Coroutine mTurn;
    private bool mActed;
    private Dictionary<string, int> mCounts;

    /// <summary>
    /// Starts the computer's turn; game, player and behavior must be set.
    /// </summary>
    public void StartAi()
    {
        opponent = game.players[0] == player ? game.players[1] : game.players[0];
        mCounts = null;
        if (mTurn != null)
            StopCoroutine(mTurn);
        mTurn = StartCoroutine(TurnCoroutine());
    }

    /// <summary>
    /// Start of turn (forced discards, queued effects, automatic abilities, the behaviour's own
    /// start), then passes of play, buy and attack until a pass changes nothing and the behaviour
    /// does not ask for another, then the end of the turn.
    /// </summary>
    private IEnumerator TurnCoroutine()
    {
        // The turn begins on the next frame, so StartAi returns to the board at once even when
        // it is called while the previous turn is ending.
        yield return null;
        yield return StartCoroutine(game.Ui.WaitAnim());
        if (game.IsEnded)
            yield break;

        SetupCounts();
        DiscardAtStart();
        // Effects queued for this player run before the automatic abilities: one that removes a
        // base must not do so while AutoTriggerAbilities walks the bases.
        game.AI_HandleEffects();
        game.AutoTriggerAbilities();
        game.AI_HandleEffects();
        yield return StartCoroutine(game.Ui.WaitAnim());
        if (game.IsEnded)
            yield break;

        yield return StartCoroutine(behavior.StartTurnCoroutine());
        yield return StartCoroutine(game.Ui.WaitAnim());

        for (int pass = 0; pass < MaxPasses; pass++)
        {
            if (game.IsEnded)
                yield break;
            mActed = false;
            yield return StartCoroutine(PlayPhase());
            yield return StartCoroutine(AcquirePhase());
            yield return StartCoroutine(CombatPhase());
            if (game.IsEnded)
                yield break;
            if (!mActed && !behavior.OverrideEndTurn())
                break;
        }

        yield return StartCoroutine(game.Ui.WaitAnim());
        if (game.IsEnded)
            yield break;
        // Ending the turn rebinds this component for the next turn, so nothing may follow it.
        behavior.EndTurn();
    }

    /// <summary>
    /// The computer has no discard prompt: it discards the cards its behaviour picks and clears
    /// the count.
    /// </summary>
    private void DiscardAtStart()
    {
        int count = Math.Min(player.discardAtStart, player.hand.Count);
        for (int i = 0; i < count; i++)
        {
            GameCard gc = behavior.ChooseDiscardFromHand();
            if (gc == null)
                break;
            game.ShowMessage("Discarding " + gc.def.name, null);
            game.DiscardCard(gc);
        }
        if (player.discardAtStart != 0)
            game.DiscardAtStart(player, -player.discardAtStart, null);
    }

    private IEnumerator PlayPhase()
    {
        for (int i = 0; i < MaxStepsPerPhase; i++)
        {
            if (game.IsEnded || !behavior.TryPlayCard())
                break;
            game.AI_HandleEffects();
            mActed = true;
            yield return StartCoroutine(game.Ui.WaitAnim());
        }
    }

    /// <summary>
    /// Buys until the behaviour stops; after each buy a DarwinAiBehavior may play on (e.g. salvage
    /// the card just bought) before the next one.
    /// </summary>
    private IEnumerator AcquirePhase()
    {
        for (int i = 0; i < MaxStepsPerPhase; i++)
        {
            if (game.IsEnded)
                yield break;
            GameCard gc = behavior.TryAcquire(player.trade);
            if (gc == null || !game.AcquireCard(gc))
                yield break;
            game.AI_HandleEffects();
            mActed = true;
            SetupCounts();
            yield return StartCoroutine(game.Ui.WaitAnim());

            DarwinAiBehavior darwin = Darwin;
            if (darwin == null)
                continue;
            for (int j = 0; j < MaxStepsPerPhase && !game.IsEnded && darwin.TryPlayCardAfterAcquire(); j++)
            {
                game.AI_HandleEffects();
                yield return StartCoroutine(game.Ui.WaitAnim());
            }
            if (darwin.ContinuePlayingCards())
                yield return StartCoroutine(PlayPhase());
        }
    }

    private IEnumerator CombatPhase()
    {
        for (int i = 0; i < MaxStepsPerPhase; i++)
        {
            if (game.IsEnded || player.combat <= 0)
                yield break;
            int combat = player.combat;
            int authority = opponent.authority;
            int bases = opponent.mPermanents.Count;
            if (!behavior.TrySpendCombat())
                yield break;
            game.AI_HandleEffects();
            mActed = true;
            yield return StartCoroutine(game.Ui.WaitAnim());
            if (player.combat == combat && opponent.authority == authority && opponent.mPermanents.Count == bases)
                yield break;
        }
    }

    /// <summary>
    /// The DarwinAiBehavior that plays, looking inside a HardAiBehavior; null for other
    /// behaviours.
    /// </summary>
    private DarwinAiBehavior Darwin
    {
        get
        {
            DarwinAiBehavior darwin = behavior as DarwinAiBehavior;
            if (darwin == null && behavior is HardAiBehavior)
                darwin = ((HardAiBehavior)behavior).InnerBehavior as DarwinAiBehavior;
            return darwin;
        }
    }

    /// <summary>
    /// Plays, activates, triggers the ally of or scraps gc, with the ability the behaviour
    /// substitutes; a substitute is put on a copy of the card's definition that the card drops at
    /// the end of the turn.
    /// </summary>
    private void DoPlay(GameCard gc, PlayCardMode mode)
    {
        CardAbility ab = gc.def.GetAbility(mode);
        CardAbility sub = behavior.SubstituteCardAbility(gc, ab);
        if (sub != null && sub != ab)
        {
            if (gc.origDef == null)
                gc.origDef = gc.def;
            gc.def = gc.def.Clone();
            switch (mode)
            {
                case PlayCardMode.Activate: gc.def.actionAbility = sub; break;
                case PlayCardMode.Ally: gc.def.allyAbility = sub; break;
                case PlayCardMode.Scrap: gc.def.scrapAbility = sub; break;
                default: gc.def.playAbility = sub; break;
            }
        }
        Debug.Log("AI " + mode + ": " + gc);
        game.PlayCard(gc, mode, null);
        game.AI_HandleEffects();
    }

    /// <summary>
    /// Plays the first hand card that pred accepts; false when it accepts none.
    /// </summary>
    public bool PlayCards(GameCardFilterDelegate pred)
    {
        foreach (GameCard gc in new List<GameCard>(player.hand))
        {
            if (pred(gc))
            {
                DoPlay(gc, PlayCardMode.Play);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scraps the first card in play named name (played ships, bases, heroes and gambits) that
    /// has a scrap ability and that pred accepts; false when there is none.
    /// </summary>
    public bool ScrapCards(string name, GameCardFilterDelegate pred)
    {
        return ScrapCards(delegate(GameCard gc) {
            return gc.def.name == name && pred(gc);
        });
    }

    /// <summary>
    /// Scraps the first card in play with a scrap ability that pred accepts; false when there is
    /// none. A predicate that scraps the card itself counts as done.
    /// </summary>
    public bool ScrapCards(GameCardFilterDelegate pred)
    {
        List<GameCard> cards = new List<GameCard>(player.played);
        cards.AddRange(player.Permanents);
        foreach (GameCard gc in cards)
        {
            if (!gc.def.HasScrapAbility() || !pred(gc))
                continue;
            if (gc.loc == CardLoc.Played || gc.loc == CardLoc.Base)
                DoPlay(gc, PlayCardMode.Scrap);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the action of the first card in the base row (bases, heroes, gambits) whose action is
    /// available and useful and that pred accepts; false when there is none.
    /// </summary>
    public bool ActivateBases(GameCardFilterDelegate pred)
    {
        foreach (GameCard gc in new List<GameCard>(player.Permanents))
        {
            if (gc.IsActionAvailable() && pred(gc))
            {
                DoPlay(gc, PlayCardMode.Activate);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the ally ability of the first played ship or base whose ally is available and useful
    /// and that pred accepts; false when there is none.
    /// </summary>
    public bool ActivateAlly(GameCardFilterDelegate pred)
    {
        List<GameCard> cards = new List<GameCard>(player.played);
        cards.AddRange(player.Permanents);
        foreach (GameCard gc in cards)
        {
            if (game.IsAllyAvailable(gc) && gc.def.allyAbility.IsUseful(game) && pred(gc))
            {
                DoPlay(gc, PlayCardMode.Ally);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Recounts the cards both players own, for GetCount.
    /// </summary>
    public void SetupCounts()
    {
        mCounts = new Dictionary<string, int>();
        if (player != null)
            AddCounts(player, string.Empty);
        if (opponent != null)
            AddCounts(opponent, "opp:");
    }

    private void AddCounts(GamePlayer pl, string prefix)
    {
        foreach (GameCard gc in pl.TotalDeck)
        {
            AddCount(prefix + gc.def.name);
            foreach (string faction in gc.def.factions)
                AddCount(prefix + faction);
            if (gc.def.name == "Scout" || gc.def.name == "Viper")
                AddCount(prefix + "Basic");
            if (gc.def.IsTradeCard())
                AddCount(prefix + "TradeCard");
        }
    }

    private void AddCount(string key)
    {
        int n;
        mCounts.TryGetValue(key, out n);
        mCounts[key] = n + 1;
    }

    /// <summary>
    /// How many cards the computer owns (deck, hand, played, discard and base row) of a card name
    /// or a faction, or "Basic" (Scouts and Vipers) or "TradeCard" (GameCardDef.IsTradeCard);
    /// "opp:" before the key counts the opponent's. As of the last SetupCounts; 0 for anything
    /// else.
    /// </summary>
    public int GetCount(string key)
    {
        if (mCounts == null)
            SetupCounts();
        int n;
        mCounts.TryGetValue(key, out n);
        return n;
    }

    /// <summary>
    /// The main faction the computer owns most cards of. A tie goes to the faction with more
    /// cards in the trade row, then to the first in the order Blob, Machine Cult, Star Empire,
    /// Federation, so there is always one answer.
    /// </summary>
    public string GetHighestFactionCountNoTies()
    {
        SetupCounts();
        string[] factions = { ASFaction.Blob, ASFaction.MachineCult, ASFaction.StarEmpire, ASFaction.TradeFederation };
        List<GameCard> row = game.CenterRowCardList;
        string best = null;
        int bestCount = -1;
        int bestRow = -1;
        foreach (string f in factions)
        {
            int count = GetCount(f);
            int inRow = 0;
            foreach (GameCard gc in row)
            {
                if (gc.HasFaction(f))
                    inRow++;
            }
            if (count > bestCount || (count == bestCount && inRow > bestRow))
            {
                best = f;
                bestCount = count;
                bestRow = inRow;
            }
        }
        return best;
    }

    /// <summary>
    /// True when extra combat on top of combat lets pl destroy more of its opponent's bases
    /// (outposts first, as the rules require).
    /// </summary>
    public bool IsCombatUsefulToKillBases(GamePlayer pl, int combat, int extra)
    {
        GamePlayer target = OtherPlayer(pl);
        if (extra <= 0 || target.RealBaseCount == 0)
            return false;
        return MaxBasesKilled(target, combat + extra) > MaxBasesKilled(target, combat);
    }

    /// <summary>
    /// Most bases of target that combat destroys: outposts must all fall before any other base,
    /// and the weakest go first.
    /// </summary>
    private static int MaxBasesKilled(GamePlayer target, int combat)
    {
        List<GameCard> outposts = FilterCards(target.RealBases, delegate(GameCard gc) {
            return gc.def.isOutpost;
        });
        List<GameCard> others = FilterCards(target.RealBases, delegate(GameCard gc) {
            return !gc.def.isOutpost;
        });
        Comparison<GameCard> byHealth = delegate(GameCard x, GameCard y) {
            return x.def.health.CompareTo(y.def.health);
        };
        outposts.Sort(byHealth);
        others.Sort(byHealth);

        int killed = 0;
        foreach (GameCard gc in outposts)
        {
            if (gc.def.health > combat)
                return killed;
            combat -= gc.def.health;
            killed++;
        }
        foreach (GameCard gc in others)
        {
            if (gc.def.health > combat)
                break;
            combat -= gc.def.health;
            killed++;
        }
        return killed;
    }

    /// <summary>
    /// Looks at what pl holds (its combat, the cards in hand, what is played and the base row) and
    /// tells whether that combat plus extra, after breaking target's outposts, brings target to
    /// within margin authority of defeat. E.g. margin 10: a target at 25 is within reach of 15
    /// combat.
    /// </summary>
    public bool CanKillPeek(GamePlayer pl, int margin, int extra, GamePlayer target)
    {
        int combat = PotentialCombat(pl) + extra;
        foreach (GameCard gc in target.RealBases)
        {
            if (gc.def.isOutpost)
                combat -= gc.def.health;
        }
        if (combat < 0)
            return false;
        return target.authority - combat <= margin;
    }

    /// <summary>
    /// pl's combat now plus all the combat its cards could still give this turn: hand cards'
    /// play and ally combat, unused actions and allies in play, and every scrap for combat.
    /// </summary>
    private int PotentialCombat(GamePlayer pl)
    {
        int combat = pl.combat;
        foreach (GameCard gc in pl.hand)
        {
            combat += gc.def.GetPotentialCombatGainFromPlay();
            combat += gc.def.allyAbility.GetPotentialCombatGain();
            combat += gc.def.scrapAbility.GetPotentialCombatGain();
        }
        List<GameCard> inPlay = new List<GameCard>(pl.played);
        inPlay.AddRange(pl.Permanents);
        foreach (GameCard gc in inPlay)
        {
            if (!gc.actionActivated && !gc.def.actionAbility.IsNull())
                combat += gc.def.actionAbility.GetPotentialCombatGain();
            if (!gc.allyActivated && !gc.def.allyAbility.IsNull())
                combat += gc.def.allyAbility.GetPotentialCombatGain();
            combat += gc.def.scrapAbility.GetPotentialCombatGain();
        }
        return combat;
    }

    private GamePlayer OtherPlayer(GamePlayer pl)
    {
        return game.players[0] == pl ? game.players[1] : game.players[0];
    }

    public static bool AnyCards(List<GameCard> cards, GameCardFilterDelegate pred)
    {
        foreach (GameCard gc in cards)
        {
            if (pred(gc))
                return true;
        }
        return false;
    }

    public static List<GameCard> FilterCards(IEnumerable<GameCard> cards, GameCardFilterDelegate pred)
    {
        List<GameCard> list = new List<GameCard>();
        foreach (GameCard gc in cards)
        {
            if (pred(gc))
                list.Add(gc);
        }
        return list;
    }

    /// <summary>
    /// The cards to buy with trade: of the cards rated above 0, the set whose costs fit in trade
    /// with the highest total rating, in the order given. E.g. with 5 trade, cards costing 3, 2
    /// and 5 rated 30, 25 and 40 give the 3 and the 2 (55 beats 40).
    /// </summary>
    public static List<GameCard> Consider(int trade, List<GameCard> cards, GameCardRatingDelegate rating)
    {
        List<GameCard> items = new List<GameCard>();
        List<float> values = new List<float>();
        foreach (GameCard gc in cards)
        {
            float r = rating(gc);
            if (r > 0f && gc.def.tradeCost <= trade)
            {
                items.Add(gc);
                values.Add(r);
            }
        }

        int budget = Math.Max(0, trade);
        // best[b] is the highest total rating of the items so far that costs at most b; take[i, b]
        // tells whether item i is in that set.
        float[] best = new float[budget + 1];
        bool[,] take = new bool[items.Count, budget + 1];
        for (int i = 0; i < items.Count; i++)
        {
            int cost = Math.Max(0, items[i].def.tradeCost);
            for (int b = budget; b >= cost; b--)
            {
                float with = best[b - cost] + values[i];
                if (with > best[b])
                {
                    best[b] = with;
                    take[i, b] = true;
                }
            }
        }

        List<GameCard> chosen = new List<GameCard>();
        int left = budget;
        for (int i = items.Count - 1; i >= 0; i--)
        {
            if (take[i, left])
            {
                chosen.Insert(0, items[i]);
                left -= Math.Max(0, items[i].def.tradeCost);
            }
        }
        return chosen;
    }
}
