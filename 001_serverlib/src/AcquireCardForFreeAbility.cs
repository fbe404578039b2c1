/// <summary>
/// Two abilities take a card from the center or explorer row without spending trade, up to a cost
/// cap. One takes any such card; the other takes only a ship and puts it on top of the deck. For
/// each, the human path builds a one-card selection, and both paths credit the card's cost as trade
/// and then acquire it.
/// </summary>
public class AcquireCardForFreeAbility : CardAbility
{
    public int mMaxCost;

    public AcquireCardForFreeAbility(int maxCost)
    {
        mMaxCost = maxCost;
    }

    public override string GetDescription()
    {
        return "Acquire a card of cost " + mMaxCost + " or less.";
    }

    public override void AI_Process(GameContext ctx)
    {
        GameCard gc = ctx.ai.AcquireCardForFree(ctx, mMaxCost);
        if (gc != null)
        {
            gc.game.ShowMessage("Acquiring " + gc.def.name, ctx);
            // Trade is raised by exactly the card's cost before AcquireCard runs, so if the
            // purchase charges that cost the net trade is unchanged; the credit goes to the
            // current player, not to the card's owner.
            gc.game.SetTrade(gc.game.currentPlayer, gc.game.currentPlayer.trade + gc.def.tradeCost, null);            
            gc.game.AcquireCard(gc);          
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        // A card is eligible when it is unowned, lies in the center or explorer row, is not this
        // card, and costs at most mMaxCost: with a cap of 3, a cost-3 card qualifies and a cost-4
        // card does not.
        return new SelectCardPreInput(this, GetDescription(), 1, (gc) => (gc != ctx.card && gc.owner == null && (gc.loc == CardLoc.CenterRow ||
            gc.loc == CardLoc.ExplorerRow) && gc.def.tradeCost <= mMaxCost));
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        // With no selection nothing happens, and only the first input is used.
        if (inputs.Length > 0)
        {
            GameState g = ctx.card.game;
            GameCard selected = inputs[0].SelectedCard;
            g.ShowMessage("Acquiring " + selected.def.name, ctx);
            g.SetTrade(selected.game.currentPlayer, selected.game.currentPlayer.trade + selected.def.tradeCost, null);
            g.AcquireCard(selected);            
        }        
    }
}

public class AcquireShipToTopAbility : CardAbility
{
    int mMaxCost;

    /// <summary>
    /// A cap of 99 applies when no cost is given.
    /// </summary>
    public AcquireShipToTopAbility(int maxCost = 99)
    {
        mMaxCost = maxCost;
    }
    public override string GetDescription()
    {
        return "Acquire ship and put it on top of your deck";
    }

    public override void AI_Process(GameContext ctx)
    {
        GameCard gc = ctx.ai.AcquireShipToTop(ctx, mMaxCost);
        if (gc != null)
        {
            gc.game.SetTrade(gc.game.currentPlayer, gc.game.currentPlayer.trade + gc.def.tradeCost, null);
            // The top-deck flag is set before AcquireCard so that it is already in place when the
            // ship is acquired.
            gc.game.SetNextAcquireTopDeck();            
            gc.game.AcquireCard(gc);
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new SelectCardPreInput(this, "Acquire ship to your deck top.", 1, (gc) => 
        (gc != ctx.card && gc.owner == null && (gc.loc == CardLoc.CenterRow || gc.loc == CardLoc.ExplorerRow)
        && gc.def.cardType == CardType.Ship && gc.def.tradeCost <= mMaxCost));
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        if (inputs.Length > 0)
        {
            GameState g = ctx.card.game;
            GameCard selected = inputs[0].SelectedCard;
            g.SetTrade(selected.game.currentPlayer, selected.game.currentPlayer.trade + selected.def.tradeCost, null);
            g.SetNextAcquireTopDeck();
            g.AcquireCard(selected);
        }
    }
}
