/*
 * Harder variant: the AI still gets 2 trade each turn, the human gets 1, and the starting player
 * begins with 1.
 */
using UnityEngine;

public class CampaignC6M1Hard : CampaignC6M1
{
	public CampaignC6M1Hard() {}
	public override void StartTurn(GameState game)
	{
	    int trade = (game.currentPlayer.IsAi ? 2 : 1);
		game.SetTrade(game.currentPlayer, trade);
	}
	
	public override void OnGameCreated(GameState game)
	{
		game.currentPlayer.trade = 1;
	}
}
