/*
 * Lowers the trade cost of every Federation and Star Empire definition by 1, never below 1; for
 * example, cost 4 becomes 3 and cost 1 stays 1.
 */
using UnityEngine;
using System;

public class CampaignC6M2 : CampaignSetter
{
	public CampaignC6M2() {}
	
	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		foreach (var def in CardDefs.Instance.cardDefs.Values)
		{
			if (def.faction == ASFaction.Federation || def.faction == ASFaction.StarEmpire)
				def.tradeCost = Math.Max(1, def.tradeCost - 1);
		}
	}
}
