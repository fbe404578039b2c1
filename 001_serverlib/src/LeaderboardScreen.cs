/*
 * On start, asks for the first pageSize players ranked by wins. It then polls the request every
 * frame until it is done and fills listLabel with one of three things: an error, a message from
 * the server, or one line per entry.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// The online leaderboard: the first page of players by wins, one line each, the player's own
/// line marked.
/// </summary>
public class LeaderboardScreen : StartMenuScreen
{
	public GuiLabel listLabel;
	public int pageSize = 10;

	WWW mListWww;

	public void Start()
	{
		base.Start();

		listLabel.text = "Fetching...";
		mListWww = OnlineInfoManager.Instance.GetLeaderboardList("wins", OnlineInfoManager.Instance.PlayerName, 0, pageSize);
	}

	public void Update()
	{
		base.Update();

		if (mListWww == null || !mListWww.isDone) return;
		if (mListWww.error != null) {
			listLabel.text = "Error: " + mListWww.error;
		} else if (mListWww.text.StartsWith("EX")) {
			listLabel.text = mListWww.text.Substring(2).Trim();
		} else {
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(mListWww.text);
			string text = string.Empty;
			foreach (XmlNode entry in xd.SelectNodes("leaderboard/entry")) {
				string name = entry.GetAttr("name", "");
				text += string.Format("{0}. {1}  {2} wins{3}\n", entry.GetAttr("rank", ""), name, entry.GetAttr("wins", "0"),
					name == OnlineInfoManager.Instance.PlayerName ? "  <- you" : "");
			}
			listLabel.text = text;
		}
		// Dropping the request makes sure a reply is handled only once.
		mListWww = null;
	}
}
