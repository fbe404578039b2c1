/*
 * Adds a Blob outpost base, Plasma Conduit (cost 0, 20 health, action adds 1 combat), and refuses
 * any AI authority change that leaves it above 0.
 */
using UnityEngine;

public class CampaignC7Boss : CampaignSetter
{
	public CampaignC7Boss() {}

	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		var def = new GameCardDef("Plasma Conduit", CardType.Base, StarRealmsFaction.Blob.ToString(), 0, 20);
        def.actionAbility = new AddCombatAbility(1);
        def.isOutpost = true;
		def.damageDestroyOnly = true;
		def.scrapOnDestroy = true;
		// Dictionary.Add throws if this name is already defined.
		CardDefs.Instance.cardDefs.Add(def.name, def);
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
