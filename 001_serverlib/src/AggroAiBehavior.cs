/// <summary>
/// Ranking AI that values combat, for the Hard AI to choose when the trade row suits a fast game.
/// </summary>
public class AggroAiBehavior: RankingAiBehavior
{
    public override string GetRankingXmlFilename()
    {
        return "aggro_ai_ranking";
    }
}
