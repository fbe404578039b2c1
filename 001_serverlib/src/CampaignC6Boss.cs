/*
 * Boss rule: AI combat always applies, but human combat applies only when it at least equals the
 * opponent's authority. Any AI authority change that leaves it above 0 is refused.
 */
using UnityEngine;

public class CampaignC6Boss : CampaignSetter
{
	public CampaignC6Boss() {}

	public override bool IsCombatApplicable(GameState gs, int damage)
	{
		if (gs.currentPlayer.IsAi)
			return true;
		return damage >= gs.otherPlayer.authority;
	}

	public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, int newValue)
	{
		if (p.IsAi && pv == PlayerVar.Authority)
		{
			if (newValue > 0)
				return false;
		}
		return true;
	}
}
