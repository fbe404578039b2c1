using System.Xml;

/// <summary>
/// A player's record as the server's user_profile answer gives it: a &lt;profile&gt; element with
/// the attributes level, stars, total_stars, wins and games.
/// </summary>
public class UserProfile
{
	public int level;
	public int currentStars;
	public int totalStars;
	public int wins;
	public int totalGames;

	public UserProfile(string xml)
	{
		var doc = new XmlDocument();
		doc.LoadXml(xml);
		var e = doc.DocumentElement;
		level = Attr(e, "level");
		currentStars = Attr(e, "stars");
		totalStars = Attr(e, "total_stars");
		wins = Attr(e, "wins");
		totalGames = Attr(e, "games");
	}

	static int Attr(XmlElement e, string name)
	{
		int v;
		return int.TryParse(e.GetAttribute(name), out v) ? v : 0;
	}

	/// <summary>
	/// A fraction: 0.25 for one win in four games, 0 with no games.
	/// </summary>
	public float winPercentage
	{
		get { return totalGames == 0 ? 0f : (float)wins / totalGames; }
	}
}
