/// <summary>
/// Three simple abilities add a fixed amount to the owner's authority, combat or trade through the
/// game's setters, and the authority and trade gains are also passed to the game's tracking calls.
/// </summary>
public class AddAuthorityAbility : CardAbility
{
    int mValue;
    public AddAuthorityAbility(int v)
    {
        mValue = v;
    }


    public override void Process(GameContext ctx)
    {
        ctx.card.game.SetAuthority(ctx.card.owner, ctx.card.owner.authority + mValue, ctx);
        ctx.card.game.TrackAuthority(ctx.card, mValue);
    }

    public override string GetDescription()
    {
        return "Add " + mValue + " Authority";
    }

    public override bool IsSimple()
    {
        return true;
    }
}

public class AddCombatAbility : CardAbility
{
    int mValue;
    public AddCombatAbility(int v)
    {
        mValue = v;
    }

    public int Value { get { return mValue; } }

    public override void Process(GameContext ctx)
    {
        GameCard card = ctx.card;
        card.game.SetCombat(card.owner, card.owner.combat + mValue, ctx);
        // The turn is recorded only while turnThatPlayedGambit is still -1, so once it holds a
        // turn, later gambit cards leave it unchanged.
        if (ctx.card.def.IsGambit && card.game.turnThatPlayedGambit == -1)
        {
            card.game.turnThatPlayedGambit = card.game.Turn;
        }
    }

    public override string GetDescription()
    {
        return "Add " + mValue + " Combat";
    }

    public override void AI_Process(GameContext ctx)
    {
        Process(ctx);
    }

    public override bool IsSimple()
    {
        return true;
    }

    /// <summary>
    /// Reports the combat this ability would add, so that sequences and choices can sum it for
    /// planning without running it.
    /// </summary>
    public override int GetPotentialCombatGain()
    {
        return mValue;
    }
}

public class AddTradeAbility : CardAbility
{
    int mValue;
    public AddTradeAbility(int v)
    {
        mValue = v;
    }

    public override void Process(GameContext ctx)
    {        
        GameCard gc = ctx.card;
        gc.game.SetTrade(gc.owner, gc.owner.trade + mValue, ctx);
        ctx.card.game.TrackTrade(ctx.card, mValue);
    }

    public override string GetDescription()
    {
        return "Add " + mValue + " Trade";
    }

    public override bool IsSimple()
    {
        return true;
    }

    /// <summary>
    /// Trade counterpart of GetPotentialCombatGain, summed the same way by sequence and choice
    /// abilities.
    /// </summary>
    public override int GetPotentialTradeGain()
    {
        return mValue;
    }
}
