/*
 * At the start of each AI turn, the AI's combat is set to 2 and its trade to 1; human turns are
 * untouched.
 */
using UnityEngine;

public class CampaignC6M6 : CampaignSetter
{
	public CampaignC6M6() {}
	
	public override void StartTurn(GameState game)
	{
		if (game.currentPlayer.IsAi)
		{
			game.SetCombat(game.currentPlayer, 2);
			game.SetTrade(game.currentPlayer, 1);
		}
	}
}
