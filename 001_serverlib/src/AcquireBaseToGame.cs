/// <summary>
/// Marks the player's next base acquisition to go straight into play: Process shows a message and
/// sets the game flag, and the AI path runs the same Process.
/// </summary>
public class AcquireBaseToGame : CardAbility
{
    public AcquireBaseToGame()
    {
    }
     
    public override void Process(GameContext ctx)
    {
        ctx.card.game.ShowMessage("Next Base Into Play", ctx);
        ctx.card.game.SetNextAcqBaseToGame();
    }

    public override string GetDescription()
    {
        return "Acquire base and it will be played directly";
    }

    public override void AI_Process(GameContext ctx)
    {
        Process(ctx);
    }

    public override bool IsSimple()
    {
        return true;
    }
}
