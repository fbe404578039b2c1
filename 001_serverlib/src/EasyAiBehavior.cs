/*
 * Easy AI that sends card play through a scripted AI loaded from the ai/ai_logic text resource.
 * The script gets OriginalLogic as its fallback, which tries basic play and then a fixed run of
 * named scrap plays. Buying, free acquisition and salvage all rate candidates by plain trade cost
 * through GameCardConsiderRec.Consider. Combat first goes to a random outpost it can destroy.
 * Otherwise it picks at random between a null-target attack and a random destroyable base.
 */
using System;
using System.Collections.Generic;
using StarRealms.ScriptedAi;
using UnityEngine;

public class EasyAiBehavior: DarwinAiBehavior
{   
    
    /// <summary>
    /// Cached script; null until the Script getter first runs, then reused for this instance.
    /// </summary>
    private ScriptedAi mScript = null;
    
    private ScriptedAi Script
    {
        get
        {
            if (mScript == null)
            {
                mScript = new ScriptedAi();
                TextAsset ta = Resources.Load("ai/ai_logic") as TextAsset;
                mScript.LoadFromXml(ta.text);
            }
            return mScript;
        }
    }    
    
    public override bool TryPlayCard()
    {

        // OriginalLogic is only handed to the script context as a delegate; whether and when it
        // runs is decided inside ScriptedAi.
        ScriptedAiContext ctx = new ScriptedAiContext(ai, delegate() {
            return OriginalLogic();
        });
        return Script.TryPlayCard(ctx);
    }
    
    /// <summary>
    /// Stops at the first action that succeeds and returns true, so the listed scrap options are
    /// tried strictly in this order.
    /// </summary>
    private bool OriginalLogic()
    {
        if (BasicTryPlayCard())
            return true;
            
        if (ai.ScrapCards("Bold Raid",delegate(GameCard gc) {
            // Bold Raid is scrapped only when the opponent has at least one real base; the other
            // named cards accept any card.
            return ai.opponent.RealBaseCount > 0;
        }))
            return true;
            
        if (ai.ScrapCards("Political Maneuver",delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        if (ai.ScrapCards("Rise to Power", delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        if (ai.ScrapCards("Unlikely Alliance", delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        if (ai.ScrapCards("Surprise Assault", delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        if (ai.ScrapCards("Smuggling Run", delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        return false;
        
    }

    public override bool TryPlayCardAfterAcquire()
    {
        if (ai.ScrapCards("Salvage Operation", delegate(GameCard gc) {
            // Salvage Operation is scrapped only when the player's discard pile is not empty.
            return ai.player.discard.Count > 0 ;
        }))
            return true;
            
        
        return false;
    }

    public override GameCard TryAcquire(int trade)
    {
        GameState gs = ai.game;
        
        List<GameCard> considers = AiLib.BuildConsiders(gs, 0, trade,true);
        
        return GameCardConsiderRec.Consider(considers,delegate(GameCard gc) {
            return (float)gc.def.tradeCost;
        });
    }

    public override bool TrySpendCombat()
    {
        GameState game = ai.game;
    
        if (game.currentPlayer.combat == 0)
            return false;
            
        List<GameCard> outposts = GameAI.FilterCards(game.otherPlayer.RealBases,delegate(GameCard gc) {
            // Keeps outposts whose health does not exceed current combat, e.g. with combat 5 an
            // outpost of health 5 qualifies and one of health 6 does not.
            return gc.def.isOutpost && !(gc.def.health > game.currentPlayer.combat);
        });
        
        if (outposts.Count > 0)
        {
            game.AttackCard(outposts[UnityEngine.Random.Range(0,outposts.Count)]);
            return true;
        }
        
        // Any outpost still standing here could not be destroyed, so the attacks below are skipped
        // and combat stays unspent.
        if (game.otherPlayer.HasOutposts)
            return false;
            
        // Random.Range with int bounds excludes the upper bound, so this is a 0 or 1 roll: half
        // the time the null-target attack is used without looking at bases.
        if (UnityEngine.Random.Range(0,2) == 0)
        {
            game.AttackCard(null);
            return true;
        }
        
        List<GameCard> killableBases = GameAI.FilterCards(game.otherPlayer.RealBases,delegate(GameCard gc) {
            return gc.def.health <= game.currentPlayer.combat;
        });
        
        if (killableBases.Count > 0)
        {
            game.AttackCard(killableBases[UnityEngine.Random.Range(0,killableBases.Count)]);
            return true;
        }
        
        game.AttackCard(null);
        return true;
        
    }
    
    public override GameCard AcquireCardForFree(GameContext ctx, int max)
    {
        return GameCardConsiderRec.Consider(ctx.card.game.CenterRowCardList, delegate(GameCard c) {
            // Cards costing more than the allowed maximum get -1, ranking them below every
            // affordable card.
            if (c.def.tradeCost > max)
                return -1f;
                
            return (float)c.def.tradeCost;
        });
    }

    public override GameCard SalvageCard(GameContext ctx)
    {
        List<GameCard> list = ctx.card.owner.discard;
        return GameCardConsiderRec.Consider(list, delegate(GameCard c) {
            return (float)c.def.tradeCost;
        });
    }
    
    public override GameCard TryScrapTradeRow(GameContext ctx)
    {
        // Never picks a trade-row card to scrap.
        return null;
    }
}
