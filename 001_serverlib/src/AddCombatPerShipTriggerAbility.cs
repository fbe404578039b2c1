public class AddCombatPerShipTriggerAbility : TriggerAbility
{
    public AddCombatPerShipTriggerAbility()
    {
    }    

    /// <summary>
    /// Each ship played afterwards adds 1 combat to its owner, credited to this ability through a
    /// fresh context.
    /// </summary>
    public override void CardPlayed(GameCard gc)
    {
        if (gc.def.cardType == CardType.Ship)
        {
            GameContext ctx = new GameContext();
            ctx.ability = this;
            ctx.card = gc;                
            gc.game.SetCombat(gc.owner, gc.owner.combat + 1, ctx);                
        }        
    }    
}
