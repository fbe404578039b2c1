/*
 * Lowers Machine Cult and Blob trade costs by 1 with a floor of 1; for example, cost 2 becomes 1
 * and cost 1 stays 1.
 */
using UnityEngine;
using System;

public class CampaignC7M6 : CampaignSetter
{
	public CampaignC7M6() {}
	
	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		foreach (var def in CardDefs.Instance.cardDefs.Values)
		{
			if (def.faction == ASFaction.MachineCult || def.faction == ASFaction.Blob)
				def.tradeCost = Math.Max(1, def.tradeCost - 1);
		}
	}
}
