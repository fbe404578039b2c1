using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Linq;
using StarRealms.ScriptedAi;
using Qualenia.Xml;
using UnityEngine;

/// <summary>
/// Buy AI that scores each purchasable card with rules loaded from a ranking XML, one entry per
/// card name.
/// </summary>
public class RankingAiBehavior : DarwinAiBehavior {

	protected Dictionary<string, CardRanking> mRankings;

	// True if we're in "Kill" mode and we're going to focus on deep attacking instead
	// of base bashing
	public bool IsKillMode { get; set; }

	/// <summary>
	/// Any malformed card entry is logged with its name and rethrown, so a bad ranking file stops
	/// construction rather than leaving partial rankings.
	/// </summary>
	public RankingAiBehavior() {
		mRankings = new Dictionary<string, CardRanking>();

		string fn = GetRankingXmlFilename();
		Debug.Log("Loading ranking xml " + fn);
		string xml = AppUtils.LoadTextResource(fn, "xml");

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		foreach (XmlNode cardNode in doc.SelectNodes("//rankings/card")) {
			try {
				CardRanking ranking = new CardRanking {
					Card = cardNode.Attributes["name"].Value,
					BaseValue = float.Parse(cardNode.Attributes["base"].Value),
					MinValue = int.Parse(cardNode.GetAttr("minvalue", "0")),
				};

				foreach (XmlNode adjNode in cardNode.SelectSingleNode("adjustments").ChildNodes) {
					if (adjNode.GetType() == typeof(XmlElement)) {
						ranking.Adjustments.Add(ParseAdjustment(adjNode as XmlElement));
					}
				}

				mRankings[ranking.Card] = ranking;
			} catch (Exception ex) {
				Debug.Log("Error parsing " + cardNode.Attributes["name"].Value + " ex:" + ex);
				throw ex;
			}
		}

		// A card definition with no ranking is warned about and ranked 0, which the buying never
		// picks.
		foreach (string name in CardDefs.Instance.cardDefs.Keys) {
			if (!mRankings.ContainsKey(name)) {
				Debug.LogWarning(name + " not found in " + fn);
				mRankings[name] = new CardRanking { Card = name };
			}
		}


	}

	public virtual string GetRankingXmlFilename() {
		return "hard_ai_ranking";
	}

	public override IEnumerator StartTurnCoroutine() {
		// Kill mode is recomputed once per turn, before any buying decisions in that turn.
		IsKillMode = ai.CanKillPeek(ai.player, 10, 0, ai.opponent);
		Debug.Log ("IsKillMode=" + IsKillMode);
		yield break;
	}

	private CardRankingAdjustment ParseAdjustment(XmlElement n) {
		// Element name maps to a class by capitalising the first letter and appending
		// "Adjustment", e.g. "pertraderow" becomes PertraderowAdjustment.
		string adjName = char.ToUpper(n.Name[0]) + n.Name.Substring(1) + "Adjustment";
		CardRankingAdjustment adj = Activator.CreateInstance(null, adjName).Unwrap() as CardRankingAdjustment;
		adj.ParseNode(n);
		return adj;
	}

	private int SortTradeCost(GameCard x, bool explorercheapest) {
		// Explorer sorts as cost 0 when cheapest-first ordering is wanted for it and as 100
		// otherwise, keeping it out of the head of a cheapest-first list.
		if (x.def.name == "Explorer") return explorercheapest ? 0 : 100;
		return x.def.tradeCost;
	}

	// Generate a "rating" for a card we can buy
	public float BuyCardRating(GameCard gc) {
		CardRanking r = mRankings[gc.def.name];
		float rating = r.CalcValue(gc, ai);

		// WAG for "Getting Stronger 2" and Expeditionary Base - give a big bonus for any bases,
		// since the opponent will buy any base they can to trigger it
		if (ai.game.NextAcqBaseToGame > 0 && gc.def.IsBase) {
			rating += 20.0f;
		}

		Debug.Log("Ranking AI score for " + gc.def.name + " = " + rating);
		return rating;
	}

	public List<GameCard> BuildAcquireList(int trade) {
		
		List<GameCard> affordable = AiLib.BuildConsiders(ai.game, 0,
		                                                  trade,
		                                                  true);

		// Skips SetupCounts and scoring when nothing is affordable.
		if (affordable.Count() == 0) return affordable;
		
		ai.SetupCounts();
		
		return GameAI.Consider(trade, affordable,	BuyCardRating);
	}

