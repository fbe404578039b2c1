/*
 * Campaign rule where every acquired Base card goes to hand; any other card type returns false.
 */
using UnityEngine;

public class CampaignAcquireBasesToHand : CampaignSetter
{
	public CampaignAcquireBasesToHand() {}

	public override bool AcquireToHand(GameState gs, GameCard gc)
	{
		return gc.def.cardType == CardType.Base;
	}
}
