/*
 * Base class for card abilities, supplying defaults that subclasses override. Processing starts in
 * ProcessWithInputs, which finds this ability's own inputs in a map keyed by ability instance. It
 * then goes to Process(ctx, inputs), which by default drops the inputs and calls the empty
 * Process(ctx). The AI path calls Process(ctx) directly unless it is overridden.
 */
using System;
using System.Collections.Generic;

public class CardAbility
{

    public CardAbility()
    {

    }

    /// <summary>
    /// MemberwiseClone is shallow, so referenced objects such as nested abilities are shared
    /// between the clone and the original.
    /// </summary>
    public virtual CardAbility Clone()
    {
        return (CardAbility)MemberwiseClone();
    }

    public virtual void Process(GameContext ctx)
    {

    }
    public virtual void RemoteExecute()
    {

    }
    public virtual bool GoHoverPosition { get { return true; } }
    public virtual string GetDescription()
    {
        return string.Empty;
    }
    public virtual void AI_Process(GameContext ctx)
    {
        Process(ctx);
    }
    public virtual bool IsNull()
    {
        return false;
    }

    public virtual bool IsTriggered(GameCard card)
    {
        return true;
    }

    public virtual bool IsSimple()
    {
        return false;
    }

    public virtual bool IsUseful(GameState game)
    {
        return true;
    }

    public virtual bool IsAutoPlay(GameState game)
    {
        // Because IsUseful defaults to true, only IsSimple decides this unless a subclass
        // overrides IsUseful.
        if (IsSimple() || !IsUseful(game))
            return true;
        return false;
    }

    public virtual bool NeedsInput(GameContext ctx)
    {
        return !IsSimple();
    }

    public virtual bool HasAbility(Type t)
    {
        return GetType() == t;
    }

    public virtual int GetPotentialTradeGain()
    {
        return 0;
    }

    public virtual int GetPotentialCombatGain()
    {
        return 0;
    }

    public virtual CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return null;
    }
    public virtual void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        Process(ctx);
    }

    public virtual void ProcessWithInputs(GameContext ctx, Dictionary<CardAbility, List<CardAbilityInput>> inputs)
    {
        // A null map, or a map without this instance, yields an empty array, so every override of
        // Process(ctx, inputs) must accept zero inputs.
        if (inputs == null)
        {
            Process(ctx, new CardAbilityInput[0]);
        } else
        {
            List<CardAbilityInput> list;
            if (inputs.TryGetValue(this, out list))
            {
                Process(ctx, list.ToArray());
            } else
            {
                Process(ctx, new CardAbilityInput[0]);
            }
        }
    }
}
