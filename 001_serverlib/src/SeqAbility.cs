/*
 * Runs a list of abilities in order as one ability. Each query combines the children: simple and
 * auto-play need all of them, input is needed if any child needs it, and potential gains add up.
 * Processing passes the same context to each child in turn, and ProcessWithInputs also passes the
 * same input map.
 */
using System.Collections.Generic;

public class SeqAbility : CardAbility
{
    public CardAbility[] mAbilities;    

    public SeqAbility(params CardAbility[] abilities)
    {
        mAbilities = abilities;        
    }
    public override void Process(GameContext ctx)
    {
        foreach(CardAbility a in mAbilities)
        {            
            a.Process(ctx);
        }
    }
    public override string GetDescription()
    {
        string str = string.Empty;
        foreach (CardAbility a in mAbilities)
        {
            // Descriptions are joined with ", ", giving for example "Add 2 Trade, Add 1
            // Authority".
            str += (str == string.Empty ? string.Empty : ", ") + a.GetDescription();
        }
        return str;
    }

    /// <summary>
    /// An empty list counts as simple and auto-play, needs no input and has an empty description.
    /// </summary>
    public override bool IsSimple()
    {
        foreach(CardAbility a in mAbilities)
        {
            if (!a.IsSimple())
                return false;
        }
        return true;
    }

    public override bool IsAutoPlay(GameState game)
    {
        foreach (CardAbility a in mAbilities)
        {
            if (!a.IsAutoPlay(game))
                return false;
        }
        return true;
    }

    public override bool NeedsInput(GameContext ctx)
    {
        foreach (CardAbility a in mAbilities)
        {
            if (a.NeedsInput(ctx))
                return true;
        }
        return false;
    }

    public override bool HasAbility(System.Type t)
    {
        if (GetType() == t)
            return true;
        // Only direct children are checked by type, so an ability nested inside a child sequence
        // or choice is not found.
        foreach(var a in mAbilities)
        {
            if (a.GetType() == t)
                return true;
        }
        return false;
    }
    public override void AI_Process(GameContext ctx)
    {
        foreach (CardAbility a in mAbilities)
        {            
            a.AI_Process(ctx);
        }
    }

    public override int GetPotentialTradeGain()
    {
        int gain = 0;
        foreach (CardAbility a in mAbilities)
        {
            gain += a.GetPotentialTradeGain();
        }
        return gain;
    }

    public override int GetPotentialCombatGain()
    {
        int gain = 0;
        foreach (CardAbility a in mAbilities)
        {
            gain += a.GetPotentialCombatGain();
        }
        return gain;
    }

    public override void ProcessWithInputs(GameContext ctx, Dictionary<CardAbility, List<CardAbilityInput>> inputs)
    {
        foreach (CardAbility a in mAbilities)
        {
            // Each child looks up its own inputs in the shared map by its instance.
            a.ProcessWithInputs(ctx, inputs);
        }
    }
}
