/*
 * Copies a card played this turn by the current player onto this card and gives this card the
 * Machine Cult faction as a temporary faction. The human path selects a played ship. The AI path
 * picks among played cards scored by trade cost and skips cards named Stealth Needle.
 */
using System.Collections;
using System.Collections.Generic;

public class StealthNeedleAbility : CardAbility
{
    public StealthNeedleAbility()
    {

    }

    public override void AI_Process(GameContext ctx)
    {
        IEnumerable<GameCard> targets = ctx.card.game.currentPlayer.played;
        GameCard gc = GameCardConsiderRec.Consider(targets, (g) => {
            if (g.def.name == "Stealth Needle")
                return -1.0f;
            return g.def.tradeCost;
        });
        if (gc == null)
            return;
        // The AI adds the faction before copying, while the input path adds it after copying.
        ctx.card.AddTempFaction("Machine Cult");
        ctx.card.game.CopyCard_StealthNeedle(ctx.card, gc, ctx);
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new SelectCardPreInput(this, "Select Card to Copy", 1, (gc) => gc != ctx.card && gc.loc == CardLoc.Played && 
            gc.owner == gc.game.currentPlayer && gc.def.cardType == CardType.Ship) { SelectFromHand = true};
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        if (inputs.Length > 0)
        {
            GameCard card = ctx.card;            
            GameCard target = inputs[0].SelectedCard;
            card.game.CopyCard_StealthNeedle(card, target, ctx);
            card.AddTempFaction("Machine Cult");
        } else
        {
            // With no selection, the card is copied onto itself and gains no faction.
            ctx.card.game.CopyCard_StealthNeedle(ctx.card, ctx.card, ctx);
        }
    }
}
