/*
 * Ranking AIs that add 10 to the base value of every card definition their IsFavored accepts, and
 * each name the ranking XML file they use. The constructor loop runs for each subclass because C#
 * dispatches virtual calls inside a base constructor to the derived override. It indexes mRankings
 * by every card definition's name.
 */
using StarRealms.ScriptedAi;
using UnityEngine;

public class FactionAiBehavior : RankingAiBehavior
{
    public FactionAiBehavior() 
    {
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) 
        {
            if (IsFavored(def))
                mRankings[def.name].BaseValue += 10f;
        }
    }

    protected virtual bool IsFavored(GameCardDef def)
    {
        return false;
    }
}

public class CultAiBehavior: FactionAiBehavior
{
	public CultAiBehavior() { }
    public override string GetRankingXmlFilename()
    {
        return "hard_ai_ranking";
    }
    protected override bool IsFavored(GameCardDef def)
    {
        return def.faction == "Machine Cult";
    }
}


public class TradeFederationAiBehavior: FactionAiBehavior
{
	public TradeFederationAiBehavior() { }
    public override string GetRankingXmlFilename()
    {
        return "control_ai_ranking";
    }
    protected override bool IsFavored(GameCardDef def)
    {
        // Favors Federation cards and every base, whatever its faction.
        return def.faction == "Federation" || def.cardType == CardType.Base;
    }
}

public class StarEmpireAiBehavior: FactionAiBehavior
{
	public StarEmpireAiBehavior() { }
    public override string GetRankingXmlFilename()
    {
        // Star Empire and Blob both use the aggro ranking file and differ only in favored faction.
        return "aggro_ai_ranking";
    }
    protected override bool IsFavored(GameCardDef def)
    {
        return def.faction == "Star Empire";
    }
}

public class BlobAiBehavior: FactionAiBehavior
{
	public BlobAiBehavior() { }
    public override string GetRankingXmlFilename()
    {
        return "aggro_ai_ranking";
    }
    protected override bool IsFavored(GameCardDef def)
    {
        return def.faction == "Blob";
    }
}
