/*
 * Three conditions for ConditionalAbility, each an inclusive count threshold: bases played this
 * turn, bases the card's owner has, and bases the opponent has.
 */
using System;

public class IfPlayedBaseAbility : ConditionalAbility
{
    int mBaseCount;
    public IfPlayedBaseAbility(int v, CardAbility action)
        : base(action)
    {
        mBaseCount = v;
    }

    public override bool IsTriggered(GameCard card)
    {
        // With mBaseCount 1, a single base played this turn is enough to run the action.
        return card.game.basesPlayedThisTurn >= mBaseCount;
    }    
}

public class MinBasesAbility : ConditionalAbility
{
    int mValue;
    public MinBasesAbility(int v, CardAbility action)
        : base(action)
    {
        mValue = v;        
    }

    public override bool IsTriggered(GameCard card)
    {
        // Counts the owner's real bases: a value of 2 triggers with exactly two bases.
        return card.owner.RealBaseCount >= mValue;
    }

    public override string GetDescription()
    {
        return Action.GetDescription() + " if you have more than " + mValue + " bases";
    }
}

public class OppMinBasesAbility : ConditionalAbility
{
    int mValue;
    public OppMinBasesAbility(int v, CardAbility action)
        : base(action)
    {
        mValue = v;
    }

    public override bool IsTriggered(GameCard card)
    {
        return card.game.otherPlayer.RealBaseCount >= mValue;
    }

    public override string GetDescription()
    {
        return Action.GetDescription() + " if you have more than " + mValue + " bases";
    }
}
