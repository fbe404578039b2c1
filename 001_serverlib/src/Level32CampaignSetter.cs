/// <summary>
/// The plain rules; the Heretics computer player checks for this mission to use its combat on
/// bases.
/// </summary>
public class Level32CampaignSetter : CampaignSetter
{
	public Level32CampaignSetter() {}
}
