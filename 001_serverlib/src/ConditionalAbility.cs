/*
 * Wraps an action behind a condition given by IsTriggered, which subclasses override; the
 * inherited IsTriggered returns true, so the action then always runs. Input needs, pre-inputs,
 * simplicity and description come from the action whether or not the condition holds.
 * ProcessWithInputs and AI_Process run the action only when the condition holds for the context's
 * card.
 */
using System;
using System.Collections.Generic;

public class ConditionalAbility : CardAbility
{
    CardAbility mAction;

    public ConditionalAbility(CardAbility act)
    {
        mAction = act;
    }

    public CardAbility Action { get { return mAction; } }
    public override bool IsSimple()
    {
        return mAction.IsSimple();
    }

    public override bool NeedsInput(GameContext ctx)
    {
        return mAction.NeedsInput(ctx);
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return mAction.GetPreInputs(ctx);
    }

    public override void ProcessWithInputs(GameContext ctx, Dictionary<CardAbility, List<CardAbilityInput>> inputs)
    {
        if (IsTriggered(ctx.card))
        {
            mAction.ProcessWithInputs(ctx, inputs);
        }
    }

    public override string GetDescription()
    {
        return mAction.GetDescription();
    }

    public override void AI_Process(GameContext ctx)
    {
        if (IsTriggered(ctx.card))
        {
            mAction.AI_Process(ctx);
        }
    }
}
