/*
 * Offers a menu of alternative abilities, of which one is carried out. The human path shows the
 * items through a menu pre-input and later reads the chosen index from the input map. The AI path
 * lets the AI pick an item and runs it. Potential gains and the description combine all items.
 */
using System.Collections.Generic;

public class ChoiceItem
{
    public CardAbility Ability;
    public string Title;
    
    public ChoiceItem(string atitle, CardAbility ability)
    {
        Title = atitle;        
        Ability = ability;
    }

    /// <summary>
    /// Matches the exact type only, not a subclass; with no match it falls back to the first item,
    /// which throws on an empty array.
    /// </summary>
    public static ChoiceItem SelectChoiceOfType(ChoiceItem[] choices, System.Type choicetype)
    {
        foreach (var c in choices)
        {
            if (c.Ability.GetType() == choicetype)
                return c;
        }
        return choices[0];
    }
}

public class ChoiceAbility : CardAbility
{
    ChoiceItem[] mItems;

    public ChoiceAbility(string title, params ChoiceItem[] items)
    {
        mItems = items;
    }

    
    public ChoiceItem[] Choices { get { return mItems; } }

    public override bool HasAbility(System.Type t)
    {
        if (GetType() == t)
            return true;
        foreach(var c in mItems)
        {
            if (c.Ability.GetType() == t)
                return true;
        }
        return false;
    }

    private void promptCallback(object data, int result)
    {
        mItems[result].Ability.Process((GameContext)data);
    }
    
    public override void Process(GameContext ctx)
    {
    }

    public override string GetDescription()
    {
        List<string> items = new List<string>();
        foreach (var a in mItems)
        {
            items.Add(a.Ability.GetDescription());
        }
        return string.Join(" or ", items.ToArray());
    }

    public override void AI_Process(GameContext ctx)
    {
        ChoiceItem item = ctx.ai.SelectChoice(mItems, ctx);
        item.Ability.AI_Process(ctx);
    }

    public override int GetPotentialTradeGain()
    {
        // Sums over every item even though only one runs: items giving 2 and 3 trade report 5.
        int total = 0;
        foreach (var a in mItems)
        {
            total += a.Ability.GetPotentialTradeGain();
        }
        return total;
    }

    public override int GetPotentialCombatGain()
    {
        int total = 0;
        foreach (var a in mItems)
        {
            total += a.Ability.GetPotentialCombatGain();
        }
        return total;
    }

    public override void ProcessWithInputs(GameContext ctx, Dictionary<CardAbility, List<CardAbilityInput>> inputs)
    {        
        if (inputs != null && inputs.ContainsKey(this))
        {
            // The first input's SelectedIndex picks the item, and the whole map is passed on so
            // that the chosen ability can find its own inputs.
            Choices[inputs[this][0].SelectedIndex].Ability.ProcessWithInputs(ctx, inputs);
        } else
        {
            // Without an entry, the base path ends in the empty Process(ctx), so no item runs.
            base.ProcessWithInputs(ctx, inputs);
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new MenuPreInput(this, Choices);
    }
}
