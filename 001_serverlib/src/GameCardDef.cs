/*
 * Describes a card kind shared by its instances: cost, health, factions, flags, and one ability
 * slot per way the card is used. Each slot defaults to the shared NullAbility, so callers test
 * IsNull instead of null. Helper queries search the slots for ability types, sum potential trade
 * or combat, and classify the card by type and expansion.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCardDef
{
	public string name;
	public CardType cardType;
	public string faction;
	/// <summary>
	/// Starts with the constructor's faction; more entries send GameCard's HasFaction and
	/// IsSameFaction down their slower path.
	/// </summary>
	public List<string> factions = new List<string>();
	public int tradeCost;
	public CardAbility beforePlayAbility = NullAbility.Instance;
	public CardAbility playAbility = NullAbility.Instance;
	public CardAbility scrapAbility = NullAbility.Instance;
	public CardAbility allyAbility = NullAbility.Instance;
	public CardAbility actionAbility = NullAbility.Instance;
	public TriggerAbility triggerAbility = new TriggerAbility();
	public int health;
	public bool isOutpost;
	public bool scrapOnDestroy;
	public bool damageDestroyOnly;
    /// <summary>
    /// Code behind the Is...ExpansionCard properties: 0 base, 1 Gambits, 2 Crisis bases and ships,
    /// 3 events, 4 fleets, 5 heroes. It starts at 0, so a new definition is a base-set card.
    /// </summary>
    private int mExpansionField;
	
	public StarRealmsExpansion Expansion = StarRealmsExpansion.CoreSet;

	public GameCardDef(string name, CardType type, string faction, int cost, int health)
	{
		this.name = name;
		this.cardType = type;
		this.faction = faction;
		this.tradeCost = cost;
		this.health = health;
		factions.Add(faction);
	}
	
	public bool IsGambitExpansionCard 
	{
		get { return (mExpansionField == 1); }
		// Setting stores the code and the matching Expansion together so the two stay in step; the
		// getter reads only the code.
		set 
		{
			Expansion = StarRealmsExpansion.Gambits;
			mExpansionField = 1;
		}
	}
	
	public bool IsBaseExpansionCard
	{
		get { return (mExpansionField == 0); }
	}
	
	public bool IsCrisisExpansionCard 
	{
		get { return (mExpansionField == 2); }
		set 
		{ 
			mExpansionField = 2;
			Expansion = StarRealmsExpansion.CrisisBasesAndShips;
		}
	}
	
	public bool IsEventsExpansionCard
	{
		get { return (mExpansionField == 3); }
		set 
		{ 
			mExpansionField = 3;
			Expansion = StarRealmsExpansion.CrisisEvents; 
		}
	}
	
	public bool IsFleetsExpansionCard
	{
		get { return (mExpansionField == 4); }
		set 
		{ 
			mExpansionField = 4;
			Expansion = StarRealmsExpansion.CrisisFleets; 
		}
	}
	
	public bool IsHeroesExpansionCard
	{
		get { return (mExpansionField == 5); }
		set 
		{ 
			mExpansionField = 5;
			Expansion = StarRealmsExpansion.CrisisHeroes;	
		}
	}
	
	public bool CanTriggerAlly()
	{
        return cardType != CardType.Hero;
    }
	
	public bool IsSimplePlayCard()
	{
		// Bases are always simple, and any before-play ability makes a card not simple; otherwise
		// the play ability decides, and NullAbility counts as simple.
		if (cardType == CardType.Base)
			return true;
		
		if (!beforePlayAbility.IsNull())
			return false;
        return playAbility.IsSimple();
	}
	
	public bool IsTradeCard()
	{
		// The card named Scout is excluded; any other card counts if its play or action ability
		// includes AddTradeAbility.
		return (name != "Scout") && (HasPlayAbility(typeof(AddTradeAbility)) || HasActionAbility(typeof(AddTradeAbility)));
	}

    public CardAbility GetAbility(PlayCardMode mode)
    {
        switch (mode)
        {
            case PlayCardMode.Ally: return allyAbility;
            case PlayCardMode.Play: return playAbility;
            case PlayCardMode.Activate: return actionAbility;
            case PlayCardMode.Scrap: return scrapAbility;
        }
        // Any other mode falls back to the play ability.
        return playAbility;
    }

    public bool HasAbility(System.Type t)
    {
        return HasPlayAbility(t) || HasAllyAbility(t) || HasActionAbility(t) || scrapAbility.HasAbility(t);
    }

    public bool HasPlayAbility(System.Type t)
    {
        return playAbility.HasAbility(t);
    }

    public bool HasAllyAbility(System.Type t)
    {
        return allyAbility.HasAbility(t);
    }

    public bool HasActionAbility(System.Type t)
    {
        return actionAbility.HasAbility(t);
    }

    public bool HasScrapAbility(System.Type t)
    {
        return scrapAbility.HasAbility(t);
    }

    private string AbilityDescription(List<CardAbility> abs)
    {
        // Descriptions are joined with " and ", so three abilities give "A and B and C"; an empty
        // list gives an empty string.
        if (abs.Count == 0) return string.Empty;
        if (abs.Count == 1) return abs[0].GetDescription();
        
        List<string> l = new List<string>();
        foreach (var a in abs)
            l.Add(a.GetDescription());
        return string.Join(" and ", l.ToArray());
    }

    public bool HasScrapAbility()
    {
        return !scrapAbility.IsNull();
    }

    public int GetScrapCombat()
    {
        // Matches the exact type only, so a scrap ability of any other type returns 0.
        if (scrapAbility.GetType() == typeof(AddCombatAbility))
        {
            return ((AddCombatAbility)scrapAbility).Value;
        }
        return 0;
    }

    public string ScrapAbilityMsg
    {
        get { return scrapAbility.GetDescription(); }
    }
    public string AllyAbilityMsg
    {
        get { return allyAbility.GetDescription(); }
    }
    public string ActionAbilityMsg
    {
        get { return actionAbility.GetDescription(); }
    }
    
    public int GetPotentialTradeGain()
    {
        return playAbility.GetPotentialTradeGain() + actionAbility.GetPotentialTradeGain();
    }
    
    public int GetPotentialCombatGainFromPlay()
    {
        return playAbility.GetPotentialCombatGain() + actionAbility.GetPotentialCombatGain();
    }

    public GameCardDef Clone()
    {
        // MemberwiseClone is shallow: the faction list is copied, so the clone's faction changes
        // leave the original alone, but the ability objects stay shared.
        var copy = (GameCardDef)MemberwiseClone();
        copy.factions = new List<string>(copy.factions);
        return copy;
    }
    
    public bool IsShip
    {
        get { return cardType == CardType.Ship; }
    }
    public bool IsBase
    {
        get { return cardType == CardType.Base; }
    }
	public bool IsGambit 
	{
		get { return cardType == CardType.Gambit; }
	}
    public bool IsLandscape
    {
        // Bases, gambits and heroes count as landscape; ships and any other type do not.
        get { return IsBase || IsGambit || cardType == CardType.Hero; }
    }
}
