/// <summary>
/// Ranking AI that values bases, authority and economy, for the Hard AI to choose when the trade
/// row suits a slower game.
/// </summary>
public class ControlAiBehavior: RankingAiBehavior
{
    public override string GetRankingXmlFilename()
    {
        return "control_ai_ranking";
    }
}
