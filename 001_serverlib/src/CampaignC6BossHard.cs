/*
 * Like the normal boss rule, but the AI's authority may also rise; only a drop that stays above 0
 * is refused. For example, 30→35 is allowed, 30→25 is refused and 30→0 is allowed.
 */
using UnityEngine;

public class CampaignC6BossHard : CampaignSetter
{
	public CampaignC6BossHard() {}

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
			if (newValue <= 0 || (newValue > p.authority))
				return true;
			return false;
		}
		return true;
	}
}
