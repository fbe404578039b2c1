/// <summary>
/// Two simple abilities: one shows a message and sets the game's flag for putting the next acquired
/// ship on top of the deck, and the other makes the opponent discard a fixed number of cards.
/// </summary>
public class NextAcquireTopDeckAbility : CardAbility
{
    public NextAcquireTopDeckAbility()
    {
    }
   
    public override void Process(GameContext ctx)
    {
        ctx.card.game.ShowMessage("Next Ship To Top", ctx);
        ctx.card.game.SetNextAcquireTopDeck();
    }

    public override string GetDescription()
    {
        return "Put the next ship you acquire on top of your deck";
    }

    public override void AI_Process(GameContext ctx)
    {
        Process(ctx);
    }

    public override bool IsSimple()
    {
        return true;
    }
}

public class DiscardCardAbility : CardAbility
{
    int mValue;
    public DiscardCardAbility(int count)
    {
        mValue = count;
    }
    public int value { get { return mValue; } }

    public override void Process(GameContext ctx)
    {
        GameCard c = ctx.card;        
        // The discard is requested through DiscardAtStart for the opponent, not applied to the
        // card's owner.
        c.game.DiscardAtStart(c.game.otherPlayer, mValue, ctx);
    }

    public override string GetDescription()
    {
        return "Opponent Discards " + mValue + " Cards";
    }
    public override bool IsSimple()
    {
        return true;
    }
}
