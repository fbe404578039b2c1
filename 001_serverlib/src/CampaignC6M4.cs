/*
 * At end of turn the current player discards, then draws 5 cards, one more at 40 authority or less
 * and another at 20 or less; 15 authority draws 7.
 */
using UnityEngine;

public class CampaignC6M4 : CampaignSetter
{
	public CampaignC6M4() {}
	
	public override void EndTurn(GameState game)
	{
		game.DiscardPlayerCards(game.currentPlayer);
		int drawCount = 5;
		if (game.currentPlayer.authority <= 40)
			++drawCount;
		if (game.currentPlayer.authority <= 20)
			++drawCount;
		game.DrawCards(game.currentPlayer, drawCount);
	}
}