	public override GameCard TryAcquire(int trade) {
		List<GameCard> list = BuildAcquireList(trade);
		if (list.Count > 0) {
			// WAG for "Getting Stronger 2" and Expeditionary Base - sort highest cost bases to up
			if (ai.game.NextAcquireTopDeck > 0) {
				// Sort the highest cost cards first, we're going to try to top deck them
				list.Sort((GameCard x, GameCard y) => SortTradeCost(y,true).CompareTo(SortTradeCost(x,true)));
			} else if (ai.game.NextAcqBaseToGame > 0) {
				// Bases get 20 added to their sort key, so a 3-cost base (23) ranks ahead of a
				// 6-cost ship (6).
				list.Sort((GameCard x, GameCard y) => 
				          (SortTradeCost(y,true) + (y.def.IsBase ? 20 : 0)).CompareTo( 
				          	(SortTradeCost(x,true)+ (x.def.IsBase ? 20 : 0))));
			} else {
				// Sort the lowest cost cards first, we'll take the cheapest (most important?) first
				list.Sort((GameCard x, GameCard y) => SortTradeCost(x,false).CompareTo(SortTradeCost(y,false)));
			}
			
			return list[0];
		} else {
			return null;
		}
	}

	// Return true if buying cards between min and min_cost+extra is at all useful
	// Used to make decisions like if you should skull on top of blob colony or geldaris base etc
	public bool IsTradeUsefulMinAcquire(int min, GamePlayer pl, int extra) {
		// False when a card costing at least min is already affordable, since the extra trade
		// would add nothing at that cost level.
		List<GameCard> list = BuildAcquireList(pl.trade);
		if (GameAI.AnyCards(list, (gc) => gc.def.tradeCost >= min))
			return false;
		list = BuildAcquireList(pl.trade+extra);
		if (GameAI.AnyCards(list, (gc) => gc.def.tradeCost >= min))
			return true;
		return false;
	}

	public override GameCard AcquireShipToTop(GameContext ctx, int maxcost) {
		ai.SetupCounts();

		return ctx.card.game.CenterRowCardList.Consider((c) => 
			{
				// Bases and cards above maxcost score -1 so they lose to any rated ship.
				if (c.def.cardType == CardType.Base || c.def.tradeCost > maxcost) return -1;
				return BuyCardRating(c);
			});
	}
}

public class CardRanking {
	public string Card { get; set; }
	public float BaseValue { get; set; }
	public float MinValue { get; set; }
	public IList<CardRankingAdjustment> Adjustments = new List<CardRankingAdjustment>();

	/// <summary>
	/// A total below MinValue becomes -1; with base 5, one adjustment of -3 and minvalue 3, the 2
	/// total is reported as -1.
	/// </summary>
	public float CalcValue(GameCard gc, GameAI ai) {
		float ret = BaseValue;
		foreach (CardRankingAdjustment a in Adjustments) {
			ret += a.CalcAdjustment(gc, ai);
		}
		if (ret >= MinValue) {
			return ret;
		} else {
			return -1;
		}
	}

}

public class CardRankingAdjustment {
	public float Adjustment { get; set; }

	public virtual void ParseNode(XmlNode node) {
		Adjustment = float.Parse(node.Attributes["adjust"].Value);
	}

	public virtual float CalcAdjustment(GameCard gc, GameAI ai) {
		return 0;
	}
}

class AllyAdjustment : CardRankingAdjustment {
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		float points = ai.GetCount(gc.def.faction) * this.Adjustment;
		// Deck size above 16 costs 0.5 per card; with 3 allies at 2 each and a 20-card deck, 6 - 2
		// = 4, never below 0.
		float deckSizePenalty = Mathf.Max(0, (ai.player.TotalDeckCount - 16) * .5f);
		return Mathf.Max(0, points - deckSizePenalty);
	}
}

class CardAdjustment : CardRankingAdjustment {
	private string mName;
	
	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		mName = node.Attributes["name"].Value;
	}

	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		int count = ai.GetCount(mName);
		return count * Adjustment;
	}
}

class TotopAdjustment : CardRankingAdjustment {
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		if (gc.game.NextAcquireTopDeck > 0) {
			return this.Adjustment;
		}
		return 0;
	}
}

class TurnAdjustment : CardRankingAdjustment {
	private int mLessThan;

	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		mLessThan = int.Parse(node.Attributes["lessthan"].Value);
	}

	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		// Despite the name, the turn equal to lessthan still qualifies.
		if (gc.game.Turn <= mLessThan) {
			return this.Adjustment;
		}
		return 0;
	}
}

