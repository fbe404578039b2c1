/*
 * Lowers the trade cost of Federation ship definitions by 2, never below 1; for example, cost 5
 * becomes 3 and cost 2 becomes 1. Bases keep their cost.
 */
using UnityEngine;
using System;

public class CampaignC6M3 : CampaignSetter
{
	public CampaignC6M3() {}
	
	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		foreach (var def in CardDefs.Instance.cardDefs.Values)
		{
			if (def.faction == ASFaction.Federation && def.cardType == CardType.Ship)
				def.tradeCost = Math.Max(1, def.tradeCost - 2);
		}
	}
}
