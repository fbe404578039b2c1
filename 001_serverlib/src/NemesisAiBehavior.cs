/*
 * Scripted opponent that plays no cards, takes no post-acquire plays and reports zero
 * direct-attack combat. Each turn happens in StartTurnCoroutine: it rotates the center row and
 * applies an effect chosen by the faction of the rotated card. It then waits for the UI animation
 * and half a second. Finally it adds 1 combat for every card in the current player's hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NemesisAiBehavior: DarwinAiBehavior
{
    public NemesisAiBehavior() { }
    
    public override bool TryPlayCard()
    {
        return false;
    }
    
    public override bool TryPlayCardAfterAcquire()
    {
        return false;
    }
    
    public override bool ContinuePlayingCards()
    {
        return false;
    }
    
    public override int GetDirectAttackCombat() 
    {
        return 0;
    }
    
    public override IEnumerator StartTurnCoroutine()
    {
        GameState game = ai.game;
        
        // Rotate the center row
        GameCard gc = game.RotateCenterRow(ai.player);
        
        // The rotated card is the context for every effect and message below.
        GameContext ctx = new GameContext(gc, "play", null);
        
        if (gc.def.faction == "Star Empire")
        {
            // Star Empire: the other player discards 2 at start of turn.
            game.DiscardAtStart(game.otherPlayer, 2, ctx);
            game.Ui.ShowMessage("Discard 2",ctx);
        }
        else if (gc.def.faction == "Federation")
        {
            // Federation: current player gains 5 authority.
            game.SetAuthority(game.currentPlayer, game.currentPlayer.authority+5, ctx);
        }
        else if (gc.def.faction == "Blob")
        {
            // A base that only damage destroys is never wiped out.
            if (game.otherPlayer.RealBases.All(b => b.def.damageDestroyOnly))
            {
                // All returns true for an empty sequence, so with no real bases this branch also
                // runs and grants 3 combat.
                game.SetCombat(game.currentPlayer, game.currentPlayer.combat+3, ctx);
            }
            else
            {
                game.Ui.ShowMessage("Destroy Base", ctx);
                // Damage-only bases score -1. Outposts score 1000 × health and other bases score
                // plain health, e.g. a health-4 outpost scores 4000 against 6 for a health-6 base.
                game.DiscardCard(GameCardConsiderRec.Consider(game.otherPlayer.RealBases,delegate(GameCard c) {
                    if (c.def.damageDestroyOnly)
                        return -1f;
                    if (c.def.isOutpost)
                        return 1000f*c.def.health;
                    return (float)c.def.health;
                }));                
            }
          
        }
        else if (gc.def.faction == "Machine Cult" && game.otherPlayer.hand.Count > 0)
        {
            // Machine Cult runs only when the other player's hand is not empty, and sends one
            // random hand card to the top of the deck.
            GameCard targ = game.otherPlayer.hand[UnityEngine.Random.Range(0,game.otherPlayer.hand.Count)];
            game.Ui.ShowMessage("Random Card To Deck", ctx);
            game.Ui.ShowMessage("Returning " + targ.def.name + " to top of deck");
            game.ToTopDeck(targ);
        }

        
        // Lets the UI animation finish before the combat phase.
        yield return ai.StartCoroutine(game.Ui.WaitAnim());
        
        // Wait a bit for the user to read the message
        yield return new WaitForSeconds(0.5f);
            
        // Complete phase
        foreach (GameCard gc2 in game.currentPlayer.hand)
        {
            // One combat per hand card, each with that card as context, e.g. 5 cards in hand add 5
            // combat.
            game.SetCombat(game.currentPlayer, game.currentPlayer.combat+1,new GameContext(gc2,"play",null));
        }
            
    }
}
