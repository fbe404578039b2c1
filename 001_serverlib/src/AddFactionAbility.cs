public class AddFactionAbility : CardAbility
{
    string mFaction;

    public AddFactionAbility(string fac)
    {
        mFaction = fac;
    }

    public string Faction { get { return mFaction; } }

    /// <summary>
    /// The faction lasts only while the card is in play and is announced to the players by name.
    /// </summary>
    public override void Process(GameContext ctx)
    {
        GameCard gc = ctx.card;
        gc.AddTempFaction(mFaction);
        gc.game.ShowMessage(mFaction, ctx);
    }

    public override bool IsSimple()
    {
        return true;
    }
}
