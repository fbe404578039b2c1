/// <summary>
/// Moves a card from the current player's discard pile to the top of their deck. The human path
/// selects from the discard pile and the AI path asks the AI for a card; both move the card with
/// ToTopDeck.
/// </summary>
public class FromDiscardToDeckTopAbility : CardAbility
{
    public FromDiscardToDeckTopAbility()
    {
    }
        
    public override string GetDescription()
    {
        return "Put target card from your discard pile on top of your deck.";
    }

    public override void AI_Process(GameContext ctx)
    {
        GameCard gc = ctx.ai.SalvageCard(ctx);
        if (gc != null)
        {
            ctx.card.game.ShowMessage("Salvage: " + gc.def.name, ctx);
            ctx.card.game.ToTopDeck(gc);
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new SelectCardPreInput(this, GetDescription(), 1, (gc) => gc != ctx.card && gc.owner == gc.game.currentPlayer && gc.loc == CardLoc.Discard);
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GameState g = ctx.card.game;
        foreach (var input in inputs)
        {
            g.ShowMessage("Salvage: " + input.SelectedCard.def.name, ctx);
            g.ToTopDeck(input.SelectedCard);
        }
    }
    public override bool NeedsInput(GameContext ctx)
    {
        // Input is asked for only when the owner's discard pile holds a card, because with an
        // empty pile there is nothing to pick.
        if (ctx.card.owner.discard.Count > 0)
            return true;
        return false;
    }
}