class AuthAdjustment : CardRankingAdjustment {
	private int mLessThan;
	private bool mOpponent;

	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		mLessThan = int.Parse(node.Attributes["lessthan"].Value);
		mOpponent = (node.Attributes["src"].Value == "opponent");
	}

	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		GamePlayer pl = mOpponent ? ai.opponent : ai.player;
		if (pl.authority <= mLessThan) {
			return this.Adjustment;
		}
		return 0;
	}
}

class PerturnAdjustment : CardRankingAdjustment {
	private int mAfter;
	private float mFlatAdjustment;
	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		mAfter = int.Parse(node.Attributes["after"].Value);
		mFlatAdjustment = float.Parse(node.GetAttr("flatadjust", "0"));
	}
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		if (gc.game.Turn > mAfter) {
			// With after=5, adjust=1.5, flatadjust=2 on turn 8 this gives 3*1.5+2 = 6.5.
			return (gc.game.Turn-mAfter) * this.Adjustment + mFlatAdjustment;
		}
		return 0;
	}	
}


// pertraderow Adjustment will return this.Adjustment * # of cards in trade row costing at least mincost
// plus this.Adjustment * # of cards in trade row costing at most maxcost
class PertraderowAdjustment : CardRankingAdjustment {
	private int mMinCost;
	private int mMaxCost;
	private int mBeforeTurn;
	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		// Defaults of 9999 and -1 disable each side, so only the attributes present contribute; a
		// card matching both adds Adjustment twice.
		mMinCost = int.Parse(node.GetAttr("mincost", "9999"));
		mMaxCost = int.Parse(node.GetAttr("maxcost", "-1"));
		mBeforeTurn = int.Parse(node.GetAttr("beforeturn", "-1"));
	}
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		// beforeturn of 0 or less means no turn limit.
		if (mBeforeTurn > 0 && gc.game.Turn >= mBeforeTurn) return 0;
		float sum = 0;
		foreach (var c in gc.game.CenterRowCardList) {
			if (c.def.tradeCost >= mMinCost) sum += this.Adjustment;
			if (c.def.tradeCost <= mMaxCost) sum += this.Adjustment;
		}
		return sum;
	}	
}

// countcards Adjustment will return this.Adjustment * # of cards between mincost and maxcost in your
// deck, hand, played cards and board
class CountcardsAdjustment : CardRankingAdjustment {
	private int mMinCost;
	private int mMaxCost;
	private CardType mCardType;

	static Dictionary<string,int> adm;

	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		mMinCost = int.Parse(node.GetAttr("mincost", "1"));
		mMaxCost = int.Parse(node.GetAttr("maxcost", "9999"));

		string type = node.GetAttr("type", "ship");
		if (type == "ship") mCardType = CardType.Ship;
		else if (type == "base") mCardType = CardType.Base;
		else throw new Exception("Error parsing " + type);

	}

	private int CountCards(IEnumerable<GameCard> cards) {
		int count = 0;
		foreach (var c in cards) {
			if (c.def.tradeCost >= mMinCost && c.def.tradeCost <= mMaxCost && c.def.cardType == mCardType) {
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// The discard pile is not counted here.
	/// </summary>
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		return (Adjustment * (CountCards(ai.player.Permanents) + 
			CountCards(ai.player.hand) + 
			CountCards(ai.player.deck) +
			CountCards(ai.player.played)));
	}	
}

// My discard pile adjustment
class DiscardAdjustment : CardRankingAdjustment {
	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		return ai.player.discard.Count * this.Adjustment;
	}	
}

// Includes ScriptedAi in card ranking to get control
class ScriptedBridgeAdjustment : CardRankingAdjustment {
	private AiScriptPlayItem mItem;

	public override void ParseNode(XmlNode node) {
		base.ParseNode(node);
		// The adjustment element wraps exactly one scripted-AI item, built through the same
		// factory as play scripts.
		mItem = AiScriptPlayItem.Create((node as XmlElement).OnlyChildElement());
	}

	public override float CalcAdjustment(GameCard gc, GameAI ai) {
		// No default logic is supplied, so an item that falls back to DefaultLogicLogic inside
		// this bridge would call a null delegate.
		var ctx = new ScriptedAiContext(ai,null);
		if (mItem.Execute(ctx)) {
			return Adjustment;
		} else {
			return 0;
		}
	}
}
