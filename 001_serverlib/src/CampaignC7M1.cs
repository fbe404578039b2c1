/*
 * Lowers every Blob definition's trade cost by 1, never below 1; for example, 3 becomes 2.
 */
using UnityEngine;
using System;

public class CampaignC7M1  : CampaignSetter
{
	public CampaignC7M1() {}
	
	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		foreach (var def in CardDefs.Instance.cardDefs.Values)
		{
			if (def.faction == ASFaction.Blob)
				def.tradeCost = Math.Max(1, def.tradeCost - 1);
		}
	}
}
