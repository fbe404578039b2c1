/// <summary>
/// Pushes up to two player effects when run, one on the current player and one on the other player;
/// either effect may be null and is then skipped.
/// </summary>
public class EffectAbility : CardAbility
{
    GamePlayerEffect currentEffect;
    GamePlayerEffect otherEffect;

    public EffectAbility(GamePlayerEffect forCurrent, GamePlayerEffect forOther)
    {
        currentEffect = forCurrent;
        otherEffect = forOther;
    }

    public override void Process(GameContext ctx)
    {
        GameState g = ctx.card.game;
        if (currentEffect != null)
        {
            g.PushEffect(g.currentPlayer, currentEffect, false);
        }
        if (otherEffect != null)
        {
            g.PushEffect(g.otherPlayer, otherEffect, false);
        }
    }
}
