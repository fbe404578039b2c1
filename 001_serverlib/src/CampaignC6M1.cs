/*
 * Each turn the current player's trade is set to 2, and the starting player also gets 2 at
 * creation. The trade deck is built from starting-deck cards with no expansions and shuffled.
 * Named extra cards are then spliced in, taken in turn from a fixed list of eight.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignC6M1 : CampaignSetter
{
	public CampaignC6M1() {}	
	public override void StartTurn(GameState game)
	{
		game.SetTrade(game.currentPlayer, 2);
	}
	
	public override void OnGameCreated(GameState game)
	{
		game.currentPlayer.trade = 2;
	}
		
	public override void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
	{
		CardDefs.Instance.CreateStartDeck(owner, deck, new SelectedExpansions());
		CardUtils.Shuffle(deck, owner.rand);
		string[] extra = new string[8] { "Comet", "Trade Mission", "Warp Jump", "Black Hole", 
			"Bombardment", "Galactic Summit", "Quasar", "Supernova" };
		
		for (int i = 0;; i += 1)
		{
			// idx is 6i+4 (4, 10, 16, ...), counted back from the end of the growing deck, and the
			// loop stops once idx reaches Count-5. For example, with 20 cards it inserts at 16, 11
			// and 6, then idx 22 ≥ 18 stops it after three cards.
			int idx = i * 5 + i + 4;
			if (idx >= deck.Count - 5)
				break;
			else
			{
				string cardName = extra[i % extra.Length];
				GameCard gc = owner.CreateCard(null, -1, null, cardName, CardLoc.MainDeck);
				deck.Insert(deck.Count - idx, gc);
				Debug.Log("Insert " + idx + " n=" + cardName);
			}
		}
	}
}
