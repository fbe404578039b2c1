/// <summary>
/// Draws a fixed number of cards for the owner and adds that count to the game's per-turn count of
/// drawn cards.
/// </summary>
public class DrawCardAbility : CardAbility
{
    int mValue;
    public DrawCardAbility(int count)
    {
        mValue = count;
    }    

    public override void Process(GameContext ctx)
    {
        int actualCount = 0;
        GameCard card = ctx.card;
        card.game.ShowMessage("Draw " + mValue, ctx);
        for (int i = 0; i < mValue; i++)
        {            
            card.game.DrawCard(card.owner);
            actualCount++;
        }
        // actualCount always ends equal to mValue, so the total grows by mValue, for example by 2
        // for a value of 2.
        card.game.addDrawnCardsThisTurn += actualCount;
    }

    public override string GetDescription()
    {
        return "Draw " + mValue + " Cards";
    }

    public override bool IsSimple()
    {
        return true;
    }
}
