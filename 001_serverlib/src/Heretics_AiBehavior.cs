/*
 * Heretics variants of the easy and hard AIs that take over only the Defense Center choice. They
 * pick combat when IsCombatUsefulToKillBases (last argument 2) holds or the campaign is a
 * Level32CampaignSetter, and authority otherwise. Every other card's choice goes to the inherited
 * logic.
 */
using StarRealms.ScriptedAi;
using UnityEngine;

public class Heretics_EasyAiBehavior: EasyAiBehavior 
{
    public Heretics_EasyAiBehavior() 
    {
    }

    public override ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx)
    {
        if (ctx.card.def.name == "Defense Center")
        {
            if (ai.IsCombatUsefulToKillBases(ai.player, ai.player.combat, 2) || (ctx.card.game.Campaign != null && ctx.card.game.Campaign is Level32CampaignSetter))
                return ChoiceItem.SelectChoiceOfType(choices, typeof(AddCombatAbility));
            return ChoiceItem.SelectChoiceOfType(choices, typeof(AddAuthorityAbility));
        }

        // For non-Defense Center cards the easy AI's inherited choice logic applies.
        return base.SelectChoice(choices, ctx);
    }

}


public class Heretics_HardAiBehavior: HardAiBehavior 
{
    public Heretics_HardAiBehavior() 
    {
    }

    public override ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx)
    {
        if (ctx.card.def.name == "Defense Center")
        {
            if (ai.IsCombatUsefulToKillBases(ai.player, ai.player.combat, 2) || (ctx.card.game.Campaign != null && ctx.card.game.Campaign is Level32CampaignSetter))
                return ChoiceItem.SelectChoiceOfType(choices, typeof(AddCombatAbility));
            return ChoiceItem.SelectChoiceOfType(choices, typeof(AddAuthorityAbility));
        }

        // For other cards HardAiBehavior forwards the choice to its selected inner behaviour.
        return base.SelectChoice(choices, ctx);
    }
}
