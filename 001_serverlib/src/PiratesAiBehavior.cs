/*
 * Runs the pirate AI's start-of-turn effect: one card is rotated out of the center row, and its
 * faction picks a bonus scaled by its trade cost. Only the Machine Cult branch yields, for the
 * scrap animation and a pause.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PiratesAiBehavior : DarwinAiBehavior {
	public override int GetDirectAttackCombat() {
		return 0;
	}

	public override IEnumerator StartTurnCoroutine() {
		GameState game = ai.game;
		GameCard gc = game.RotateCenterRow(null);
		GameContext context = new GameContext(gc, "play");
		
		// For example, a cost-4 card gives +8 combat plus two discards for Star Empire, +8 combat
		// and +8 authority for Federation, and +12 combat for Blob. Other factions give nothing.
		if (gc.def.faction == "Star Empire") {
			game.SetCombat(game.currentPlayer, game.currentPlayer.combat + gc.def.tradeCost * 2, context);
			game.DiscardAtStart(game.otherPlayer, 2, context);
			game.Ui.ShowMessage("Discard 2", context);
		} else if (gc.def.faction == "Federation") {
			game.SetCombat(game.currentPlayer, game.currentPlayer.combat + gc.def.tradeCost * 2, context);
			game.SetAuthority(game.currentPlayer, game.currentPlayer.authority + gc.def.tradeCost * 2, context);
		} else if (gc.def.faction == "Blob") {
			game.SetCombat(game.currentPlayer, game.currentPlayer.combat + gc.def.tradeCost * 3, context);
		} else if (gc.def.faction == "Machine Cult") {
			game.Ui.ShowMessage("Scrap Center Row", context);
			game.Ui.BeginSeq();
			for (int i = 0; i < game.centerRow.Length; i++) {
				game.ScrapCard(game.centerRow[i]);
			}
			game.Ui.CommitSeq();
			yield return ai.StartCoroutine(game.Ui.WaitAnim());
			yield return new WaitForSeconds(1.0f);
			GameCard highest = null;
			for (int i = 0; i < game.centerRow.Length; i++) {
				GameCard card = game.centerRow[i];
				// The strict comparison keeps the earliest card among equal costs.
				if (highest == null || highest.def.tradeCost < card.def.tradeCost) {
					highest = card;
				}
			}
			game.SetCombat(game.currentPlayer, game.currentPlayer.combat + highest.def.tradeCost * 2,
				new GameContext(highest, "play"));
		}
		
		yield break;
	}
}
