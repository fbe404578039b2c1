/*
 * Like the normal rule, but the AI starts each of its turns with 3 combat and 2 trade.
 */
using UnityEngine;

public class CampaignC6M6Hard : CampaignSetter
{
	public CampaignC6M6Hard() {}
	
	public override void StartTurn(GameState game)
	{
		if (game.currentPlayer.IsAi)
		{
			game.SetCombat(game.currentPlayer, 3);
			game.SetTrade(game.currentPlayer, 2);
		}
	}
}
