/*
 * Holds a level definition in inspector-editable fields and converts it to and from an XML level
 * file. LoadXml reads a file, fills the fields and remembers its path, and Save writes the fields
 * back to that path in the same element layout. Multi-line text fields become one child element
 * per line. A level always has two players and three achievements. Defaults filled in on load
 * (authority 50, draw 3 or 5, the default deck) are written out explicitly on the next save.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualenia.Xml;
using System.IO;
using System.Xml;
using System.Linq;

public class SrLevel : MonoBehaviour
{
	public string LevelName;
	public string Background;
	public string Narrator;
	public string RulesClass;
	public string Header;
	[TextArea(3, 5)]
	public string Synopsis;
	[TextArea(3, 10)]
	public string Story;
	[TextArea(3, 5)]
	public string RulesDescription;
	[TextArea(3, 5)]
	public string InGameText;
	public string[] TradeDeck;
	public SrLevelPlayer Player1;
	public SrLevelPlayer Player2;
	public SrAchievement Achieve1;
	public SrAchievement Achieve2;
	public SrAchievement Achieve3;
	public string FileName;
	
	/// <summary>
	/// Joins the inner text of the element's children with newlines. A missing element gives an
	/// empty string, which Save writes back as one empty element.
	/// </summary>
	private string ParseLines (XmlElement el)
	{
		if (el == null)
			return string.Empty;
		return string.Join ("\n", el.GetElements ().Select (e => e.InnerText).ToArray ());
	}
	
	void WriteStrings (XmlWriter w, string strings, string elname)
	{
		// StringSplitOptions.None keeps blank lines, so "a\n\nb" becomes three elements and
		// reloads unchanged.
		foreach (var s in strings.Split (new string[] {"\n"}, System.StringSplitOptions.None)) {
			w.WriteStartElement (elname);
			w.WriteValue (s);
			w.WriteEndElement ();
		}
	}
	
	void WriteCards (XmlWriter w, SrLevelCard[] cards, string elname, string shuffle = null)
	{
		// A null or empty list writes no element. An empty Deck therefore reloads as the default
		// Scout/Viper deck.
		if ((cards != null) && (cards.Length > 0)) {
			w.WriteStartElement (elname);
			if (shuffle != null) {
				w.WriteAttributeString ("shuffle", shuffle);
			}
			for (int i = 0; i < cards.Length; i++) {
				var c = cards [i];
				w.WriteStartElement ("card");
				w.WriteAttributeString ("qty", c.Qty.ToString ());
				w.WriteAttributeString ("name", c.Card);
				w.WriteEndElement ();
			}
			w.WriteEndElement ();
		}
	}

	public void Save ()
	{
		if (string.IsNullOrEmpty (FileName)) {
			return;
		}
		XmlWriterSettings settings = new XmlWriterSettings ();
		settings.OmitXmlDeclaration = true;
		settings.Indent = true;
		
		// The level is written in memory first, so a failed write leaves the file as it was.
		var buffer = new MemoryStream ();
		XmlWriter w = XmlWriter.Create (buffer, settings);
		w.WriteStartElement ("level");
		w.WriteAttributeString ("name", LevelName);
		if (!string.IsNullOrEmpty (RulesClass)) {
			w.WriteAttributeString ("setting", RulesClass);
		}
		w.WriteStartElement ("cutscene");
		w.WriteAttributeString ("header", Header);
		w.WriteAttributeString ("bkg", Background);
		w.WriteAttributeString ("narrator", Narrator);
		w.WriteStartElement ("synopsis");
		WriteStrings (w, Synopsis, "li");
		w.WriteEndElement ();
		w.WriteStartElement ("story");
		WriteStrings (w, Story, "p");
		w.WriteEndElement ();
		w.WriteStartElement ("rules");
		WriteStrings (w, RulesDescription, "p");
		w.WriteEndElement ();
		w.WriteEndElement ();

		w.WriteStartElement ("ingametext");
		WriteStrings (w, InGameText, "p");
		w.WriteEndElement ();
		
		w.WriteStartElement ("achievements");
		var achievements = new SrAchievement[] { Achieve1, Achieve2, Achieve3 };
		// Each achievement's star attribute comes from its position, 1 to 3. Its ClassType becomes
		// a child element name, and its Args become that element's attributes.
		for (int i = 0; i < 3; i++) {
			var achievement = achievements [i];
			w.WriteStartElement ("achievement");
			w.WriteAttributeString ("exp", achievement.Exp);
			w.WriteAttributeString ("star", (i + 1).ToString ());
			w.WriteStartElement (achievement.ClassType);
			foreach (var arg in achievement.Args) {
				w.WriteAttributeString (arg.Name, arg.Value);
			}
			w.WriteEndElement ();
			w.WriteEndElement ();
		}
		w.WriteEndElement ();
			
		w.WriteStartElement ("tradedeck");
		// Each trade-deck card is stored as an attribute name with value "true"; LoadXml reads
		// back only the names.
		foreach (var c in TradeDeck) {
			w.WriteAttributeString (c, "true");
		}
		w.WriteEndElement ();
			
		foreach (var p in new SrLevelPlayer[] { Player1, Player2 }) {
			w.WriteStartElement ("player");
			w.WriteAttributeString ("name", p.Name);
			w.WriteAttributeString ("avatar", p.Avatar);
			w.WriteAttributeString ("authority", p.Authority.ToString ());
			w.WriteAttributeString ("draw", p.StartDraw.ToString ());
			if (!string.IsNullOrEmpty (p.Ai)) {
				w.WriteAttributeString ("ai", p.Ai);
			}
			WriteCards (w, p.Deck, "deck", p.ShuffleDeck ? "true" : "false");
			WriteCards (w, p.Bases, "bases");
			w.WriteEndElement ();
		}
		w.WriteEndElement ();
		
		// Flush and Close push all pending output into the buffer before its bytes are written to
		// the file.
		w.Flush ();
		w.Close ();
		File.WriteAllBytes (FileName, buffer.ToArray ());
		buffer.Close ();
	}
	
	public void LoadXml (string path)
	{
		XmlDocument doc = new XmlDocument ();
		// A null resolver keeps the document from fetching external resources while it loads.
		doc.XmlResolver = null;
		doc.LoadXml (File.ReadAllText (path));
		
		FileName = path;
		
		var lvl = doc.DocumentElement;
		// XmlElement.GetAttribute returns an empty string when the attribute is absent, and Save
		// then omits the setting attribute.
		RulesClass = lvl.GetAttribute("setting");
		LevelName = lvl.GetRequiredAttribute ("name");
		var cutscene = lvl.GetRequiredElement ("cutscene");
		Header = cutscene.GetAttribute ("header");
		Background = cutscene.GetAttribute ("bkg");
		Narrator = cutscene.GetAttribute ("narrator");
		Story = ParseLines (cutscene.GetRequiredElement ("story"));
		Synopsis = ParseLines (cutscene.GetRequiredElement ("synopsis"));
		RulesDescription = ParseLines (cutscene.GetRequiredElement ("rules"));
		InGameText = ParseLines (lvl.GetChildElement ("ingametext"));
		
		// Without a tradedeck element, TradeDeck keeps its previous value.
		if(lvl.HasElement("tradedeck")) {
			var el = lvl.GetRequiredElement ("tradedeck");
			TradeDeck = el.GetAttributes ().Select (a=>a.Name).ToArray ();
		}
		
		// Players are taken by document order. Player1 draws 3 and Player2 draws 5 unless the file
		// sets a draw. Fewer than two player elements makes the indexing throw.
		var playerElements = lvl.GetElements ().Where (e => e.Name == "player").ToList ();
		Player1 = ParsePlayer (playerElements [0], 3);
		Player2 = ParsePlayer (playerElements [1], 5);

		// Achievements are matched by position among the child elements, so the first three become
		// stars 1 to 3.
		var achievements = lvl.GetRequiredElement("achievements").GetElements().ToList();
		Achieve1 = ParseAchievement(achievements[0]);
		Achieve2 = ParseAchievement(achievements[1]);
		Achieve3 = ParseAchievement(achievements[2]);

	}

	SrAchievement ParseAchievement (XmlElement el)
	{
		var achievement = new SrAchievement();
		achievement.Exp = el.GetRequiredAttribute("exp");
		// The single child's name and all its attributes become ClassType and Args, mirroring how
		// Save writes them.
		var classEl = el.OnlyChildElement();
		achievement.ClassType = classEl.Name;
		var args = new List<SrAchievementArg>();
		foreach(XmlAttribute a in classEl.Attributes)
		{
			args.Add(new SrAchievementArg { Name = a.Name, Value = a.Value });
		}
		achievement.Args = args.ToArray();
		return achievement;
	}
	
	SrLevelCard[] ParseCards (XmlElement el)
	{
		var cards = new List<SrLevelCard> ();
		
		// Child elements other than card are skipped.
		foreach (XmlElement e in el.GetElements()) {
			if (e.Name == "card") {
				cards.Add (new SrLevelCard () {
					Qty = e.GetIntAttribute ("qty"),
					Card = e.GetRequiredAttribute ("name")
				});
			}
		}
		
		return cards.ToArray ();
	}
	
	SrLevelPlayer ParsePlayer (XmlElement e, int defaultDraw)
	{	
		var result = new SrLevelPlayer ();
		result.Name = e.GetRequiredAttribute ("name");
		result.Authority = e.HasAttribute ("authority") ? e.GetIntAttribute ("authority") : 50;
		result.Avatar = e.GetRequiredAttribute ("avatar");
		result.StartDraw = e.HasAttribute ("draw") ? e.GetIntAttribute ("draw") : defaultDraw;
		// An absent ai attribute gives an empty string, and Save omits ai in that case.
		result.Ai = e.GetAttribute ("ai");
		if (e.HasElement ("deck")) {
			var deckEl = e.GetRequiredElement ("deck");
			// Shuffle defaults to true, as it does for the default deck below.
			result.ShuffleDeck = deckEl.HasAttribute ("shuffle") ? deckEl.GetBoolAttribute ("shuffle") : true;
			result.Deck = ParseCards (deckEl);
		} else {
			// Default starting deck: 8 Scout and 2 Viper, shuffled.
			result.ShuffleDeck = true;
			result.Deck = new SrLevelCard[] {
				new SrLevelCard () {
					Qty = 8,
					Card = "Scout"
				},
				new SrLevelCard () {
					Qty = 2,
					Card = "Viper"
				}
			};
		}
		
		if (e.HasElement ("bases")) {
			result.Bases = ParseCards (e.GetRequiredElement ("bases"));
		}
		return result;
	}
}

[System.Serializable]
public class SrLevelPlayer
{
	public string Name;
	public string Avatar;
	public int Authority;
	public SrLevelCard[] Deck;
	public SrLevelCard[] Bases;
	public string Ai;
	public int StartDraw;
	public bool ShuffleDeck;
}

[System.Serializable]
public class SrLevelCard
{
	public int Qty;
	public string Card;
}

[System.Serializable]
public class SrAchievement
{
	public string Exp;
	public string ClassType;
	public SrAchievementArg[] Args;
}

[System.Serializable]
public class SrAchievementArg
{
	public string Name;
	public string Value;
}
