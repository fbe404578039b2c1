/*
 * Holds the whole state of a two-player deck-building card game: the trade deck (mainDeck), the
 * five-slot center row, the explorer row, each player's deck, hand, played cards, bases and
 * effects, plus per-turn and per-game counters. Local actions such as playing, acquiring,
 * attacking, scrapping, drawing and ending a turn change this state and then report each change to
 * the Ui and, when a NetworkManager instance exists, to the peer. The peer replays those changes
 * through the Rcv methods and ReceiveCardMoved without sending them back. Cards come from
 * CreateCard, which registers each one by id so that FindCard can resolve ids in network messages.
 * One of the start methods (StartGame, StartSinglePlayerLevel or StartOnlineGame) must run first,
 * because they set mGameMode, players and mCampaignSetting, which most other methods read; the
 * campaign setter is consulted on player-variable changes, acquires, scraps and turn ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Launchie;

public class GameState {
    public int OnlineGameId;
    /// <summary>
    /// Snapshot built from this object by new StartGameInfo(this) at the end of each start method
    /// and again after every end-of-turn bookkeeping, so it always describes the state at the start
    /// of the current turn.
    /// </summary>
    public StartGameInfo StartTurnState { get; set; }
	public string LevelStr { get; set; }
    /// <summary>
    /// Strips a leading "levels/" prefix, so "levels/m1" becomes "m1" and any other value comes
    /// back unchanged; LevelStr must be non-null when this is read.
    /// </summary>
    public string LevelStrShort { get { return
            LevelStr.StartsWith("levels/") ? LevelStr.Substring("levels/".Length) : LevelStr;
        } }
	public SelectedExpansions StartExpansions = new SelectedExpansions();

	/// <summary>
	/// Counts only cards in purchasedCards, which holds cards recorded by TrackPurchasedCard in
	/// AcquireCard or restored from a snapshot in StartGame.
	/// </summary>
	public int GetCardCount(cardSelector selector) {
		return purchasedCards.FindAll(delegate(GameCard c) { return selector(c); }).Count;
	}

    public CampaignSetter Campaign { get { return mCampaignSetting; } }

    /// <summary>
    /// Starts at 1 for new games and goes up by one in each EndTurnBookkeeping, so it counts
    /// half-turns across both players.
    /// </summary>
    public int Turn;
	private GameMode mGameMode;
	/// <summary>
	/// Raised in ForcePlayCard for cards of the "Blob" faction, except "Mech World". Reset to zero
	/// together with basesPlayedThisTurn at the end of each turn.
	/// </summary>
	public int blobsPlayedThisTurn;
    public int basesPlayedThisTurn;
    /// <summary>
    /// In StartGame the array index equals PlayerId; in StartSinglePlayerLevel the slot, and
    /// PlayerId with it, comes from the start-player choice, so the first XML player is not always
    /// players[0].
    /// </summary>
    public GamePlayer[] players = new GamePlayer[2];
    public IAppUi Ui;
    public GamePlayer currentPlayer;
    public List<GameCard> mainDeck = new List<GameCard>();
    /// <summary>
    /// A null slot means empty. RefillCenterRow fills the first null slot from the end of mainDeck,
    /// while the opening deal in the start methods takes from index 0.
    /// </summary>
    public GameCard[] centerRow = new GameCard[5];
    public List<GameCard> explorerRow = new List<GameCard>();
	private bool mPlayingCard;
    int mNextCardId = 100;
    /// <summary>
    /// Id-to-card index for every card made by CreateCard. Network messages carry only ids, so a
    /// card missing here cannot be moved by ReceiveCardMoved.
    /// </summary>
    Dictionary<int, GameCard> mCardMap = new Dictionary<int, GameCard>();
    /// <summary>
    /// Faction names that count as allies for any card of that faction this turn;
    /// CheckAllyAvailable reads it and EndTurnBookkeeping clears it.
    /// </summary>
    public HashSet<string> GlobalAlly = new HashSet<string>();
    /// <summary>
    /// Shuffles use this generator. StartGame(info) replaces it with one seeded from the snapshot,
    /// and StartGame with a non-zero seed reseeds it.
    /// </summary>
    public RandGen rand = new RandGen();

    /// <summary>
    /// Count of pending "next ship acquired goes on top of the deck" grants: raised by
    /// SetNextAcquireTopDeck, reduced by one per qualifying ship in AcquireCard, and zeroed at end
    /// of turn.
    /// </summary>
    private int mNextAcquireTopDeck = 0;

    /// <summary>
    /// Same scheme as mNextAcquireTopDeck, but for bases that AcquireCard puts straight into play.
    /// </summary>
    private int mNextAcqBaseToGame = 0;

    /// <summary>
    /// These two totals grow only for bases owned by localPlayer, through TrackAuthority and
    /// TrackTrade.
    /// </summary>
    public int authCameFromBases;
    public int tradeCameFromBases;
    /// <summary>
    /// Stays -1 until the first scrapped gambit; ScrapCard then stores the Turn value and never
    /// overwrites it.
    /// </summary>
    public int turnThatPlayedGambit = -1;
    /// <summary>
    /// AttackCard raises this to the running combatDealtInThisTurn whenever that is higher; EndTurn
    /// resets the per-turn value to zero.
    /// </summary>
    public int maxCombatDealtInOneTurn;
    public int combatDealtInThisTurn;
    /// <summary>
    /// Highest addDrawnCardsThisTurn seen at any EndTurn.
    /// </summary>
    public int additionalDrawnCards;
    /// <summary>
    /// Set only when a change leaves a non-local player at or below zero authority: old minus new,
    /// so authority going from 4 to -3 records 7.
    /// </summary>
    public int lastHitDamage;
    /// <summary>
    /// Counts scraps of localPlayer's cards that came from hand or discard.
    /// </summary>
    public int totalScrapHandDiscard;
    public List<GameCard> purchasedCards = new List<GameCard>();
    /// <summary>
    /// Only localPlayer's scrapped cards are added, in ScrapCard.
    /// </summary>
    public List<GameCard> scrapedCards = new List<GameCard>();

    private CampaignSetter mCampaignSetting = null;

	/// <summary>
	/// EndTurn compares this with additionalDrawnCards and then resets it to zero.
	/// </summary>
	public int addDrawnCardsThisTurn;

    /// <summary>
    /// Whichever player is not currentPlayer; when currentPlayer is anything other than players[0],
    /// this returns players[0].
    /// </summary>
    public GamePlayer otherPlayer {
        get { return currentPlayer == players[0] ? players[1] : players[0]; }
    }

	/// <summary>
	/// PassAndPlay returns whoever is current, so the local side changes every turn. SinglePlayer
	/// with an AI in players[1] returns players[0], and so does MultiHost. Every other case,
	/// including MultiClient and SinglePlayer without an AI in players[1], returns players[1].
	/// </summary>
	public GamePlayer localPlayer {
		get { 
			if (mGameMode == GameMode.PassAndPlay) {
				return currentPlayer;
			}
			if (mGameMode == GameMode.SinglePlayer && players[1].IsAi) {
				return players[0];
			}
			if (mGameMode == GameMode.MultiHost) {
				return players[0];
			}
			return players[1];
		}
	}
	
	/// <summary>
	/// Always the opposite slot to localPlayer, so in PassAndPlay it is the player who is not
	/// taking the turn.
	/// </summary>
	public GamePlayer remotePlayer {
		get {
			GamePlayer local = localPlayer;
			return local == players[0] ? players[1] : players[0];
		}
	}	

    /// <summary>
    /// The first argument of Ui.EndGame is the winning side, as in SetPlayerVar's defeat handling,
    /// so losing the connection here counts as a loss for the local player.
    /// </summary>
    public void OnDisconnected() {
		Ui.EndGame(remotePlayer, "You have been disconnected");
    }
	
	public void OnOppDisconnected() {
		Ui.EndGame(localPlayer, "Your opponent disconnected");
	}
	
	public bool IsOnlineGame {
		get { return mGameMode == GameMode.MultiHost || mGameMode == GameMode.MultiClient; }
	}

    /// <summary>
    /// players[0] is checked first, so if both players are at or below zero authority, players[1]
    /// is reported as the winner.
    /// </summary>
    public GamePlayer Winner {
        get {
            if (players[0].authority <= 0)
                return players[1];
            if (players[1].authority <= 0)
                return players[0];
            return null;
        }
    }

    public bool IsEnded {
        get {
            return Winner != null;
        }
    }

    /// <summary>
    /// Returns a new list on each call with only the occupied slots, in slot order; an empty row
    /// yields an empty list.
    /// </summary>
    public List<GameCard> CenterRowCardList {
        get {
            var r = new List<GameCard>();
            for (int i = 0; i < centerRow.Length; i++) {
                if (centerRow[i] != null) {
                    r.Add(centerRow[i]);
                }
            }
            return r;
        }
    }

    /// <summary>
    /// A negative cardid means "allocate": the new id is one more than the largest registered id,
    /// with a floor of 100. With no cards the first id is 101, and with keys {101, 102, 250} it is
    /// 251. Snapshots pass explicit ids so both sides agree on them. The definition is looked up by
    /// name, so the campaign's SetupCardDefs must run before any card is created.
    /// </summary>
    public GameCard CreateCard(GamePlayer owner, int cardid, List<GameCard> dest, string name, CardLoc loc) {
        if (cardid < 0) {
            int max = 100;
            foreach (var id in mCardMap.Keys)
            {
                if (id > max)
                    max = id;
            }
            cardid = max + 1;
        }
        var gc = new GameCard(this, cardid, owner, CardDefs.Instance.GetDef(name));
        gc.loc = loc;
        if (dest != null)
            dest.Add(gc);
        if (mCardMap.ContainsKey(cardid)) {
            throw new Exception("Game State is inconsistent: " + cardid + " is already defined");
        }
        mCardMap[cardid] = gc;
        return gc;
    }

    /// <summary>
    /// Each copy gets an automatically allocated id; a qty of zero or less creates nothing.
    /// </summary>
    public void CreateCards(GamePlayer owner, List<GameCard> dest, int qty, string name, CardLoc loc) {
        for (int i = 0; i < qty; i++) {
            CreateCard(owner, -1, dest, name, loc);
        }
    }

    /// <summary>
    /// Reports the new card to the Ui as a Create move with CenterRow as its source location, and
    /// sends nothing over the network.
    /// </summary>
    public GameCard CreateCardIntoGame(string name, GamePlayer owner, List<GameCard> dest, CardLoc loc)
    {
        var gc = CreateCard(owner, -1, dest, name, loc);
        Ui.CardMoved(gc, CardMovedReason.Create, CardLoc.CenterRow, -1);
        return gc;
    }


    /// <summary>
    /// Only displays the message; unlike ShowMessage, it neither sends it on nor writes it to the
    /// game log.
    /// </summary>
    public void RcvShowMessage(string title, GameContext ctx) {
        Ui.ShowMessage(title, ctx);
    }

	/// <summary>
	/// Shows the message locally, sends it to the peer when networked, and logs it with the card
	/// prefix built by LogGameEntry.
	/// </summary>
	public void ShowMessage(string title, GameContext ctx) {
		Ui.ShowMessage(title, ctx);
		if (NetworkManager.Instance != null) {
			NetworkManager.Instance.SendShowMessage(title, ctx);
		}

        LogGameEntry(ctx, title); 
	}

    /// <summary>
    /// The target keeps its own definition in origDef and takes a clone of the copied card's
    /// definition. When a card copies itself, no message is shown and the clone's beforePlayAbility
    /// becomes NullAbility, so the before-play step does nothing.
    /// </summary>
    public void CopyCard_StealthNeedle(GameCard tgt, GameCard copy, GameContext ctx) {
        if (tgt != copy)
            ShowMessage("Copying " + copy.def.name, ctx);
        tgt.origDef = tgt.def;
        tgt.def = copy.def.Clone();
        if (tgt == copy) {
            tgt.def.beforePlayAbility = NullAbility.Instance;
        }
    }

	/// <summary>
	/// Appends without notifying the Ui or the network.
	/// </summary>
	public void RcvPushEffect(GamePlayer pl, GamePlayerEffect effect) {
		pl.effects.Add(effect);
	}

	/// <summary>
	/// Effects are consumed from index 0, by PopEffect and AI_HandleEffects, so start=true makes
	/// this effect the next one handled. A network message is sent only when the effect targets
	/// remotePlayer.
	/// </summary>
	public void PushEffect(GamePlayer pl, GamePlayerEffect effect, bool start=false) {	
		if (pl == remotePlayer) {
			NetworkManager.Instance.SendRpcMsg(new EffectNetworkMessage { PlayerId = pl.PlayerId, Effect = effect }); 
		}
        if (start)
            pl.effects.Insert(0, effect);
        else
		    pl.effects.Add(effect);
		Ui.PlayerEffectChanged(pl);
	}
	
	/// <summary>
	/// Removes the front effect without updating the Ui; does nothing when the list is empty.
	/// </summary>
	public void RcvPopEffect(GamePlayer pl) {
		if (pl.effects.Count > 0) {
			pl.effects.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Like RcvPopEffect, but the Ui is notified only when an effect was actually removed.
	/// </summary>
	public void PopEffect(GamePlayer pl) {
		if (pl.effects.Count > 0) {
			pl.effects.RemoveAt(0);
			Ui.PlayerEffectChanged(pl);
		}
	}
	
	/// <summary>
	/// Wraps the card name in a rich-text color tag by faction; any other or missing faction gives
	/// white. A "Blob" card named N becomes "&lt;color=green&gt;N&lt;/color&gt;".
	/// </summary>
	public string LogCardString(GameCardDef def) {
		string color = "white";
		if (def.faction == "Machine Cult") color = "red";
		else if (def.faction == "Star Empire") color = "yellow";
		else if (def.faction == "Federation") color = "blue";
		else if (def.faction == "Blob") color = "green";
		return string.Format("<color={0}>{1}</color>", color, def.name);
	}

    /// <summary>
    /// The old location is read before NullLoc so the move notice can report where the card came
    /// from; the card goes back to its owner's hand after ResetForPlay.
    /// </summary>
    public void ReturnToHand(GameCard gc) {
        var owner = gc.owner;
        var loc = gc.loc;
        gc.NullLoc();
        gc.ResetForPlay();
        gc.loc = CardLoc.Hand;
        owner.hand.Add(gc);
        NotifyCardMoved(gc, CardMovedReason.ReturnToHand, loc, -1, null);
    }

    /// <summary>
    /// Without a card in the context, the message is logged unchanged. Otherwise it gets a source
    /// prefix ("Ally: " or "Scrap: ") and the colored card name. With source "ally", a Blob card N
    /// and msg "+3 Trade (Trade:5)", the entry is "Ally: &lt;color=green&gt;N&lt;/color&gt; +3
    /// Trade (Trade:5)".
    /// </summary>
    private void LogGameEntry(GameContext ctx, string msg) {
        if (ctx == null || ctx.card == null) {
            GameLogScript.LogEntry(msg);
        } else {
			string src = string.Empty;
			if (ctx.source == "ally") {
				src = "Ally: ";
			} else if (ctx.source == "scrap") {
				src = "Scrap: ";
			}
			GameLogScript.LogEntry(string.Format("{2}{0} {1}", LogCardString(ctx.card.def), msg, src));
        }
    }
	
	/// <summary>
	/// From old 2 to new 5 with "Trade" the result is "+3 Trade (Trade:5)"; from 5 to 2 it is "-3
	/// Trade (Trade:2)", because the negative number brings its own minus sign. Equal values give
	/// "0 Trade (Trade:5)".
	/// </summary>
	private string DeltaString(int old, int v, string msg) {
		if (v > old) {
			return string.Format("+{0} {1} ({1}:{2})", v-old, msg, v);	
		} else {
			return string.Format("{0} {1} ({1}:{2})", v-old, msg, v);	
		}
	}

    /// <summary>
    /// The campaign setter can veto any change before anything happens, so mCampaignSetting must
    /// already be set by a start method. Authority and DiscardAtStart are logged only when they
    /// rise; trade and combat are logged on every change. An unknown variable throws before the Ui
    /// or network is told anything.
    /// </summary>
    private void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, bool informnet, GameContext ctx) {
        if (!mCampaignSetting.IsChangeApplicable(pl, pv, v)) {
            return;
        }
		int old;
        switch (pv) {
        case PlayerVar.Trade:
			old = pl.trade;
            pl.trade = v;
			LogGameEntry(ctx, DeltaString(old, v, "Trade"));
            break;
        case PlayerVar.Authority:
			old = pl.authority;
            pl.authority = v;
			if (v > old) {
				LogGameEntry(ctx, DeltaString(old, v, "Authority"));
			}
            break;
        case PlayerVar.Combat:
			old = pl.combat;
            pl.combat = v;
			LogGameEntry(ctx, DeltaString(old, v, "Combat"));
            break;
		case PlayerVar.DiscardAtStart:
			old = pl.discardAtStart;
			pl.discardAtStart = v;
			if (v > old) {
				LogGameEntry(ctx, pl.name + " is discarding " + v);
			}
			break;
        default:
            throw new Exception("Invalid Var");
        }
		
		// The Ui gets the old value so it can show the change; the new value is already stored on
		// the player.
		Ui.PlayerVarChanged(pl, pv, old, ctx);
		
        // informnet is false when the change came from the peer, which keeps a received change
        // from being sent back.
        if (informnet && NetworkManager.Instance != null) {
            NetworkManager.Instance.SendSetPlayerVar(pl, pv, v, ctx);
        }

        // The defeat check runs after every accepted change. The local player losing ends the game
        // with remotePlayer as winner; otherwise localPlayer wins.
        if (pl.authority <= 0) {
            NetworkManager.Instance.SendEndGame();
			if (localPlayer == pl) {
				Ui.EndGame(remotePlayer, "You have been defeated.");	
			} else {
				lastHitDamage = old - v;
				Ui.EndGame(localPlayer, "You have won!");	
			}
        }


    }

    /// <summary>
    /// playerid is used directly as an index into players, and the change is not sent back to the
    /// peer.
    /// </summary>
    public void RcvSetPlayerVar(int playerid, PlayerVar pv, int v, GameContext ctx) {
        SetPlayerVar(players[playerid], pv, v, false, ctx);
    }

    private void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, GameContext ctx) {
        SetPlayerVar(pl, pv, v, true, ctx);
    }

    /// <summary>
    /// Takes the new absolute value, not a delta, so callers pass something like
    /// currentPlayer.trade - cost.
    /// </summary>
    public void SetTrade(GamePlayer pl, int v, GameContext ctx = null) {
        SetPlayerVar(pl, PlayerVar.Trade, v, ctx);
    }

    public void SetCombat(GamePlayer pl, int v, GameContext ctx = null) {
        SetPlayerVar(pl, PlayerVar.Combat, v, ctx);
    }

    public void SetAuthority(GamePlayer pl, int v, GameContext ctx) {
        SetPlayerVar(pl, PlayerVar.Authority, v, ctx);
    }
	
	/// <summary>
	/// Adds delta to the pending count, so 1 pending plus delta 2 stores 3; only a rise is logged.
	/// </summary>
	public void DiscardAtStart(GamePlayer pl, int delta, GameContext ctx) {
		SetPlayerVar(pl, PlayerVar.DiscardAtStart, pl.discardAtStart + delta, ctx);
	}

    /// <summary>
    /// Rebuilds a game from a snapshot. The campaign comes first because card creation looks up
    /// definitions it sets up. A campaign name is resolved with Type.GetType and needs a
    /// parameterless constructor; a name that does not resolve makes Activator.CreateInstance fail.
    /// </summary>
    public void StartGame(GameMode mode, StartGameInfo info) {
		mGameMode = mode;

        if (info.Campaign == null) {
            mCampaignSetting = new CampaignSetter();
        }
        else {
            mCampaignSetting = (CampaignSetter)Activator.CreateInstance(Type.GetType(info.Campaign));
        }
        mCampaignSetting.SetupCardDefs();

        Turn = info.CurrentTurn;
        blobsPlayedThisTurn = info.blobsPlayedThisTurn;
        basesPlayedThisTurn = info.basesPlayedThisTurn;
        StartGameCardInfo.FillGameCard(this, null, mainDeck, info.MainDeck, CardLoc.MainDeck);
        StartGameCardInfo.FillGameCard(this, null, explorerRow, info.Explorers, CardLoc.ExplorerRow);
        // Player values are copied directly rather than through SetPlayerVar, so restoring a game
        // logs nothing and sends nothing.
        for (int i = 0; i < 2; i++) {
			players[i] = new GamePlayer();
            players[i].PlayerId = i;
			players[i].name = info.Players[i].Name;
            players[i].game = this;
            
            if (info.Players[i].aiType != null) {
                players[i].ai = AiBehavior.Create(info.Players[i].aiType);
            }
			
            players[i].authority = info.Players[i].Authority;
		    players[i].trade = info.Players[i].Trade;
		    players[i].combat = info.Players[i].Combat;
			players[i].discardAtStart = info.Players[i].DiscardAtStart;
            players[i].avatar = info.Players[i].Avatar;


			
            StartGameCardInfo.FillGameCard(this, players[i], players[i].deck, info.Players[i].Deck, CardLoc.Deck);
            StartGameCardInfo.FillGameCard(this, players[i], players[i].hand, info.Players[i].Hand, CardLoc.Hand);
            StartGameCardInfo.FillGameCard(this, players[i], players[i].mPermanents, info.Players[i].Bases, CardLoc.Base);
            StartGameCardInfo.FillGameCard(this, players[i], players[i].discard, info.Players[i].Discard, CardLoc.Discard);
            StartGameCardInfo.FillGameCard(this, players[i], players[i].played, info.Players[i].Played, CardLoc.Played);

            foreach (var e in info.Players[i].gameEffects)
                players[i].effects.Add(e);
        }
        // Center-row cards keep the snapshot's ids so FindCard agrees with the peer; slots past
        // info.CenterRow.Count keep whatever they already held.
        for (int i = 0; i < info.CenterRow.Count; i++) {
            centerRow[i] = CreateCard(null, info.CenterRow[i].CardId, null, info.CenterRow[i].CardName, CardLoc.CenterRow);
        }
        mNextAcquireTopDeck = info.NextAcquireTopDeck;
        mNextAcqBaseToGame = info.NextAcqBaseToGame;
        currentPlayer = players[info.CurrentPlayerIndex];
        LevelStr = info.Level;
        StartExpansions = new SelectedExpansions(info.ExpansionBitfield);
        OnlineGameId = info.OnlineGameId;
        authCameFromBases = info.authCameFromBases;
        tradeCameFromBases = info.tradeCameFromBases;
        turnThatPlayedGambit = info.turnThatPlayedGambit;
        additionalDrawnCards = info.additionalDrawnCards;
        maxCombatDealtInOneTurn = info.maxCombatDealtInOneTurn;
        combatDealtInThisTurn = info.combatDealtThisTurn;
        totalScrapHandDiscard = info.totalScrapedCount;
        foreach (var av in info.GlobalAlly)
            GlobalAlly.Add(av);
        StartGameCardInfo.FillCardInfo(info.purchasedCards, purchasedCards);
        StartGameCardInfo.FillCardInfo(info.scrapedCards, scrapedCards);
        rand = new RandGen(info.RandSeed);
        // Taken last so the snapshot reflects the fully restored state, including the reseeded
        // generator.
        StartTurnState = new StartGameInfo(this);
    }

    /// <summary>
    /// Only the exact strings "true" and "false" are accepted; any other value, such as "True",
    /// throws. A missing attribute returns def.
    /// </summary>
    private bool GetBoolAttr(XmlNode node, string attr, bool def) {
        if (node.Attributes[attr] != null) {
            var sval = node.Attributes[attr].Value;
            if (sval == "true")
                return true;
            else if (sval == "false")
                return false;
            throw new Exception("Invalid bool " + sval);
        }
        return def;
    }

    /// <summary>
    /// A null node also returns def, so callers can pass the result of SelectSingleNode directly.
    /// </summary>
    private string GetXmlAttr(XmlNode node, string attr, string def) {
        if (node == null) return def;
        if (node.Attributes[attr] != null)
            return node.Attributes[attr].Value;
        return def;
    }
    
    /// <summary>
    /// Starter card names are ignored. For other names, each of the qty passes removes the first
    /// matching card from the trade deck and stops as soon as none is left, so qty 3 with 2 copies
    /// removes 2.
    /// </summary>
    private void RemoveFromTradeDeck(string card, int qty) {
        if (card == "Scout" || card == "Viper" || card == "Explorer")
            return;
        for (int i = 0; i < qty; i++) {
            bool found = false;
            for (int j = 0; j < mainDeck.Count; j++) {
                if (mainDeck[j].def.name == card) {
                    mainDeck.RemoveAt(j);
                    found = true;
                    Debug.Log("!!! Removed from trade deck " + card);
                    break;
                }
            }
            if (!found) {
                return;
            }
        }
    }

    /// <summary>
    /// Builds a single-player game from a level XML resource. UnityEngine.Random is seeded from the
    /// clock and used here only for the random start player; the deck shuffles use rand, which this
    /// method does not reseed.
    /// </summary>
    public void StartSinglePlayerLevel(string level, SinglePlayerNewGameInfo start) {        
        DateTime now = System.DateTime.Now;
        UnityEngine.Random.seed = (int)now.Ticks;
        var doc = new XmlDocument();
        doc.LoadXml(AppUtils.LoadTextResource(level, "xml"));
        
        Turn = 1;
        LevelStr = level;
		mGameMode = GameMode.SinglePlayer;

        mCampaignSetting = null;
        var camp = GetXmlAttr(doc.SelectSingleNode("level"), "setting", null);
        if (camp != null) {
            Debug.Log("=== Creating campaign setting " + camp);
            mCampaignSetting = (CampaignSetter)Activator.CreateInstance(Type.GetType(camp));
        } else {
            mCampaignSetting = new CampaignSetter();
        }
        mCampaignSetting.SetupCardDefs();

		// trade deck
		var tdeck = doc.SelectSingleNode("level/tradedeck");
        // A missing tradedeck element, or maindeck="true", gives the campaign's standard trade
        // deck with the expansions the attributes switch on. Otherwise the listed cards are
        // created, and they are shuffled only when shuffle is missing or exactly "true".
        if (tdeck == null || GetXmlAttr(tdeck, "maindeck", "false").Equals("true")) {        
            var exp = new SelectedExpansions();
            if (tdeck != null && GetXmlAttr(tdeck, "promos1", "false").Equals("true"))
                exp.GambitsShipsOnly = true;
            if (tdeck != null && GetXmlAttr(tdeck, "promos2", "false").Equals("true"))
                exp.CrisisBasesAndShips = true;
            if (tdeck != null && GetXmlAttr(tdeck, "events", "false").Equals("true"))
                exp.CrisisEvents = true;
            if (tdeck != null && GetXmlAttr(tdeck, "fleets", "false").Equals("true"))
                exp.CrisisFleets = true;
            if (tdeck != null && GetXmlAttr(tdeck, "heroes", "false").Equals("true"))
                exp.CrisisHeroes = true;
            mCampaignSetting.CreateTradeDeck(this, mainDeck, exp);
        } else {
            var lst = tdeck.SelectNodes("card");
            foreach (XmlNode e in lst) {
                var qty = int.Parse(e.Attributes["qty"].Value);
                var name = e.Attributes["name"].Value;
                CreateCards(null, mainDeck, qty, name, CardLoc.MainDeck);
            }
            if (GetXmlAttr(tdeck, "shuffle", "true") == "true") {
                CardUtils.Shuffle(mainDeck, rand);
            }
        }
        // The explorer row starts with a single Explorer; FillCenterRow makes a new one when it
        // runs out.
        CreateCards(null, explorerRow, 1, "Explorer", CardLoc.ExplorerRow);


        // "random" flips a coin (Range(0, 2) returning 0 picks index 1), "ai" picks 1, and
        // "player", a missing attribute or any other value picks 0.
        var levelNode = doc.SelectSingleNode("level");
        int startPlayerIdx = 0;
        var startPlayer = GetXmlAttr(levelNode, "startplayer", null);
        if ("random".Equals(startPlayer)) {
            if (UnityEngine.Random.Range(0, 2) == 0) {
                startPlayerIdx = 1;
            }
        } else if ("player".Equals(startPlayer)) {
            startPlayerIdx = 0;
        } else if ("ai".Equals(startPlayer)) {
            startPlayerIdx = 1;
        }
        Debug.Log("Randomizing start player idx=" + startPlayerIdx);

        // XML players are placed alternately: the first goes to startPlayerIdx, the next to the
        // other slot. With startplayer="ai", the first XML player lands in players[1] with
        // PlayerId 1, and the second takes players[0] and moves first.
        var plist = doc.SelectNodes("level/player");
        foreach (XmlNode p in plist) {
            var pl = new GamePlayer();
			pl.PlayerId = startPlayerIdx;
            pl.game = this;
            pl.name = p.Attributes["name"].Value;
            pl.avatar = null;

            // Authority defaults to 50 when the attribute is absent.
            if (p.Attributes["authority"] != null)
                pl.authority = int.Parse(p.Attributes["authority"].Value);
            else
                pl.authority = 50;

            // Listed deck cards are also taken out of the trade deck. Without shuffling, the list
            // is reversed because draws take from the end, so the first card listed is drawn
            // first.
            var deck = p.SelectSingleNode("deck");
            if (deck != null) {
                var lst = deck.SelectNodes("card");
                foreach (XmlNode e in lst) {
                    var qty = int.Parse(e.Attributes["qty"].Value);
                    var name = e.Attributes["name"].Value;
                    CreateCards(pl, pl.deck, qty, name, CardLoc.Deck);
                    RemoveFromTradeDeck(name, qty);
                }
                if (GetBoolAttr(deck, "shuffle", true)) {
                    CardUtils.Shuffle(pl.deck, rand);
                } else {
                    pl.deck.Reverse();
                }
            } else {
                // With no deck element, the player gets 8 Scouts and 2 Vipers, shuffled.
                CreateCards(pl, pl.deck, 8, "Scout", CardLoc.Deck);
                CreateCards(pl, pl.deck, 2, "Viper", CardLoc.Deck);
                CardUtils.Shuffle(pl.deck, rand);
            }

            var bases = p.SelectSingleNode("bases");
            if (bases != null) {
                var lst = bases.SelectNodes("card");
                foreach (XmlNode e in lst) {
                    var qty = int.Parse(e.Attributes["qty"].Value);
                    var name = e.Attributes["name"].Value;
                    CreateCards(pl, pl.mPermanents, qty, name, CardLoc.Base);
                    RemoveFromTradeDeck(name, qty);
                }
            }

            var disc = p.SelectSingleNode("discard");
            if (disc != null) {
                var lst = disc.SelectNodes("card");
                foreach (XmlNode e in lst) {
                    var qty = int.Parse(e.Attributes["qty"].Value);
                    var name = e.Attributes["name"].Value;
                    CreateCards(pl, pl.discard, qty, name, CardLoc.Discard);
                    RemoveFromTradeDeck(name, qty);
                }
            }

            // startPlayerIdx still holds this player's slot at this point, so by default the
            // player in players[0], who moves first, draws 3 and the other draws 5.
            if (p.Attributes["draw"] != null) {
                pl.StartGameDraw(int.Parse(p.Attributes["draw"].Value));
            } else {
                pl.StartGameDraw(startPlayerIdx == 0 ? 3 : 5);
            }

            if (p.Attributes["ai"] != null)
            {
                var aiType = p.Attributes["ai"].Value;
                pl.ai = AiBehavior.Create(aiType);
            }

            pl.avatar = GetXmlAttr(p, "avatar", null);
            
            players[startPlayerIdx] = pl;
            // Flip to the other slot for the next XML player.
            startPlayerIdx = (startPlayerIdx == 1) ? 0 : 1;

        }
        // The opening row is dealt from the front of mainDeck and needs at least five cards there;
        // fewer makes the index access throw.
        for (int i = 0; i < centerRow.Length; i++) {
            centerRow[i] = mainDeck[0];
            mainDeck.RemoveAt(0);
            centerRow[i].loc = CardLoc.CenterRow;
        }

        // Imported gambits go into play as bases for localPlayer, which depends on
        // players[1].IsAi, so this must run after both players are placed.
        if (start.importedGambits != null) {
            var player = localPlayer;
            foreach (var name in start.importedGambits) {
                CreateCards(player, player.mPermanents, 1, name, CardLoc.Base);
            }
        }

        // players[0] always moves first; the campaign's OnGameCreated hook runs on the finished
        // state before the snapshot is taken.
        currentPlayer = players[0];
        mCampaignSetting.OnGameCreated(this);
        StartTurnState = new StartGameInfo(this);
    }
	
	/// <summary>
	/// Deals only when GambitsCardsOnly is set: a shuffled copy of all gambit definitions, two to
	/// players[0] and then two to players[1], so at least four are needed.
	/// </summary>
	private void StartGambits(SelectedExpansions exp) {
		if (exp.GambitsCardsOnly) {
            var gambits = new List<GameCardDef>(CardDefs.Instance.Gambits);
            Debug.Log("Dealing " + gambits.Count + " gambits");
            CardUtils.Shuffle(gambits, rand);
            DealGambitsToPlayer(gambits, players[0], 2);
            DealGambitsToPlayer(gambits, players[1], 2);
		}
	}

    /// <summary>
    /// Takes from the front and removes each definition, so no gambit is dealt twice in one game.
    /// </summary>
    private void DealGambitsToPlayer(List<GameCardDef> gambits, GamePlayer pl, int qty) {
        for (int i = 0; i < qty; i++) {
            var c = gambits[0];
            CreateCards(pl, pl.mPermanents, 1, c.name, CardLoc.Base);
            gambits.RemoveAt(0);
        }
    }

	/// <summary>
	/// Starts a fresh game with the default campaign. A seed of 0 keeps the current generator.
	/// LevelStr becomes "VsAi-" plus the AI type; if both players are AI, players[1]'s type wins.
	/// players[0] moves first and starts with 3 cards, players[1] with 5, and gambits are dealt
	/// after the center row.
	/// </summary>
	public void StartGame(GameMode mode, InitGamePlayerInfo[] initplayers, SelectedExpansions exp, uint seed=0) {
        Turn = 1;
        mGameMode = mode;
        if (seed > 0) {
            rand = new RandGen(seed);
        }

        mCampaignSetting = new CampaignSetter();
        mCampaignSetting.SetupCardDefs();
        mCampaignSetting.CreateTradeDeck(this, mainDeck, exp);
        CreateCards(null, explorerRow, 1, "Explorer", CardLoc.ExplorerRow);
	
        StartExpansions = new SelectedExpansions(exp.BitField);
        for (int i = 0; i < 2; i++) {
			players[i] = new GamePlayer();
			players[i].PlayerId = i;
            players[i].game = this;
			players[i].name = initplayers[i].Name;
            players[i].avatar = initplayers[i].Avatar;

            if (initplayers[i].aiType != null) {
                players[i].ai = AiBehavior.Create(initplayers[i].aiType);
                LevelStr = "VsAi-" + initplayers[i].aiType;
            }
		}

        players[0].StartGame(3);
        players[1].StartGame(5);
        for (int i = 0; i < centerRow.Length; i++) {
            centerRow[i] = mainDeck[0];
            mainDeck.RemoveAt(0);
            centerRow[i].loc = CardLoc.CenterRow;
        }
        currentPlayer = players[0];
		StartGambits(exp);
		StartTurnState = new StartGameInfo(this);
    }

	/// <summary>
	/// The name is checked against players[0] first, who becomes the host; a match on players[1]
	/// makes this side the client, and no match throws.
	/// </summary>
	public void StartOnlineGame(StartGameInfo info, string localPlayer) {
		if (info.Players[0].Name == localPlayer) {
			Debug.Log("Starting Online Game as MultiHost");
			StartGame(GameMode.MultiHost, info);	
		} else if (info.Players[1].Name == localPlayer) {
			Debug.Log("Starting Online Game as MultiClient");
			StartGame(GameMode.MultiClient, info);
		} else {
			throw new Exception("Unable to find localPlayer " + localPlayer);	
		}		
	}

    /// <summary>
    /// Each event card found in the row is resolved and removed by HandleCrisisEvent, then
    /// FillCenterRow refills the row, resolving any further events it draws.
    /// </summary>
    public void ReplaceCrisisEventCards() {
        for (; ; ) {
            bool done = false;
            for (int i = 0; i < centerRow.Length; i++) {
                var c = centerRow[i];
                if (c != null && c.def.cardType == CardType.SrEvent) {
                    HandleCrisisEvent(c);
                    FillCenterRow(CardLoc.CenterRow, null);
                }
            }
            if (!done)
                break;
        }
    }

    /// <summary>
    /// Writes the turn banner for the first player and fully resets the Ui; it runs after a start
    /// method has set currentPlayer.
    /// </summary>
    public void PostStartGame() {
        GameLogScript.LogEntry("=== It is now " + currentPlayer.name + "'s turn. ===");
        Ui.ResetUi(true);
    }

    /// <summary>
    /// Slot 0 leaves the row, into drawPlayer's hand under their ownership or out of play when
    /// drawPlayer is null, so slot 0 must be occupied. The rest shift left and the emptied last
    /// slot is refilled, so [A,B,C,D,E] becomes [B,C,D,E,F]. Each shifted card is reported with its
    /// old index i inside one Ui sequence; the return is the new card, or null if the trade deck
    /// was empty.
    /// </summary>
    public GameCard RotateCenterRow(GamePlayer drawPlayer) {
        if (drawPlayer != null) {
            var c0 = centerRow[0];
            c0.NullLoc();
            c0.loc = CardLoc.Hand;
            drawPlayer.hand.Add(c0);
            c0.owner = drawPlayer;
            NotifyCardMoved(c0, CardMovedReason.RotateCenterRow, CardLoc.CenterRow, 0, null);
        } else {
            var c0 = centerRow[0];
            c0.NullLoc();
            NotifyCardMoved(c0, CardMovedReason.RotateCenterRow, CardLoc.CenterRow, 0, null);
        }
        for (int i = 1; i < centerRow.Length; i++) {
            centerRow[i - 1] = centerRow[i];
        }
        centerRow[centerRow.Length - 1] = null;
        var filled = RefillCenterRow();
        Ui.BeginSeq();
        for (int i = 1; i < centerRow.Length; i++) {
            NotifyCardMoved(centerRow[i - 1], CardMovedReason.RotateCenterRow, CardLoc.CenterRow, i, null);
        }
        Ui.CommitSeq();
        if (filled != null) {
            NotifyCardMoved(filled, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
        }
        return filled;
    }

    /// <summary>
    /// The card must have an owner; ResetForPlay runs after the card reaches the discard pile, and
    /// the notice reports its previous location.
    /// </summary>
    public void DiscardCard(GameCard gc) {
        var prevloc = gc.loc;
        gc.NullLoc();
        gc.loc = CardLoc.Discard;
        gc.owner.discard.Add(gc);
        gc.ResetForPlay();
        NotifyCardMoved(gc, CardMovedReason.Discard, prevloc, -1, null);
    }

    /// <summary>
    /// Replaces both the deck and the discard pile with the cards listed in the peer's order, so
    /// both sides draw the same sequence afterwards.
    /// </summary>
    public void RcvShuffleDiscard(int playerid, List<int> order) {
        GamePlayer pl = players[playerid];
        pl.discard.Clear();
        pl.deck.Clear();
        foreach (var cid in order) {
            var gc = FindCard(cid);
            gc.loc = CardLoc.Deck;
            pl.deck.Add(gc);
        }
        Ui.ShuffleDiscard(pl);
    }

    /// <summary>
    /// Applies the discard locally through the receive path first, then sends the same request so
    /// the peer runs it too.
    /// </summary>
    public void DiscardPlayerCards(GamePlayer pl, int redraw = 0) {
        RcvDiscardPlayerCards(pl.PlayerId, redraw);
        NetworkManager.Instance.SendDiscardPlayerCards(pl, redraw);
    }

    /// <summary>
    /// Hand and played cards are gathered into a separate list before moving, so the loop does not
    /// iterate over the lists it changes. The redraws go through DrawCard inside one Ui sequence,
    /// so a deck that runs out mid-redraw reshuffles the discard, including the cards just
    /// discarded.
    /// </summary>
    public void RcvDiscardPlayerCards(int playerid, int redraw) {
        GamePlayer pl = players[playerid];
        var lst = new List<GameCard>();
        lst.AddRange(pl.hand);
        lst.AddRange(pl.played);
        foreach (var gc in lst) {
            gc.NullLoc();
            gc.loc = CardLoc.Discard;
            gc.owner.discard.Add(gc);
            gc.ResetForPlay();
        }
        Ui.CardsMoved(lst, CardMovedReason.Discard);
        Ui.BeginSeq();
        for (int i = 0; i < redraw; i++) {
            DrawCard(pl);
        }
        Ui.CommitSeq();
    }

    /// <summary>
    /// Does nothing when the discard pile is empty. Otherwise the discard is added on top of what
    /// is left in the deck and the whole deck is shuffled; the new order is sent so the peer can
    /// rebuild it with RcvShuffleDiscard.
    /// </summary>
    private void ShuffleDiscard(GamePlayer pl) {
        if (pl.discard.Count == 0)
            return;
        foreach (var gc in pl.discard) {
            pl.deck.Add(gc);
            gc.loc = CardLoc.Deck;
        }
        pl.discard.Clear();
        CardUtils.Shuffle(pl.deck, rand);

        if (NetworkManager.Instance != null) {
            NetworkManager.Instance.SendShuffleDiscard(pl);
        }
        Ui.ShuffleDiscard(pl);
    }
	
	/// <summary>
	/// The top of the deck is the end of the list. Drawing stops early when the deck empties, and
	/// the Ui gets the drawn cards as one batch while the network gets one message per card.
	/// </summary>
	private void DrawCardsInternal(GamePlayer pl, int count) {
		var lst = new List<GameCard>();
		for (int i = 0; i < count; i++) {
            if (pl.deck.Count == 0)
                break;
			var drawn = pl.deck[pl.deck.Count - 1];
			pl.deck.RemoveAt(pl.deck.Count - 1);
			drawn.loc = CardLoc.Hand;
            pl.hand.Add(drawn);
			
			if (NetworkManager.Instance != null)
				NetworkManager.Instance.SendCardMoved(drawn, CardMovedReason.Draw, CardLoc.Deck, -1, null);
			
			lst.Add(drawn);
		}
		Ui.CardsMoved(lst, CardMovedReason.Draw);
	}

    /// <summary>
    /// Asking for 5 with 2 in the deck draws those 2, reshuffles the discard into the deck, and
    /// then draws up to 3 more; the second draw stops early if the new deck is smaller.
    /// </summary>
    public void DrawCards(GamePlayer pl, int count) {
        if (count <= 0)
            return;
        if (pl.deck.Count >= count) {
			DrawCardsInternal(pl, count);
        } else {
            int drawn = pl.deck.Count;
			DrawCardsInternal(pl, drawn);
            ShuffleDiscard(pl);
			if (pl.deck.Count > 0) {
				DrawCardsInternal(pl, count - drawn);
			}
        }
    }

    /// <summary>
    /// Reshuffles only when the deck is empty, and returns without drawing if the discard pile was
    /// empty too.
    /// </summary>
    public void DrawCard(GamePlayer pl) {
        if (pl.deck.Count <= 0)
            ShuffleDiscard(pl);
        if (pl.deck.Count <= 0)
            return;
        var gc = pl.deck[pl.deck.Count - 1];
        pl.deck.RemoveAt(pl.deck.Count - 1);
		gc.loc = CardLoc.Hand;
        pl.hand.Add(gc);
		
        NotifyCardMoved(gc, CardMovedReason.Draw, CardLoc.Deck, 0, null);
    }

    /// <summary>
    /// Runs cleanup for the outgoing player before currentPlayer switches. Trade and combat are
    /// zeroed directly, not through SetPlayerVar, so nothing is logged or sent for them. The
    /// acquire grants reset, the snapshot is retaken for the new player, and the campaign's
    /// StartTurn hook runs before the Ui reset.
    /// </summary>
    private void EndTurnBookkeeping() {
        foreach (var c in currentPlayer.played) {
            c.EndTurn();
        }
        foreach (var c in currentPlayer.Permanents) {
            c.EndTurn();
        }

		currentPlayer.effects.Clear();

        blobsPlayedThisTurn = 0;
        basesPlayedThisTurn = 0;
        GlobalAlly.Clear();
        Turn++;
        currentPlayer.trade = 0;
        currentPlayer.combat = 0;

        currentPlayer = otherPlayer;

        Debug.Log(string.Format("EndTurn: currentplayer={0} other={1} local={2} remote={3}",
            currentPlayer, otherPlayer, localPlayer, remotePlayer));

        mNextAcquireTopDeck = 0;
        mNextAcqBaseToGame = 0;

        NetworkManager.Instance.SendEndTurn();

        StartTurnState = new StartGameInfo(this);

        GameLogScript.LogEntry("=== It is now " + currentPlayer.name + "'s turn. ===");
        Campaign.StartTurn(this);
        Ui.ResetUi(true);
    }

    /// <summary>
    /// Unlike EndTurn, this skips the per-turn statistics and the campaign's EndTurn hook and goes
    /// straight to the bookkeeping.
    /// </summary>
    public void RcvEndTurn() {
        EndTurnBookkeeping();
    }

    /// <summary>
    /// The campaign's EndTurn hook may end the game, for example through an authority change; in
    /// that case the turn does not pass.
    /// </summary>
    public void EndTurn() {
        if (addDrawnCardsThisTurn > additionalDrawnCards) {
            additionalDrawnCards = addDrawnCardsThisTurn;
        }
        addDrawnCardsThisTurn = 0;
        combatDealtInThisTurn = 0;

        mCampaignSetting.EndTurn(this);
                   
        if (IsEnded) {
            return;
        }

		EndTurnBookkeeping();
    }

	/// <summary>
	/// Setting authority to 0 goes through SetPlayerVar's defeat check, which ends the game.
	/// </summary>
	public void Concede(GamePlayer pl) {
		ShowMessage(pl.name + " concedes!", null);
		SetPlayerVar(pl, PlayerVar.Authority, 0, null);
	}

    /// <summary>
    /// Only a human current player with pending discards is affected. The discard effect goes to
    /// the front of the queue and is capped by hand size, so 2 pending with 1 card in hand asks for
    /// 1. The counter is then cleared, and the return value tells whether an effect was pushed.
    /// </summary>
    public bool AutoplayDiscard() {
        if (currentPlayer.discardAtStart > 0 && !currentPlayer.IsAi) {
			PushEffect(currentPlayer, new DiscardCardGameEffect {
				Value = Math.Min(currentPlayer.hand.Count, currentPlayer.discardAtStart),
				ScrapCard = false,	
			}, true);
			SetPlayerVar(currentPlayer, PlayerVar.DiscardAtStart, 0, null);
			return true;
        }
		return false;
    }

    /// <summary>
    /// Goes through bases and then played cards: simple actions whose trigger condition holds fire
    /// automatically, ally availability is recomputed, and simple allies that are now available
    /// fire.
    /// </summary>
    public void AutoTriggerAbilities() {
        var cards = currentPlayer.Permanents.Concat(currentPlayer.played);
        foreach (var c in cards) {
            if (c.def.actionAbility.IsSimple() && c.def.actionAbility.IsTriggered(c)) {
                ActivateAction(c, null);
            }
            TriggerAllyAvailable(c);
            if (IsAllyAvailable(c) && c.def.allyAbility.IsSimple()) {
                ActivateAlly(c, null);
            }
        }
    }

    /// <summary>
    /// Re-runs the automatic triggers so cards of the new ally faction get their simple allies
    /// straight away.
    /// </summary>
    public void AddGlobalAlly(string fact) {
        GlobalAlly.Add(fact);
        AutoTriggerAbilities();
    }

    /// <summary>
    /// Returns a reason the turn should not end yet, or null. When the opponent has outposts,
    /// combat counts as unspent only if it could destroy one of them. Without outposts, combat of 2
    /// or more always counts, and combat of exactly 1 is excused only if the opponent has an
    /// "Energy Shield" in play.
    /// </summary>
    public string CanEndTurn() {
        int mincost;

        if (currentPlayer.combat > 0) {
            bool outposts = false;
            foreach (var c in otherPlayer.Permanents) {
                if (c.def.isOutpost) {
                    outposts = true;
                    if (currentPlayer.combat >= c.def.health) {
                        return "You have unspent combat";
                    }
                }
            }
            if (!outposts) {
				if (currentPlayer.combat == 1) {
					int shieldCount = otherPlayer.EveryCardInPlay((gc) => { 
						return gc.def.name == "Energy Shield";	
					});
					if (shieldCount == 0) {
	               		return "You have unspent combat";
					}
				} else {
                	return "You have unspent combat";
		        }
			}
        }

        if (currentPlayer.trade >= 2 && explorerRow.Count > 0) {
            return "You have unspent trade";
        }

        // Starts at 100, so an empty center row never triggers the trade warning. With trade 3 and
        // row costs 4, 5, 6, 2 and 7, the minimum is 2 and the turn is blocked.
        mincost = 100;
        foreach (var c in CenterRowCardList) {
            mincost = c.def.tradeCost < mincost ? c.def.tradeCost : mincost;
        }

        if (currentPlayer.trade >= mincost) {
            return "You have unspent trade";
        }

        if (currentPlayer.hand.Count > 0) {
            return "You still have cards in hand";
        }

        foreach (var c in currentPlayer.Permanents) {
            if (IsAllyAvailable(c) && c.def.allyAbility.IsUseful(this)) {
                return c.def.name + " still has unused Ally abilities";
            }
        }

        foreach (var c in currentPlayer.Permanents) {
            if (c.IsActionAvailable()) {
                return c.def.name + " still has unused abilities";
            }
        }
        foreach (var c in currentPlayer.played) {
            if (IsAllyAvailable(c) && c.def.allyAbility.IsUseful(this)) {
                return c.def.name + " still has unused Ally abilities";
            }
        }

        return null;
    }

    /// <summary>
    /// A null card means attacking the opponent directly, which outposts block. Cards that fail the
    /// checks, such as the player's own card, an unaffordable base or a non-base, are ignored
    /// without a message.
    /// </summary>
    public void AttackCard(GameCard gc) {
        if (currentPlayer.combat <= 0)
            return;

        bool outpost = otherPlayer.HasOutposts;
        if (outpost) {
            if (gc == null || !gc.def.isOutpost) {
                Ui.ShowMessage("Must attack outpost first");
                return;
            }
        }

        // Each opponent base returns a change based on the running total, and the result is
        // floored at 0: combat 6 with one base returning -2 deals 4. Combat is spent even when the
        // campaign vetoes the damage.
        if (gc == null) {
            int total = currentPlayer.combat;
            foreach (var c in otherPlayer.Permanents) {
                total += c.def.triggerAbility.ModifyPlayerCombat(this, total);
            }
            total = Math.Max(total, 0);
            SetCombat(currentPlayer, 0, null);
            if (mCampaignSetting.IsCombatApplicable(this, total)) {
                combatDealtInThisTurn += total;
                if (combatDealtInThisTurn > maxCombatDealtInOneTurn)
                    maxCombatDealtInOneTurn = combatDealtInThisTurn;
                SetAuthority(otherPlayer, otherPlayer.authority - total, null);            
            }
        } else if (gc.owner == otherPlayer && gc.def.cardType == CardType.Base && gc.def.health <= currentPlayer.combat) {
            SetCombat(currentPlayer, currentPlayer.combat - gc.def.health, null);
            if (gc.def.scrapOnDestroy) {
                DiscardCard(gc);
                ScrapCard(gc);
            } else {
                DiscardCard(gc);
            }
        }
    }

    /// <summary>
    /// The flag is set before the ability runs, so a re-entrant call made while processing it
    /// returns at once.
    /// </summary>
    public void ActivateAction(GameCard gc, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        if (gc.actionActivated)
            return;
        gc.actionActivated = true;
        ProcessAbilityWithInputs(gc.def.actionAbility, gc, "action", inputs);
    }

    /// <summary>
    /// Runs only when ally availability was already computed and the ally is still unused.
    /// </summary>
    public void ActivateAlly(GameCard gc, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        if (!IsAllyAvailable(gc))
            return;
        gc.allyActivated = true;
        ProcessAbilityWithInputs(gc.def.allyAbility, gc, "ally", inputs);
    }

    public void SetNextAcquireTopDeck() {
        mNextAcquireTopDeck++;
    }

    public void SetNextAcqBaseToGame() {
        mNextAcqBaseToGame++;
    }

    public int NextAcquireTopDeck {
        get {
            return mNextAcquireTopDeck;
        }
    }

    public int NextAcqBaseToGame {
        get {
            return mNextAcqBaseToGame;
        }
    }

    // returns the card that filled the row
    private GameCard RefillCenterRow() {
        // Fills only the first empty slot, taking from the end of mainDeck. Returns null when no
        // slot is empty or the trade deck has run out.
        for (int i = 0; i < centerRow.Length; i++) {
            if (centerRow[i] == null) {
                if (mainDeck.Count == 0) {
                    centerRow[i] = null;
                    return null;
                }
                centerRow[i] = mainDeck[mainDeck.Count - 1];
                mainDeck.RemoveAt(mainDeck.Count - 1);
                centerRow[i].loc = CardLoc.CenterRow;
                return centerRow[i];
            }
        }
        return null;
    }
	
	/// <summary>
	/// Adding at the end of the list places the card on top of the deck, because draws take from
	/// the end.
	/// </summary>
	public void ToTopDeck(GameCard gc) {
        var prevloc = gc.loc;
        gc.NullLoc();
        gc.loc = CardLoc.Deck;
        gc.owner.deck.Add(gc);
        NotifyCardMoved(gc, CardMovedReason.ReturnToTopDeck, prevloc, -1, null); 
    }

    /// <summary>
    /// Checks cost and location like AcquireCard, but always puts the card in hand and skips
    /// purchase tracking and the campaign hooks.
    /// </summary>
    public bool AcquireToHand(GameCard gc) {
        Debug.Log("Acquiring " + gc.def.name + "(" + gc.CardId + ")");
        if (gc.def.tradeCost > currentPlayer.trade)
            return false;
        if (gc.loc != CardLoc.CenterRow && gc.loc != CardLoc.ExplorerRow)
            return false;

        gc.owner = currentPlayer;

        var prevloc = gc.loc;
        gc.NullLoc();
        gc.loc = CardLoc.Hand;
        gc.owner.hand.Add(gc);
        // The source passed on is always CenterRow, even when the card came from the explorer row;
        // prevloc is used only for refilling. The other side puts a card moved for
        // AcquireBaseToPlay into the hand (and one for Acquire into the discard pile).
        NotifyCardMoved(gc, CardMovedReason.AcquireBaseToPlay, CardLoc.CenterRow, -1, null);

        SetTrade(currentPlayer, currentPlayer.trade - gc.def.tradeCost, null);

        FillCenterRow(prevloc, gc);
        return true;
    }

    /// <summary>
    /// The destination is chosen in this order: hand when the campaign asks for it, then the top of
    /// the deck for a ship with a pending grant, then straight into play for a base with a pending
    /// grant, then the owner's permanents for a hero, and otherwise the discard pile. Each pending
    /// grant is used up by one card.
    /// </summary>
    public bool AcquireCard(GameCard gc) {
        Debug.Log("Acquiring " + gc.def.name + "(" + gc.CardId + ")");
        if (gc.def.tradeCost > currentPlayer.trade)
            return false;
        if (gc.loc != CardLoc.CenterRow && gc.loc != CardLoc.ExplorerRow)
            return false;

        gc.owner = currentPlayer;

        var prevloc = gc.loc;
        gc.NullLoc();

        if (mCampaignSetting.AcquireToHand(this, gc)) {
            gc.loc = CardLoc.Hand;
            gc.owner.hand.Add(gc);
            NotifyCardMoved(gc, CardMovedReason.AcquireBaseToPlay, CardLoc.CenterRow, -1, null);
        } else if (mNextAcquireTopDeck > 0 && gc.def.cardType == CardType.Ship) {
            gc.loc = CardLoc.Deck;
            gc.owner.deck.Add(gc);
            Debug.Log(gc.def.name + "(" + gc.CardId + ") acquired to top of deck");
            mNextAcquireTopDeck--;
            NotifyCardMoved(gc, CardMovedReason.AcquireTopDeck, CardLoc.CenterRow, -1, null);
            Ui.ShowMessage(gc.def.name + " to top of deck", new GameContext(gc, string.Empty, null));
        } else if (mNextAcqBaseToGame > 0 && gc.def.cardType == CardType.Base) {
            gc.loc = CardLoc.Hand;
            gc.owner.hand.Add(gc);
            mNextAcqBaseToGame--;
            NotifyCardMoved(gc, CardMovedReason.AcquireBaseToPlay, CardLoc.CenterRow, -1, null);
            // The base is placed in hand first because ForcePlayCard removes the card from
            // currentPlayer's hand, who is now its owner.
            PlayCard(gc, PlayCardMode.Play, null);
            Ui.ShowMessage(gc.def.name + " Directly Into Play", new GameContext(gc, string.Empty, null));
        } else if (gc.def.cardType == CardType.Hero) {
            gc.loc = CardLoc.Base;
            gc.owner.AddPermanent(gc);
            NotifyCardMoved(gc, CardMovedReason.AcquireHeroToPlay, CardLoc.CenterRow, -1, null);
        } else {
            gc.loc = CardLoc.Discard;
            gc.owner.discard.Add(gc);
            Debug.Log(gc.def.name + "(" + gc.CardId + ") acquired");
            NotifyCardMoved(gc, CardMovedReason.Acquire, CardLoc.CenterRow, -1, null);
        }

        TrackPurchasedCard(gc);
        SetTrade(currentPlayer, currentPlayer.trade - gc.def.tradeCost, null);

        // The row is refilled from the card's original location, saved before NullLoc, so an
        // explorer purchase refills the explorer row instead of the center row.
        FillCenterRow(prevloc, gc);
        mCampaignSetting.OnPostCardAcquired(this, gc);
        return true;
    }
    
    /// <summary>
    /// The event card is taken out of play and its play ability runs with source "CrisisEvent"; the
    /// card is not placed anywhere else.
    /// </summary>
    private void HandleCrisisEvent(GameCard gc) {
        gc.NullLoc();
        NotifyCardMoved(gc, CardMovedReason.CrisisEvent, CardLoc.CenterRow, -1, null);
        var ctx = new GameContext(gc, "CrisisEvent", null);
        gc.def.playAbility.Process(ctx);
    }

    /// <summary>
    /// A center-row source refills one slot, and an event drawn into the row is resolved before
    /// refilling again, repeating until a non-event arrives or the trade deck is empty. An
    /// explorer-row source removes the card and creates a new Explorer once the row is empty; any
    /// other source does nothing.
    /// </summary>
    public void FillCenterRow(CardLoc prevloc, GameCard gc) {
        if (prevloc == CardLoc.CenterRow) {
            var filled = RefillCenterRow();
            if (filled != null) {
                NotifyCardMoved(filled, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
                if (filled.def.cardType == CardType.SrEvent) {
                    HandleCrisisEvent(filled);
                    FillCenterRow(CardLoc.CenterRow, null);
                }
            }
        } else if (prevloc == CardLoc.ExplorerRow) {
            explorerRow.Remove(gc);
            if (explorerRow.Count == 0) {
                var explorer = CreateCard(null, -1, explorerRow, "Explorer", CardLoc.ExplorerRow);
                Ui.CardCreated(explorer);
                if (NetworkManager.Instance != null) {
                    NetworkManager.Instance.SendCardCreated(explorer);
                }
            }
        }
    }

    public GameCard FindCard(int cardid) {
        if (mCardMap.ContainsKey(cardid)) {
            return mCardMap[cardid];
        }
        return null;
    }

    /// <summary>
    /// Replays a move the peer already made; an unknown id is logged and skipped. Acquire reasons
    /// give the card to currentPlayer, because only the player taking the turn acquires.
    /// </summary>
    public void ReceiveCardMoved(int cardid, CardMovedReason reason, CardLoc prevloc, int previdx) {
        var gc = FindCard(cardid);
        if (gc == null) {
            Debug.LogError("Unable to find card " + cardid);
            return;
        }
        switch (reason) {
        case CardMovedReason.PlayBase:
            gc.owner.hand.Remove(gc);
            gc.owner.AddPermanent(gc);
            gc.loc = CardLoc.Base;
            break;
        case CardMovedReason.PlayShip:
            gc.owner.hand.Remove(gc);
            gc.owner.played.Add(gc);
            gc.loc = CardLoc.Played;
            break;
        case CardMovedReason.Discard:
            gc.NullLoc();
            gc.owner.discard.Add(gc);
            gc.loc = CardLoc.Discard;
            break;
        case CardMovedReason.Scrap:
            gc.NullLoc();
            break;
        case CardMovedReason.Draw:
        {
            // Removes the top entry rather than the card itself, which relies on both sides
            // keeping the same deck order, as RcvShuffleDiscard ensures.
            gc.owner.deck.RemoveAt(gc.owner.deck.Count - 1);
            gc.owner.hand.Add(gc);
            gc.loc = CardLoc.Hand;
            break;
        }
        case CardMovedReason.FillCenterRow:
            // Places the card in the first empty slot, matching where RefillCenterRow put it on
            // the sending side.
            mainDeck.Remove(gc);
            gc.loc = CardLoc.CenterRow;
            for (int i = 0; i < centerRow.Length; i++) {
                if (centerRow[i] == null) {
                    centerRow[i] = gc;
                    break;
                }
            }
            break;
        case CardMovedReason.ReturnToTopDeck:
            gc.NullLoc();
            gc.loc = CardLoc.Deck;
            gc.owner.deck.Add(gc);
            break;
        case CardMovedReason.ReturnToHand:
            gc.NullLoc();
            gc.loc = CardLoc.Hand;
            gc.owner.hand.Add(gc);
            break;
        case CardMovedReason.Acquire:
            gc.NullLoc();
            gc.owner = currentPlayer;
            gc.loc = CardLoc.Discard;
            gc.owner.discard.Add(gc);
            break;
        case CardMovedReason.AcquireBaseToPlay:
            gc.NullLoc();
            gc.owner = currentPlayer;
            gc.loc = CardLoc.Hand;
            gc.owner.hand.Add(gc);
            break;
        case CardMovedReason.AcquireHeroToPlay:
            gc.NullLoc();
            gc.owner = currentPlayer;
            gc.loc = CardLoc.Base;
            gc.owner.mPermanents.Add(gc);
            break;
        case CardMovedReason.AcquireTopDeck:
            gc.NullLoc();
            gc.owner = currentPlayer;
            gc.loc = CardLoc.Deck;
            gc.owner.deck.Add(gc);
            break;
        case CardMovedReason.CrisisEvent:
            gc.NullLoc();
            break;
        default:
            Debug.LogWarning("Unknown reason " + reason);
            break;
        }

        Ui.CardMoved(gc, reason, prevloc, previdx);
    }

    /// <summary>
    /// The Ui is updated before the network message is sent; offline, only the Ui hears of the
    /// move.
    /// </summary>
    private void NotifyCardMoved(GameCard c, CardMovedReason reason, CardLoc prevloc, int previdx, GameContext ctx) {
        Ui.CardMoved(c, reason, prevloc, previdx);
        if (NetworkManager.Instance != null) {
            NetworkManager.Instance.SendCardMoved(c, reason, prevloc, previdx, ctx);
        }
    }

    private void ProcessAbilities(List<CardAbility> abilities, GameCard gc, string src) {
        foreach (var ab in abilities) {
            ProcessAbility(ab, gc, src);
        }
    }

    private void ProcessAbility(CardAbility a, GameCard gc, string src) {
        var ctx = new GameContext {
            card = gc,
            source = src,
            ability = a,
        };
        if (currentPlayer.ai != null) {
            ctx.ai = currentPlayer.ai;
            a.AI_Process(ctx);
        } else {
            a.Process(ctx);
        }
    }

    /// <summary>
    /// Checks neither cost nor the card's location; it assumes the card is in currentPlayer's hand.
    /// The before-play ability runs here only for AI players. A base is added to permanents before
    /// the triggers run, so its own trigger also sees it being played.
    /// </summary>
    public void ForcePlayCard(GameCard c, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        if (c.def.IsBase)
            basesPlayedThisTurn++;

        currentPlayer.hand.Remove(c);
		
        if (currentPlayer.IsAi) {
            ProcessAbilityWithInputs(c.def.beforePlayAbility, c, "play", inputs);   
        }

        if (c.def.cardType == CardType.Ship) {
            currentPlayer.played.Add(c);
            c.loc = CardLoc.Played;
            NotifyCardMoved(c, CardMovedReason.PlayShip, CardLoc.Hand, -1, null);
        } else {
            currentPlayer.AddPermanent(c);
            c.loc = CardLoc.Base;
            NotifyCardMoved(c, CardMovedReason.PlayBase, CardLoc.Hand, -1, null);
        }
        foreach (var card in currentPlayer.Permanents) {
            card.def.triggerAbility.CardPlayed(c);
        }

        // The play ability runs after the card is in place, so effects that count played cards or
        // bases include it.
        ProcessAbilityWithInputs(c.def.playAbility, c, "play", inputs);
		
        if (c.HasFaction("Blob") && !c.def.name.Equals("Mech World")) {
            blobsPlayedThisTurn++;
        }

        if (c.def.actionAbility.IsSimple() && c.def.actionAbility.IsTriggered(c)) {
            ActivateAction(c, null);
        }

        // Ally availability is recomputed for every card before any ally fires, so a newly played
        // card of the same faction can unlock allies on cards played earlier.
        foreach (var c2 in currentPlayer.played) {
            TriggerAllyAvailable(c2);
        }

        foreach (var c2 in currentPlayer.Permanents) {
            TriggerAllyAvailable(c2);
        }

        foreach (var c2 in currentPlayer.played) {
            if (c2.def.allyAbility.IsSimple()) {
                ActivateAlly(c2, null);
            }
        }

        foreach (var c2 in currentPlayer.Permanents) {
            if (c2.def.allyAbility.IsSimple()) {
                ActivateAlly(c2, null);
            }
        }

        foreach (var c2 in currentPlayer.Permanents) {
            if (c2.IsActionAvailable() && c2.def.actionAbility.IsSimple()) {
                ActivateAction(c2, null);
            }
        }
    }

    /// <summary>
    /// Works only for an AI current player: each effect at the front of the queue is processed and
    /// then removed, until the queue is empty or the game ends.
    /// </summary>
    public void AI_HandleEffects() {
        if (!currentPlayer.IsAi)
            return;
		var cp = currentPlayer;
		while (cp.effects.Count > 0 && !IsEnded) {
			cp.effects[0].AI_Process(this);
			cp.effects.RemoveAt(0);
		}
    }
    
    /// <summary>
    /// AI players resolve choices themselves, and their queued effects are drained right away;
    /// human input comes from the inputs map, which may be null for automatic triggers.
    /// </summary>
    private void ProcessAbilityWithInputs(CardAbility ab, GameCard c, string src, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        var ctx = new GameContext {
            card = c,
            source = src,
            ability = ab,
        };

        if (currentPlayer.IsAi) {
            ctx.ai = currentPlayer.ai;
            ab.AI_Process(ctx);
            AI_HandleEffects();
        } else {
            ab.ProcessWithInputs(ctx, inputs);
        }
    }



    /// <summary>
    /// A mode not listed here does nothing.
    /// </summary>
    public void PlayCard(GameCard c, PlayCardMode mode, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        switch (mode) {
        case PlayCardMode.Play:
            ForcePlayCard(c, inputs);
            break;
        case PlayCardMode.Ally:
            ActivateAlly(c, inputs);
            break;
        case PlayCardMode.Activate:
            ActivateAction(c, inputs);
            break;
		case PlayCardMode.Scrap:
            ScrapCardAction(c, inputs);
			break;
        }
    }

    /// <summary>
    /// False once the ally has been used or when the card has no ally ability. Otherwise it is true
    /// if one of the card's factions is a global ally, or if another card the owner has played or
    /// has in permanents shares a faction and can trigger allies; the card never allies with
    /// itself.
    /// </summary>
    public bool CheckAllyAvailable(GameCard c) {
        if (c.allyActivated)
            return false;
        if (c.def.allyAbility.IsNull())
            return false;
        foreach (var f in GlobalAlly) {
            if (c.HasFaction(f))
                return true;
        }

        foreach (var c2 in c.owner.played) {
            if (c2 != c && c2.IsSameFaction(c) && c2.def.CanTriggerAlly()) {
                return true;
            }
        }

        foreach (var c2 in c.owner.Permanents) {
            if (c2 != c && c2.IsSameFaction(c) && c2.def.CanTriggerAlly()) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the cached flag; TriggerAllyAvailable only ever sets it while it is still false, so
    /// once a card's ally is available it stays available for the rest of that state.
    /// </summary>
    public bool IsAllyAvailable(GameCard c) {
        return c.allyAvailable && !c.allyActivated;
    }

    public void TriggerAllyAvailable(GameCard c) {
        if (!c.allyActivated && !c.allyAvailable && !c.def.allyAbility.IsNull()) {
            c.allyAvailable = CheckAllyAvailable(c);
        }
    }

	/// <summary>
	/// The scrap ability runs first, while the card is still in place. The campaign may substitute
	/// the card through ref and returns true when it handled the removal itself; otherwise NullLoc
	/// removes it. If the owner changed, hand and discard sources become the OtherPlayer variants
	/// in the notice.
	/// </summary>
	public void ScrapCard(GameCard gc, bool processAbilities, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        if (processAbilities) {
            ProcessAbilityWithInputs(gc.def.scrapAbility, gc, "scrap", inputs);
        }
        var prevloc = gc.loc;
		var prevOwner = gc.owner;
        if (!mCampaignSetting.ScrapCard(this, ref gc)) {
            gc.NullLoc();
        }
		if (gc.owner != prevOwner) {
			if (prevloc == CardLoc.Hand) {
				prevloc = CardLoc.OtherPlayerHand;
			} else if (prevloc == CardLoc.Discard) {
				prevloc = CardLoc.OtherPlayerDiscard;
			}
		}
        NotifyCardMoved(gc, CardMovedReason.Scrap, prevloc, -1, null);

        // Statistics use the card after any substitution by the campaign and count only cards now
        // owned by localPlayer.
        if (gc.owner == localPlayer) {
            if (prevloc == CardLoc.Hand || prevloc == CardLoc.Discard) {
                totalScrapHandDiscard++;
            }
            scrapedCards.Add(gc);
        }
        
        if (gc.def.IsGambit && turnThatPlayedGambit == -1) {
            turnThatPlayedGambit = Turn;
        }

        // Scrapping from the center row leaves an empty slot, which is refilled here, resolving
        // any crisis events drawn.
        if (prevloc == CardLoc.CenterRow) {
            FillCenterRow(CardLoc.CenterRow, null);
        }
    }

    public void ScrapCard(GameCard gc) {
        ScrapCard(gc, false, null);
    }

    public void ScrapCardAction(GameCard gc, Dictionary<CardAbility, List<CardAbilityInput>> inputs) {
        ScrapCard(gc, true, inputs);
    }

    /// <summary>
    /// Only bases owned by localPlayer count toward the per-game totals.
    /// </summary>
    public void TrackAuthority(GameCard sourceCard, int authValue) {
        if (sourceCard.def.IsBase && sourceCard.owner == localPlayer) {
            authCameFromBases += authValue;
        }
    }

    public void TrackTrade(GameCard sourceCard, int tradeValue) {
        if (sourceCard.def.IsBase && sourceCard.owner == localPlayer) {
            tradeCameFromBases += tradeValue;
        }
    }

    public void TrackPurchasedCard(GameCard gc) {
        purchasedCards.Add(gc);
    }

}
