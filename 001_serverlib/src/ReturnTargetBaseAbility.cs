/// <summary>
/// Returns a base in play to its owner's hand. The human path may select any player's base other
/// than this card, and only the first selection is used. The AI path picks only among its own
/// owner's permanents.
/// </summary>
public class ReturnTargetBaseAbility : CardAbility
{
    public ReturnTargetBaseAbility()
    {
    }

    public override bool GoHoverPosition { get { return false; } }
    public override string GetDescription()
    {
        return "Return target base from play to owner's hand";
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new SelectCardPreInput(this, "Return target base", 1, (gc) => {
            return gc != ctx.card && gc.def.cardType == CardType.Base && gc.loc == CardLoc.Base;            
        });
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {        
        GameState game = ctx.card.game;
        if (inputs.Length > 0)
        {
            game.ShowMessage("Returning " + inputs[0].SelectedCard.def.name, ctx);
            game.ReturnToHand(inputs[0].SelectedCard);
        }        
    }

    public override void AI_Process(GameContext ctx)
    {        
        // Candidates are scored by trade cost, and permanents that are not bases get -1.
        GameCard pick = GameCardConsiderRec.Consider(ctx.card.owner.Permanents, (gc) =>
        {
            if (!gc.def.IsBase)
                return -1;
            // Can't target Battle Station
            if (gc.def.name == "Battle Station")
                return -1;
            return gc.def.tradeCost;
        });
        // Without a pick, nothing is returned to hand.
        if (pick != null)
        {            
            ctx.card.game.ShowMessage("Returning " + pick.def.name, ctx);
            ctx.card.game.ReturnToHand(pick);            
        }
    }
}
