/*
 * Decides how many stars a player earned on a level, using achievement rules in the level's XML
 * config. Achievements.ComputeAchievements loads the XML resource named by the game's LevelStr.
 * ParseAchievements then turns each child of level/achievements into an AchievementData, and each
 * of that child's elements into a tracker class found by name. Every concrete tracker derives from
 * ValueTracker, which reads lessthan/morethan bounds and tests one number that each subclass pulls
 * from the GameState. The last achievement in document order whose trackers all pass sets the star
 * count, and TrackAchievements keeps the best count per level in DataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Qualenia.Xml;

/// <summary>
/// One achievement entry: its star count, the exp string read from the XML, and the trackers that
/// must all pass for it.
/// </summary>
public class AchievementData
{
	public int star;
	public string exp;
	public List<AchievementTracker> trackers = new List<AchievementTracker>();
}

/// <summary>
/// Base class
/// </summary>
public class AchievementTracker 
{
	public virtual bool IsAchieved(GameState game)
	{
		return false;
	}

	public virtual void Parse(XmlNode n)
	{
	}
}

public abstract class ValueTracker : AchievementTracker
{
	public int lessthanValue;
	public bool hasLessThan;
	public int morethanValue;
	public bool hasMoreThan;

	protected abstract int GetTrackedValue(GameState game);

	/// <summary>
	/// At least one of the two attributes must be present, or a UnityException is thrown; values go
	/// through int.Parse, which throws on non-numeric text.
	/// </summary>
	public override void Parse(XmlNode n)
	{
		if (n.Attributes["lessthan"] != null)
		{
			this.hasLessThan = true;
			this.lessthanValue = int.Parse(n.Attributes["lessthan"].Value);
		}
		if (n.Attributes["morethan"] != null)
		{
			this.hasMoreThan = true;
			this.morethanValue = int.Parse(n.Attributes["morethan"].Value);
		}
		if (!hasLessThan && !hasMoreThan)
			throw new UnityException("MoreThan and/or LessThan required");
	}

	/// <summary>
	/// Bounds are inclusive and joined by OR, not treated as a range: with lessthan=2 and
	/// morethan=10, a value of 2 or 12 passes but 5 fails. GetTrackedValue may run twice here,
	/// which matters for trackers that write to the game state.
	/// </summary>
	public override bool IsAchieved(GameState game)
	{
		bool rv = false;
		if (hasLessThan)
			rv |= GetTrackedValue(game) <= lessthanValue;
		if (hasMoreThan)
			rv |= GetTrackedValue(game) >= morethanValue;
		return rv;
	}
}

public class TurnTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.Turn;
	}
}

public class AuthTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.localPlayer.authority;
	}
}

public class AuthDifTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.localPlayer.authority - game.remotePlayer.authority;
	}
}

public class AuthFromBaseTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.authCameFromBases;
	}
}

public class TradeFromBaseTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.tradeCameFromBases;
	}
}

public class PurchasedShipTracker : ValueTracker
{
	string cardName;

	public override void Parse(XmlNode n)
	{
		base.Parse(n);
		// The card attribute is required; GetCardCount then counts cards with that definition name
		// owned by the local player.
		cardName = n.Attributes["card"].Value;
	}

	protected override int GetTrackedValue(GameState game)
	{
		return game.GetCardCount(gc =>
		                         gc.def.name == cardName && gc.owner == game.localPlayer);
	}
}

public class PurchasedTypeTracker : ValueTracker
{
	string shipType;

	public override void Parse(XmlNode n)
	{
		base.Parse(n);
		shipType = n.Attributes["type"].Value;
	}
	
	protected override int GetTrackedValue(GameState game)
	{
		// Counts across the whole game with no owner filter; an unrecognised type yields 0.
		switch (shipType)
		{
		case "base":
			return game.GetCardCount(gc => gc.def.IsBase);
		case "gambit":
			return game.GetCardCount(gc => gc.def.IsGambit);
		case "ship":
			return game.GetCardCount(gc => gc.def.IsShip);
		case "outpost":
			return game.GetCardCount(gc => gc.def.isOutpost);
		}
		return 0;
	}
}

public class CardTracker : ValueTracker
{
	public enum CardTrackerSource
	{
		ScrappedCards,
		MyPermanents,
	}

	[FromXmlAttribute] public CardTrackerSource source;
	[FromXmlAttribute] public CardType cardType = CardType.None;
	
	public override void Parse(XmlNode n)
	{
		base.Parse(n);
		Qualenia.Xml.XmlExtensions.SetAttributesFromXml(this, n as XmlElement);
	}

	/// <summary>
	/// A card matches only when cardType was set and equals the card's type, so a tracker left at
	/// CardType.None counts nothing.
	/// </summary>
	bool FilterCard(GameCard c)
	{
		bool rv = true;
		rv &= this.cardType != CardType.None && c.def.cardType == this.cardType;
		return rv;
	}

	protected override int GetTrackedValue(GameState game)
	{
		IEnumerable<GameCard> cards;
		switch (source)
		{
		case CardTrackerSource.ScrappedCards:
			cards = game.scrapedCards;
			break;
		case CardTrackerSource.MyPermanents:
			cards = game.localPlayer.mPermanents;
			break;
		default:
			// Any source value outside the two enum members throws.
			throw new ArgumentException("source=" + source);
		}
		return System.Linq.Enumerable.Count(cards, c => FilterCard(c));
	}
}

public class CardInDeckTracker : ValueTracker
{
	protected string cardName;
	protected string card2Name;
	protected StarRealmsFaction faction;
	protected StarRealmsFaction[] factions;
	protected string cost;
	protected string costEquals;
	protected bool IsBase;

	/// <summary>
	/// Only the first attribute present in this order is read: card (with optional card2), faction,
	/// factions, cost, costequals, base. For example, an element with both faction and cost keeps
	/// only the faction.
	/// </summary>
	public override void Parse(XmlNode n)
	{
		base.Parse(n);
		if (n.Attributes["card"] != null)
		{
			cardName = n.Attributes["card"].Value;
			if (n.Attributes["card2"] != null)
			{
				card2Name = n.Attributes["card2"].Value;
			}
		}
		else if (n.Attributes["faction"] != null)
		{
			faction = StarRealmsFaction.Parse(n.Attributes["faction"].Value);
		}
		else if (n.Attributes["factions"] != null)
		{
			factions = n.Attributes["factions"].Value.Split(',').Select(s =>
				StarRealmsFaction.Parse(s.Trim())).ToArray();
		}
		else if (n.Attributes["cost"] != null)
		{
			cost = n.Attributes["cost"].Value;
		}
		else if (n.Attributes["costequals"] != null)
		{
			costEquals = n.Attributes["costequals"].Value;
		}
		else if (n.Attributes["base"] != null)
		{
			IsBase = Convert.ToBoolean(n.Attributes["base"].Value);
		}
	}

	/// <summary>
	/// Tests the fields in the same order. cost counts cards dearer than the value (cost="3" counts
	/// trade cost 4 and up), while costequals counts an exact match. With no filter, the whole deck
	/// size is returned. factions and IsBase are read only by CardDiffInDeckTracker.
	/// </summary>
	protected override int GetTrackedValue(GameState game)
	{
		if (!string.IsNullOrEmpty(cardName))
		{
			int res = game.localPlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
			if (!string.IsNullOrEmpty(card2Name))
				res += game.localPlayer.TotalDeck.FindAll(c => c.def.name == card2Name).Count;
			return res;
		}
		else if (faction != null)
		{
			return game.localPlayer.TotalDeck.FindAll(c => faction.Equals(c.def.faction)).Count;
		}
		else if (!string.IsNullOrEmpty(cost))
		{
			return game.localPlayer.TotalDeck.FindAll(c => c.def.tradeCost > int.Parse(cost)).Count;
		}
		else if (!string.IsNullOrEmpty(costEquals))
		{
			return game.localPlayer.TotalDeck.FindAll(c => c.def.tradeCost == int.Parse(costEquals)).Count;
		}
		else
		{
			return game.localPlayer.TotalDeck.Count;
		}
	}
}

public class CardDiffInDeckTracker : CardInDeckTracker
{
	/// <summary>
	/// Each branch returns local count minus remote count, so a negative value means the opponent
	/// has more; here cost is compared for equality.
	/// </summary>
	protected override int GetTrackedValue(GameState game)
	{
		if (!string.IsNullOrEmpty(cardName))
		{
			var myCount = game.localPlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
			var theirCount = game.remotePlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
			return myCount - theirCount;
		}
		else if (faction != null)
		{
			var myCount = game.localPlayer.TotalDeck.FindAll(c => faction.Equals(c.def.faction)).Count;
			var theirCount = game.remotePlayer.TotalDeck.FindAll(c => faction.Equals(c.def.faction)).Count;
			return myCount - theirCount;
		}
		else if (factions != null)
		{
			// Takes the smallest lead across the listed factions: leads of 3 and -1 give -1, so a
			// morethan bound must hold for every faction.
			return System.Linq.Enumerable.Min(factions, f =>
			{
				var myCount = game.localPlayer.TotalDeck.FindAll(c => f.Equals(c.def.faction)).Count;
				var theirCount = game.remotePlayer.TotalDeck.FindAll(c => f.Equals(c.def.faction)).Count;
				return myCount - theirCount;
			});
		}
		else if (!string.IsNullOrEmpty(cost))
		{
			var myCount = game.localPlayer.TotalDeck.FindAll(c => c.def.tradeCost == int.Parse(cost)).Count;
			var theirCount = game.remotePlayer.TotalDeck.FindAll(c => c.def.tradeCost == int.Parse(cost)).Count;
			return myCount - theirCount;
		}
		else if (IsBase)
		{
			var myCount = game.localPlayer.TotalDeck.FindAll(c => c.def.IsBase).Count;
			var theirCount = game.remotePlayer.TotalDeck.FindAll(c => c.def.IsBase).Count;
			return myCount - theirCount;
		}
		else
		{
			return game.localPlayer.TotalDeck.Count - game.remotePlayer.TotalDeck.Count;
		}
	}
}

public class DiffFactionInDeckTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		List<string> differentFactions = new List<string>();
		game.localPlayer.TotalDeck.ForEach(delegate(GameCard card) {
			// Counts distinct factions in the local deck, leaving out Unaligned and Gambit.
			if (!differentFactions.Contains(card.def.faction) && card.def.faction != ASFaction.Unaligned && card.def.faction != ASFaction.Gambit)
				differentFactions.Add(card.def.faction);
		});
		return differentFactions.Count;
	}
}

public class BasesInGameTracker : ValueTracker
{
	/// <summary>
	/// Bases are counted by default. Only the presence of an attribute matters, not its value:
	/// outpost adds outposts, and hero replaces bases with heroes.
	/// </summary>
	private bool lookForOutposts = false;
	private bool lookForHero = false;
	private bool lookForBase = true; // default behavior

	public override void Parse(XmlNode n)
	{
		if (n.Attributes["outpost"] != null)
		{
			lookForOutposts = true;
		}
		if (n.Attributes["hero"] != null)
		{
			lookForHero = true;
			lookForBase = false; //hero is not a base
		}
		base.Parse(n);
	}

	protected override int GetTrackedValue(GameState game)
	{
		return game.localPlayer.mPermanents.FindAll(c => (lookForBase && c.def.IsBase) || (lookForOutposts && c.def.isOutpost) || (lookForHero && c.def.cardType == CardType.Hero)).Count;
	}
}

public class GambitUsedTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.turnThatPlayedGambit;
	}
}

public class MaxCombatTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		// Reading this value also raises the game's stored maximum to this turn's combat. For
		// example, a max of 7 and 9 dealt this turn stores and returns 9, so each evaluation keeps
		// the record current.
		if (game.combatDealtInThisTurn > game.maxCombatDealtInOneTurn)
		{
			game.maxCombatDealtInOneTurn = game.combatDealtInThisTurn;
		}
		return game.maxCombatDealtInOneTurn;
	}
}

public class TotalScrapTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		return game.totalScrapHandDiscard;
	}
}

public class CardsInTradeRowTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		// Sums the center row list and the cards left in the main deck.
		return game.CenterRowCardList.Count + game.mainDeck.Count;
	}
}

public class ScrapTracker : ValueTracker
{
	string faction;
	bool hasCardType;
	CardType cardType;

	public override void Parse(XmlNode n)
	{
		if (n.Attributes["faction"] != null)
		{
			faction = n.Attributes["faction"].Value;
		}
		if (n.Attributes["cardtype"] != null)
		{
			// The cardtype name is matched case-insensitively; an unknown name makes Enum.Parse
			// throw.
			cardType = (CardType) Enum.Parse(typeof(CardType), n.Attributes["cardtype"].Value, true);
			hasCardType = true;
		}
		base.Parse(n);
	}
	
	protected override int GetTrackedValue(GameState game)
	{
		// A missing faction or cardtype filter lets every scrapped card pass that test.
		return game.scrapedCards.FindAll(c =>
                    {
                        if (!string.IsNullOrEmpty(this.faction) && c.def.faction != this.faction)
                            return false;
                        if (hasCardType && c.def.cardType != cardType)
                            return false;
                        return true;
                    }).Count;
	}
}

public class ScrapDifFactionsTracker : ValueTracker
{
	protected override int GetTrackedValue(GameState game)
	{
		// No faction is excluded here, unlike DiffFactionInDeckTracker.
		List<string> factions = new List<string>();
		game.scrapedCards.ForEach(delegate(GameCard card){
			if (!factions.Contains(card.def.faction))
				factions.Add(card.def.faction);
		});
		return factions.Count;
	}
}

public class DrawnCardTracker : ValueTracker
{
    protected override int GetTrackedValue(GameState game)
    {
		// Like MaxCombatTracker, this raises the game's stored maximum of extra cards drawn in one
		// turn before returning it.
		if (game.additionalDrawnCards < game.addDrawnCardsThisTurn)
            game.additionalDrawnCards = game.addDrawnCardsThisTurn;
        return game.additionalDrawnCards;
    }
}

public class Achievements
{
	/// <summary>
	/// Created lazily on first Instance access and then reused.
	/// </summary>
	private static Achievements instance;
	public List<AchievementData> achievementDatas;

	public static Achievements Instance
	{
		get {
			if (instance == null)
				instance = new Achievements();
			return instance;
		}
	}
	
	public void ParseAchievements(XmlNode achievementsNode)
	{
		if (achievementsNode == null)
			return;

		// Replaces any previous list, so only the most recently parsed level's achievements
		// remain.
		achievementDatas = new List<AchievementData>(3);

		Debug.Log("Parsing achievements");

		foreach (XmlNode achievementNode in achievementsNode.ChildNodes)
		{
			AchievementData ad = new AchievementData();
			// A missing star defaults to the entry's position: the third achievement without one
			// gets 3.
			ad.star = int.Parse(achievementNode.GetAttr("star", (achievementDatas.Count + 1).ToString()));
			ad.exp = achievementNode.GetAttr("exp", "--");
			foreach (XmlNode reqNode in achievementNode.ChildNodes)
			{
				// Element names map to tracker classes: <turn morethan="5"/> becomes TurnTracker,
				// created through its parameterless constructor. A name with no matching type
				// throws.
				string typeName = char.ToUpper(reqNode.Name[0]) + reqNode.Name.Substring(1) + "Tracker";
				Type type = Type.GetType(typeName);

				if (type == null)
					throw new UnityException("Unable to find " + typeName);

				var tracker = (Activator.CreateInstance(type) as AchievementTracker);
				tracker.Parse(reqNode);
				ad.trackers.Add(tracker);
			}
			achievementDatas.Add(ad);
		}

		Debug.Log("Achievements parsed");
	}

	public int ComputeAchievements(GameState game)
	{
		// The level config is loaded and parsed again on every call.
		TextAsset configXml = (TextAsset)Resources.Load(game.LevelStr);
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(configXml.text);
		doc.Normalize();
		XmlNode achievementNode = doc.SelectSingleNode("level/achievements");
		if (achievementNode == null)
		{
			return 0;
		}

		ParseAchievements(achievementNode);

		// do achievement calculations with data above
		AchievementData earned = null;
		// Checks from the last entry back and stops at the first whose trackers all pass; an entry
		// with no trackers passes.
		for (int i = achievementDatas.Count - 1; i >= 0; i--)
		{
			bool isAchieved = true;
			// The &= inside ForEach still calls every tracker after one fails, so the trackers
			// that update game state run every time.
			achievementDatas[i].trackers.ForEach(t =>
			{
				isAchieved &= t.IsAchieved(game);
			});
			if (isAchieved)
			{
				earned = achievementDatas[i];
				break;
			}
		}
		
		return earned == null ? 0 : earned.star;
	}

	/// <summary>
	/// Saves the star count under LevelStr + "_achievement" only when it beats the stored one, and
	/// zero is never saved. If 2 is stored and 1 is reached, 2 stays, but 1 is still returned.
	/// </summary>
	public int TrackAchievements(GameState game)
	{
		int achievementReached = this.ComputeAchievements(game);
		if (achievementReached > 0)
		{
			if (!DataManager.Instance.HasData(game.LevelStr + "_achievement"))
			{
				DataManager.Instance.SetData(game.LevelStr + "_achievement", achievementReached);
			}
			else
			{
				int storedAchievement = DataManager.Instance.GetData<int>(game.LevelStr + "_achievement");
				if (achievementReached > storedAchievement)
				{
					DataManager.Instance.SetData(game.LevelStr + "_achievement", achievementReached);
				}
			}
		}

		return achievementReached;
	}

	/// <summary>
	/// Returns the first entry with that star value, or null; both checks only log and do not stop
	/// the lookup.
	/// </summary>
	AchievementData GetAchievement(int starCount)
	{
		if (achievementDatas == null || achievementDatas.Count == 0)
		{
			Debug.Log("No achievements defined");
		}
		if (starCount > 3)
		{
			Debug.LogWarning("Star count is invalid");
		}

		return achievementDatas.Find(a => a.star == starCount);
	}
}
