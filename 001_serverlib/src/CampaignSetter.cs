using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A mission's rules. GameState asks it at each step; these defaults are the plain game's rules,
/// and each campaign mission overrides the steps it changes.
/// </summary>
public class CampaignSetter
{
	public CampaignSetter() {}

	/// <summary>
	/// Starts from the plain card set, so changes a previous mission made are gone.
	/// </summary>
	public virtual void SetupCardDefs()
	{
		CardDefs.Instance.Init();
	}

	public virtual void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
	{
		CardDefs.Instance.CreateStartDeck(owner, deck, exp);
		CardUtils.Shuffle(deck, owner.rand);
	}

	public virtual void OnGameCreated(GameState game)
	{
	}

	public virtual void StartTurn(GameState game)
	{
	}

	/// <summary>
	/// The end-of-turn refill: hand and played cards are discarded and five cards drawn.
	/// </summary>
	public virtual void EndTurn(GameState game)
	{
		game.DiscardPlayerCards(game.currentPlayer);
		game.DrawCards(game.currentPlayer, 5);
	}

	public virtual bool IsChangeApplicable(GamePlayer p, PlayerVar pv, int newValue)
	{
		return true;
	}

	public virtual bool IsCombatApplicable(GameState gs, int damage)
	{
		return true;
	}

	public virtual bool AcquireToHand(GameState gs, GameCard gc)
	{
		return false;
	}

	public virtual void OnPostCardAcquired(GameState gs, GameCard gc)
	{
	}

	/// <summary>
	/// Returns true when the mission has dealt with the card itself, so it stays where it is.
	/// </summary>
	public virtual bool ScrapCard(GameState gs, ref GameCard gc)
	{
		return false;
	}

	public virtual int GetCardCountToScrap(GameContext ctx)
	{
		return 0;
	}

	/// <summary>
	/// A null selector leaves the ability's own choice of cards.
	/// </summary>
	public virtual GameCardFilterDelegate GetPreInputSelector(GameContext ctx, out string action)
	{
		action = null;
		return null;
	}

	public virtual bool IsSaveable()
	{
		return true;
	}

	public virtual IEnumerator StartGameCoroutine()
	{
		yield break;
	}
}
