/// <summary>
/// Draws one card for the owner per Blob card counted this turn, reading the game's counter when it
/// runs; with a count of zero nothing is drawn.
/// </summary>
public class DrawForEachBlobPlayedAbility : CardAbility
{
    public DrawForEachBlobPlayedAbility()
    {
    }    

    public override void Process(GameContext ctx)
    {
        GameCard card = ctx.card;
        int blobs = card.game.blobsPlayedThisTurn;
        card.game.ShowMessage("Draw " + blobs, ctx);
        for (int i = 0; i < blobs; i++)
        {
            card.game.DrawCard(card.owner);
        }
    }

    public override string GetDescription()
    {
        return "Draw a card for every Blob card played this turn";
    }
}
