/// <summary>
/// Trigger that returns a fixed combat value from ModifyPlayerCombat, ignoring the combat passed
/// in, and records the gambit turn if none is set yet.
/// </summary>
public class EnergyShieldTriggerAbility : TriggerAbility
{
    int mCombatMod;

    public EnergyShieldTriggerAbility(int mod)
    {
        mCombatMod = mod;
    }

    public override int ModifyPlayerCombat(GameState game, int combat)
    {
        if (game.turnThatPlayedGambit == -1)
        {
            game.turnThatPlayedGambit = game.Turn;
        }
        return mCombatMod;
    }
}
