/// <summary>
/// Draws cards, then has the owner discard or scrap the same number through a pushed game effect.
/// The AI path draws one card and lets the AI pick a card in hand to scrap.
/// </summary>
public class DrawAndDiscardAbility : CardAbility
{
    int mValue;
    bool mScrap;

    public DrawAndDiscardAbility(int count, bool scrap)
    {
        mValue = count;
        mScrap = scrap;
    }

    public override void Process(GameContext ctx)
    {
        GameCard card = ctx.card;
        for (int i = 0; i < mValue; i++)
        {
            card.game.ShowMessage("Draw Card", ctx);
            card.game.DrawCard(card.owner);
        }
        // The choice is left to the pushed DiscardCardGameEffect, whose Value matches the draw
        // count and whose ScrapCard flag decides between scrapping and discarding.
        card.game.PushEffect(card.owner, new DiscardCardGameEffect() { Value = mValue, ScrapCard = mScrap }, false);
    }

    public override string GetDescription()
    {
        return "Draw a card, then " + (mScrap ? "scrap" : "discard") + " a card";
    }

    public override bool IsSimple()
    {
        return false;
    }

    public override void AI_Process(GameContext ctx)
    {
        GameCard card = ctx.card;
        card.game.ShowMessage("Draw Card", ctx);
        card.game.DrawCard(card.owner);
        GameCard c = ctx.ai.ChooseScrapFromHand(ctx);
        if (c != null)
        {
            card.game.ShowMessage("Scrapping " + c.def.name, ctx);
            card.game.ScrapCard(c);
        }
    }
}
