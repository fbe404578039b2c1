/// <summary>
/// Lets the current player recycle up to mCount cards from hand, discarding each one and drawing
/// one replacement per card. The human path selects cards in hand, while the AI path tries up to
/// two recycles and draws once per success.
/// </summary>
public class DiscardHandAndRedrawAbility : CardAbility
{
    int mCount;
    
    public DiscardHandAndRedrawAbility(string atitle, int count)
    {        
        mCount = count;
    }

    public override string GetDescription()
    {
        return "Discard and Redraw 0-" + mCount + " cards";
    }
    
    bool AI_TryDiscard(GameContext ctx, int count)
    {        
        GameCard gc = ctx.ai.TryRecycleCard(ctx, count);
        if (gc != null)
        {
            ctx.card.game.ShowMessage("Recycling " + gc.def.name, ctx);
            ctx.card.game.DiscardCard(gc);
            return true;
        }
        return false;
    }

    public override void AI_Process(GameContext ctx)
    {
        int count = 0;
        // The AI is asked with 2 and then with 1: if both calls succeed two cards are drawn, and
        // if only one succeeds, one card is drawn.
        if (AI_TryDiscard(ctx, 2))
            count++;
        if (AI_TryDiscard(ctx, 1))
            count++;
        for (int i = 0; i < count; i++)
        {
            ctx.card.game.DrawCard(ctx.card.game.currentPlayer);
        }
    }

    public override CardAbilityPreInput GetPreInputs(GameContext ctx)
    {
        return new SelectCardPreInput(this, "Discard and Redraw up to two cards.", mCount, 
            (gc) => gc != ctx.card && gc.owner == gc.game.currentPlayer && gc.loc == CardLoc.Hand);
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GameState g = ctx.card.game;
        foreach(var input in inputs){
            g.ShowMessage("Recycling " + input.SelectedCard.def.name, ctx);
            g.DiscardCard(input.SelectedCard);
        }
        // Every discard happens before any draw, and the draw count equals the selection count:
        // three selected cards give three discards, then three draws for the owner.
        for (int i = 0; i < inputs.Length; i++)
        {
            g.DrawCard(ctx.card.owner);
        }
    }
}
