/*
 * One card instance: its id, owner, current location and the definition it plays as. EndTurn
 * clears per-turn state: ally and action flags, factions added this turn, and a swapped definition
 * kept in origDef. NullLoc takes the card out of whatever list its loc names. TriggerAbility is
 * the do-nothing base hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCard
{
    public int CardId;
    public GameState game;
    public GamePlayer owner;
    public CardLoc loc;
    public GameObject gameObject;
    public GameCardDef def;
    /// <summary>
    /// EndTurn copies this back into def and clears it; null means there is nothing to restore.
    /// </summary>
    public GameCardDef origDef;
    public int damage;
    public bool allyAvailable = false;
    public bool allyActivated = false;
    public bool actionActivated = false;
	public List<string> addFactions = new List<string>();

    public GameCard(GameState agame, int aid, GamePlayer aowner, GameCardDef def)
    {
        this.CardId = aid;
        this.game = agame;
        this.owner = aowner;
        this.def = def;
    }

    /// <summary>
    /// Copies only id, game, owner, loc and def; damage, turn flags, origDef and added factions
    /// start at their defaults.
    /// </summary>
    public GameCard(GameCard copy)
    {
        this.CardId = copy.CardId;
        this.game = copy.game;
        this.owner = copy.owner;
        this.loc = copy.loc;
        this.def = copy.def;
    }
	
	public void AddTempFaction(string fac)
	{
		if (!HasFaction(fac))
			addFactions.Add(fac);
	}

    public bool HasFaction(string faction)
    {
		// With no added factions and one definition faction, a direct string compare is enough.
		if (addFactions.Count == 0 && def.factions.Count == 1)
			return def.faction == faction;
		
		foreach (var f in addFactions)
			if (f == faction)
				return true;
		
		foreach (var f in def.factions)
			if (f == faction)
				return true;
		return false;
    }

    public bool IsSameFaction(GameCard other)
    {
		if (addFactions.Count == 0 && other.addFactions.Count == 0 
			&& def.factions.Count == 1 && other.def.factions.Count == 1)
			return def.faction == other.def.faction;
		
        // Otherwise the cards match if any faction one has, added or defined, is among the
        // other's; a Blob card given Star Empire this turn matches a Star Empire card.
        foreach (var f in addFactions)
        {
			if (other.addFactions.Contains(f) || other.def.factions.Contains(f))
				return true;
		}
		
		foreach (var f in def.factions)
        {
			if (other.addFactions.Contains(f) || other.def.factions.Contains(f))
				return true;
		}
		Debug.Log("No match found");
		return false;
    }

    public bool IsActionAvailable()
    {
        // IsNull is checked first, so a card with no action never reaches the trigger and
        // usefulness checks.
        return !def.actionAbility.IsNull() && !actionActivated && def.actionAbility.IsTriggered(this) && def.actionAbility.IsUseful(game);
    }

    public int LocIdx
    {
        get
        {
            // Only a center-row card has an index, its slot in game.centerRow; any other location,
            // or a card not found there, gives -1.
            switch (loc)
            {
                case CardLoc.CenterRow:
                    for (int i = 0; i < game.centerRow.Length; i++)
                        if (game.centerRow[i] == this)
                            return i;
                    return -1;
                default:
                    return -1;
            }
        }
    }

    public void NullLoc()
    {
        // A center-row slot is set to null rather than removed, so the other slots keep their
        // positions; every path ends with loc set to Null.
        switch (loc)
        {
            case CardLoc.Base: owner.RemovePermanent(this); break;
            case CardLoc.Hand: owner.hand.Remove(this); break;
            case CardLoc.Played: owner.played.Remove(this); break;
            case CardLoc.Discard: owner.discard.Remove(this); break;
            case CardLoc.ExplorerRow: game.explorerRow.Remove(this); break;
            case CardLoc.Deck: owner.deck.Remove(this); break;
            case CardLoc.CenterRow:
                for (int i = 0; i < game.centerRow.Length; i++)
                    if (game.centerRow[i] == this)
                    {
                        game.centerRow[i] = null;
                        break;
                    }
                break;
        }
        loc = CardLoc.Null;
    }

    public void EndTurn()
    {
        allyAvailable = false;
        allyActivated = false;
        actionActivated = false;
        if (origDef != null)
        {
            def = origDef;
            origDef = null;
        }
		addFactions.Clear();
    }

    public void ResetForPlay()
    {
        EndTurn();
    }

    public override string ToString()
    {
        return def.name + "(" + CardId + ") loc:" + loc;
    }

    /// <summary>
    /// Every card whose definition name equals name exactly, in list order; empty if none.
    /// </summary>
    public static GameCard[] Find(IEnumerable<GameCard> list, string name)
    {
        List<GameCard> found = new List<GameCard>();
        foreach (GameCard gc in list)
        {
            if (gc.def.name == name)
                found.Add(gc);
        }
        return found.ToArray();
    }
}

public class TriggerAbility
{
    public TriggerAbility()
    {
    }

    public virtual void CardPlayed(GameCard gc)
    {
    }
	
	/// <summary>
	/// Default returns 0 for any combat value.
	/// </summary>
	public virtual int ModifyPlayerCombat(GameState game, int combat)
	{
		return 0;
	}
}
