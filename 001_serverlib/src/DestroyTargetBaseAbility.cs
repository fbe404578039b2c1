/// <summary>
/// Destroys one of the opponent's bases. The human path offers a one-card selection of eligible
/// bases, and Process(ctx, inputs) discards each chosen card. The AI path scores the opponent's
/// bases and discards its pick. With no opponent bases, no selection is built and IsUseful reports
/// false.
/// </summary>
public class DestroyTargetBaseAbility : CardAbility
{
    public DestroyTargetBaseAbility()
    {
    }

    bool selectCardCallback(object data, GameCard gc)
    {
        if (gc.loc == CardLoc.Base && gc.def.IsBase && gc.owner == gc.game.otherPlayer)
        {
            gc.game.DiscardCard(gc);
            return true;
        }
        return false;
    }

    public override void Process(GameContext ctx)
    {
        GameCard card = ctx.card;
        // Only reports the empty case; removing a base happens in the overload that takes inputs.
        if (card.game.otherPlayer.RealBaseCount == 0)
        {
            card.game.Ui.ShowMessage("No Bases to Target");            
            return;
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        GameState g = ctx.card.game;
        if (g.otherPlayer.RealBaseCount == 0)
            return null;
        return new SelectCardPreInput(this, "Destroy Target Base", 1, 
            (gc) => {
                // While the opponent has any outpost, only outposts qualify; bases marked
                // damageDestroyOnly never qualify, and this card itself is excluded.
                bool haveOutposts = g.otherPlayer.HasOutposts;
                return gc != ctx.card && gc.owner == g.otherPlayer && gc.loc == CardLoc.Base && gc.def.IsBase && 
                    (!haveOutposts || (haveOutposts && gc.def.isOutpost)) && !gc.def.damageDestroyOnly;
            });
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GameState g = ctx.card.game;
        // Each selected card goes through DiscardCard, and an empty array does nothing.
        foreach(var input in inputs)
        {
            g.ShowMessage("Destroy Target Base: " + input.SelectedCard.def.name, ctx);
            g.DiscardCard(input.SelectedCard);
        }
    }

    public override string GetDescription()
    {
        return "Destroy Target Base";
    }

    /// <summary>
    /// The AI prefers outposts by weighting them 1000 times their health, then picks by health
    /// among the rest; it skips the bases that the targeting rules of GetPreInputs forbid.
    /// </summary>
    public override void AI_Process(GameContext ctx)
    {
        GameCard c = ctx.card;
        if (c.game.otherPlayer.RealBaseCount == 0)
            return;      

        GameCard pick = GameCardConsiderRec.Consider(c.game.otherPlayer.RealBases, (gc) =>
         {
             if (gc.def.damageDestroyOnly || (c.game.otherPlayer.HasOutposts && !gc.def.isOutpost))
                 return -1f;
             if (gc.def.isOutpost)
                 return 1000f * (float)gc.def.health;
             return (float)gc.def.health;
         });
        // A null pick means no base was chosen, and nothing happens.
        if (pick == null)
            return;
        c.game.ShowMessage("Destroy Target Base: " + pick.def.name, ctx);
        c.game.DiscardCard(pick);
    }

    /// <summary>
    /// Returning false when the opponent has no bases makes the inherited IsAutoPlay return true.
    /// </summary>
    public override bool IsUseful(GameState game)
    {
        return game.otherPlayer.RealBaseCount > 0;
    }
}
