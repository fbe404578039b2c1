/// <summary>
/// Scraps every card in the center row and steps over empty slots, which hold null; it needs no
/// input.
/// </summary>
public class ScrapAllCenterRowAbility : CardAbility
{
    public ScrapAllCenterRowAbility()
    {
    }

    public override void Process(GameContext ctx)
    {
        GameState g = ctx.card.game;
        for(int i = 0; i < g.centerRow.Length; ++i)
        {
            if(g.centerRow[i] != null)
            {
                g.ScrapCard(g.centerRow[i]);
            }
        }
    }
    public override bool IsSimple()
    {
        return true;
    }
}
