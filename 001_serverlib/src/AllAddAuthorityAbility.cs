/// <summary>
/// Two simple abilities act on every player in the game: one shifts each player's authority by a
/// fixed amount, and the other has each player draw a fixed number of cards.
/// </summary>
public class AllAddAuthorityAbility : CardAbility
{
    int mValue;
    public AllAddAuthorityAbility(int v)
    {
        mValue = v;
    }

    public override void Process(GameContext ctx)
    {
        GameState g = ctx.card.game;
        foreach (GamePlayer p in g.players)
        {
            // Authority is floored at 1: with authority 3 and a value of -5, max(1, -2) sets it to
            // 1.
            g.SetAuthority(p, System.Math.Max(1, p.authority + mValue), ctx);
        }
    }

    public override string GetDescription()
    {
        return "Add " + mValue + " Authority";
    }

    public override bool IsSimple()
    {
        return true;
    }
}
public class AllDrawAbility : CardAbility
{
    int mValue;
    public AllDrawAbility(int v)
    {
        mValue = v;
    }

    public override void Process(GameContext ctx)
    {
        GameState g = ctx.card.game;
        foreach (GamePlayer p in g.players)
        {
            for (int i = 0; i < mValue; i++)
            {
                g.DrawCard(p);
            }
        }
    }

    public override bool IsSimple()
    {
        return true;
    }
}
