/*
 * Interprets AI play scripts read from XML. Each element becomes an AiScriptPlayItem whose class
 * is chosen by the element's name, and Execute either tests a condition or attempts an action.
 * ScriptedAi holds the items under playLoop in order and stops at the first one that succeeds.
 * Conditions nest as child elements. ScriptedAiContext carries the AI and a fallback function that
 * defaultLogic elements call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Qualenia.Xml;
using Qualenia.Object;
using System.Linq;

namespace StarRealms.ScriptedAi {
	public class ScriptedAiContext {
		public GameAI ai;
		public Func<bool> DefaultLogic;
		public ScriptedAiContext(GameAI ai, Func<bool> playLogic) {
			this.ai = ai;
			DefaultLogic = playLogic;
		}
	}

	public class ScriptedAi {

		public List<AiScriptPlayItem> PlayCardScript = new List<AiScriptPlayItem>();

		public bool TryPlayCard(ScriptedAiContext ctx) {
			// Items are tried in document order, so earlier items take priority; an empty script
			// returns false.
			foreach (var item in PlayCardScript) {
				if (item.Execute(ctx)) {
					return true;
				}
			}
			return false;
		}

		public void LoadFromXml(string xmldoc) {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmldoc);
			// The root element must contain playLoop; each child element becomes one item.
			var node = doc.DocumentElement.GetRequiredElement("playLoop");
			foreach (var child in node.GetElements()) {
				var playItem = AiScriptPlayItem.Create(child);
				PlayCardScript.Add(playItem);
			}
		}
	}

	public class AiScriptPlayItem {
		public virtual bool Execute(ScriptedAiContext ctx) {
			return false;
		}
		public virtual void Parse(XmlElement e) {}
		public static AiScriptPlayItem Create(XmlElement e) {
			// The name's first letter is uppercased and "Logic" is appended, so <haveCard> gives
			// StarRealms.ScriptedAi.HaveCardLogic and <defaultLogic> gives DefaultLogicLogic. Each
			// item then parses its own element.
			string funcname = e.Name[0].ToString().ToUpper();
			string subname = e.Name.Substring(1);
			var ret = ObjectExtensions.CreateFromString("StarRealms.ScriptedAi." + funcname + subname + "Logic") as AiScriptPlayItem;
			ret.Parse(e);
			return ret;
		}
	}

	public class PlayLogic : AiScriptPlayItem {
		private string mCard;
		/// <summary>
		/// The default TrueLogic lets a play element without a condition play the card whenever the
		/// AI can.
		/// </summary>
		private AiScriptPlayItem mCondition = new TrueLogic();
		public override bool Execute(ScriptedAiContext ctx) {
			// The condition is evaluated inside the card predicate, against the context rather
			// than the candidate card.
			if (ctx.ai.PlayCards((gc) => gc.def.name == mCard && mCondition.Execute(ctx))) {
				return true;
			}
			return false;
		}
		public override void Parse(XmlElement e) {
			mCard = e.GetRequiredAttribute("card");
			if (e.HasElement("condition")) {
				this.mCondition = AiScriptPlayItem.Create(e.GetRequiredElement("condition").OnlyChildElement());
			}
		}
	}

	public class TrueLogic : AiScriptPlayItem {
		public override bool Execute(ScriptedAiContext ctx) {
			return true;
		}
	}

	public class ScrapLogic : AiScriptPlayItem {
		private string mCard;
		private AiScriptPlayItem mCondition;
		public override bool Execute(ScriptedAiContext ctx) {
			if (ctx.ai.ScrapCards(mCard, (gc) => mCondition.Execute(ctx))) {
				return true;
			}
			return false;
		}
		public override void Parse(XmlElement e) {
			mCard = e.GetRequiredAttribute("card");
			// Unlike PlayLogic, a condition element is required here.
			this.mCondition = AiScriptPlayItem.Create(e.GetRequiredElement("condition").OnlyChildElement());
		}
	}


	// True if any of the elements are true
	public class OrLogic : AiScriptPlayItem {
		private List<AiScriptPlayItem> mChecks = new List<AiScriptPlayItem>();
		public override bool Execute(ScriptedAiContext ctx) {
			foreach (var item in mChecks) {
				if (item.Execute(ctx)) {
					return true;
				}
			}
			return false;
		}

		public override void Parse(XmlElement e) {
			// Each child element is one alternative; an Or with no children is always false.
			foreach (var child in e.GetElements()) {
				mChecks.Add(AiScriptPlayItem.Create(child));
			}
		}
	}

	// True if you have the card in the given location
	public class HaveCardLogic : AiScriptPlayItem {
		private string mCard;
		private CardLoc mLoc;
		public override bool Execute(ScriptedAiContext ctx) {
			return ctx.ai.player.GetCards(mLoc).FirstOrDefault((c)=>c.def.name == mCard) != null;
		}
		public override void Parse(XmlElement e) {
			mCard = e.GetRequiredAttribute("card");
			// The loc attribute is matched to CardLoc names case-insensitively.
			mLoc = (CardLoc)Enum.Parse(typeof(CardLoc), e.GetRequiredAttribute("loc"), true);
		}

	}


	public class NumberCompare {
		private bool haveGte = false, haveLte = false;
		private int gte, lte;
		public void Parse(XmlElement e) {
			if (e.HasAttribute("gte")) {
				haveGte = true;
				gte = e.GetIntAttribute("gte");
			}
			if (e.HasAttribute("lte")) {
				haveLte = true;
				lte = e.GetIntAttribute("lte");
			}
			// At least one bound is required.
			if (!haveGte && !haveLte) {
				throw new ArgumentException("lte or gte not found on " + e.Name);
			}
		}

		/// <summary>
		/// When both bounds exist, the value must lie within both.
		/// </summary>
		public bool Compare(int v) {
			if (haveGte && haveLte) return v >= gte && v <= lte;
			// With only gte=3, a value of 3 passes and 2 fails; with only lte=6, a value of 7
			// fails.
			if (haveGte && v >= gte) return true;
			if (haveLte && v <= lte) return true;
			return false;
		}
	}	

	public class HaveAuthorityLogic : AiScriptPlayItem {
		NumberCompare mCompare = new NumberCompare();
		public override bool Execute(ScriptedAiContext ctx) {
			return mCompare.Compare(ctx.ai.player.authority);
		}
		public override void Parse(XmlElement e) {
			mCompare.Parse(e);
		}
	}

	public class HaveDiscardLogic : AiScriptPlayItem {
		NumberCompare mCompare = new NumberCompare();
		public override bool Execute(ScriptedAiContext ctx) {
			return mCompare.Compare(ctx.ai.opponent.authority);
		}
		public override void Parse(XmlElement e) {
			mCompare.Parse(e);
		}
	}

	// True if playing combat card is useful
	public class IsCombatUsefulLogic : AiScriptPlayItem {
		int mCombat;

		public override bool Execute(ScriptedAiContext ctx) {
			// The combat attribute is passed along with the player's current combat.
			return ctx.ai.IsCombatUsefulToKillBases(ctx.ai.player, ctx.ai.player.combat,mCombat);
		}
		public override void Parse(XmlElement e) {
			mCombat =  e.GetIntAttribute("combat");
		}
	}

	// True if we can play this ally ability from:
	// Hand, bases in play or already played
	// True if no one is currently blocking it
	public class CanActivateAllyLogic : AiScriptPlayItem {
		StarRealmsFaction mFaction;

		public override bool Execute(ScriptedAiContext ctx) {
			// global ally use it up
			foreach (var f in ctx.ai.game.GlobalAlly) {
				if (mFaction.Equals(f)) return false;
			}
			GamePlayer pl = ctx.ai.player;
			IEnumerable<GameCard> cards = pl.Permanents.Concat(pl.played).Concat(pl.hand);
			// Cards that can trigger the faction's ally are counted separately from cards that
			// have an ally ability. One triggering card that also has the ability gives 1 < 2 and
			// 1 > 0, which is true.
			int haveAlreadyActivated = 0, willActivate = 0;
			foreach (var c in cards) {
				if (c.def.CanTriggerAlly() && c.HasFaction(mFaction.ToString())) {
					haveAlreadyActivated++;
				}
				if (!c.def.allyAbility.IsNull() && c.HasFaction(mFaction.ToString())) {
					willActivate++;
				}
			}
			return (haveAlreadyActivated < 2 && willActivate > 0);
		}

		public override void Parse (XmlElement e)
		{
			mFaction = StarRealmsFaction.Parse(e.GetRequiredAttribute("faction"));
		}
	}

	public class DefaultLogicLogic : AiScriptPlayItem {
		public override bool Execute(ScriptedAiContext ctx) {
			// Defers to the function the context was built with.
			return ctx.DefaultLogic();
		}
	}
}
