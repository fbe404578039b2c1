/*
 * Rule-based AI that scores cards and choices with hand-tuned numbers. The scrap, redraw and
 * hand-or-discard scrapping hooks share one table that rates Vipers and Scouts by where they sit
 * and gives every other card -1. TryPlayCard works down a fixed priority ladder of play, activate
 * and scrap filters. At each step the first one that acts ends the call. TryAcquire refreshes the
 * AI's counts, rates affordable cards with BuyCardRating through GameAI.Consider, and takes the
 * lowest-cost result. ChooseDiscardFromHand reuses that rating inverted, so cards it would buy
 * least rank highest for discarding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmilyAiBehavior: AiBehavior
{
    public int DirectAttackAuthorityThreshold = 9;
    /// <summary>
    /// Read by IsEndGame as the authority margin at or below which end-game scrapping starts.
    /// </summary>
    public int ScrapCardAuthorityThreshold = 19;
    
    public override GameCard ChooseScrapFromHand(GameContext ctx)
    {
        GameCard card = ctx.card;
        List<GameCard> list = new List<GameCard>();
        list.AddRange(card.owner.hand);
        // Only hand cards are in the list; scores rank Viper in discard 5, Scout in discard 4,
        // Viper in hand 3, Scout in hand 2, anything else -1.
        return GameCardConsiderRec.Consider(list, delegate (GameCard c) {
            if (c.def.name == "Viper" && c.loc == CardLoc.Discard)
                return 5f;
            if (c.def.name == "Viper" && c.loc == CardLoc.Hand)
                return 3f;                
            if (c.def.name == "Scout" && c.loc == CardLoc.Discard)
                return 4f;
            if (c.def.name == "Scout" && c.loc == CardLoc.Hand)
                return 2f;
            return -1f;
        });
    }

    public override GameCard TryScrapRedraw(GameContext ctx, List<GameCard> cards, int count)
    {
        // Same location-based table as ChooseScrapFromHand, applied to whatever cards the caller
        // passes in.
        return GameCardConsiderRec.Consider(cards, delegate (GameCard c) {
            if (c.def.name == "Viper" && c.loc == CardLoc.Discard)
                return 5f;
            if (c.def.name == "Viper" && c.loc == CardLoc.Hand)
                return 3f;                
            if (c.def.name == "Scout" && c.loc == CardLoc.Discard)
                return 4f;
            if (c.def.name == "Scout" && c.loc == CardLoc.Hand)
                return 2f;
            return -1f;
         });
    }
    public override GameCard TryRecycleCard(GameContext ctx, int count)
    {
        List<GameCard> list = new List<GameCard>();
        list.AddRange(ctx.card.owner.hand);
        
        // Location is ignored here: any Viper rates 5, any Scout 2, everything else -1.
        return GameCardConsiderRec.Consider(list, delegate (GameCard c) {
            if (c.def.name == "Viper")
                return 5f;
            if (c.def.name == "Scout")
                return 2f;
            return -1f;
        });
    }

    public override GameCard TryScrapHandDiscard(GamePlayer pl)
    {
        List<GameCard> list = new List<GameCard>();
        list.AddRange(pl.hand);
        list.AddRange(pl.discard);
        
        // Returns null for an empty hand and discard before any rating is done.
        if (list.Count == 0)
            return null;
            
        return GameCardConsiderRec.Consider(list, delegate (GameCard c) {
            if (c.def.name == "Viper" && c.loc == CardLoc.Discard)
                return 5f;
            if (c.def.name == "Viper" && c.loc == CardLoc.Hand)
                return 3f;                
            if (c.def.name == "Scout" && c.loc == CardLoc.Discard)
                return 4f;
            if (c.def.name == "Scout" && c.loc == CardLoc.Hand)
                return 2f;
            return -1f;
        });
    }
    
    public override GameCard ChooseDiscardFromHand()
    {
        // The three named cards score 1498 to 1500. Other cards score 1000 minus their buy rating,
        // e.g. a card rated 45 scores 955, so a lower buy rating gives a higher discard score.
        return GameCardConsiderRec.Consider(ai.game.currentPlayer.hand, delegate (GameCard gc) {
            if (gc.def.name == "Viper")
                return 1500f;
            if (gc.def.name == "Scout")
                return 1499f;
            if (gc.def.name == "Explorer")
                return 1498f;                
            
            return 1000f-BuyCardRating(gc);            
        });        
    }

    public override ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx)
    {
        // Copies the array into an object list because ConsiderObjects works on objects; each
        // entry is cast back to ChoiceItem.
        var list = new List<object>(choices);
        return (ChoiceItem)ObjectConsiderRec.ConsiderObjects(list, delegate(object obj) {
            ChoiceItem c = (ChoiceItem)obj;
            Type t = c.Ability.GetType();
            if (t == typeof(DiscardHandAndRedrawAbility))
            {
                // Redraw scores 10 if any Scout or Viper is in hand, otherwise 2, which falls
                // below trade (3).
                foreach (GameCard gc in ai.game.currentPlayer.hand)
                {
                    if (gc.def.name == "Scout" || gc.def.name == "Viper")
                        return 10f;
                }
                return 2f;
            }
                
            if (t == typeof(AddAuthorityAbility))
            {
               if (ai.game.currentPlayer.authority >= 20) // Dont want to add too much authority
                    return 2f;
               return 4f;
            }
            
            if (t == typeof(AddTradeAbility))
                return 3f;
                
            // Combat is scored 5, above every other choice type; unrecognised abilities get 1.
            if (t == typeof(AddCombatAbility))
               return 5f; 
                
            return 1f;
        });
    }
    
    /// <summary>
    /// False while the opponent has any outpost. Otherwise true when opponent authority minus
    /// current combat is 19 or less, e.g. authority 25 with combat 6 gives 19, so true.
    /// </summary>
    public bool IsEndGame()
    {
        if (ai.game.otherPlayer.HasOutposts)
            return false;
        return ai.game.otherPlayer.authority - ai.game.currentPlayer.combat <= ScrapCardAuthorityThreshold;
    }

    /// <summary>
    /// Ladder order: bases, card draw, bases with discard-and-redraw, any base, hand/discard
    /// scrapping, then every card except Stealth Needle and Embassy Yacht. Embassy Yacht comes
    /// next, then anything left (Stealth Needle), then ally abilities. Last come Explorer scraps
    /// and end-game combat scraps.
    /// </summary>
    public override bool TryPlayCard()
    {
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.cardType == CardType.Base;
        }))
            return true;
            
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.HasPlayAbility(typeof(DrawCardAbility));
        }))
            return true;
            
       if (ai.ActivateBases(delegate(GameCard gc) {
            return gc.def.actionAbility.GetType().Equals(typeof(DiscardHandAndRedrawAbility));            
        }))
            return true;
        
        if (ai.ActivateBases(delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.HasPlayAbility(typeof(ScrapHandDiscardAbility));
        }))
            return true;
            
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.name != "Stealth Needle" && gc.def.name != "Embassy Yacht";
        }))
            return true;    
            
        if (ai.PlayCards(delegate(GameCard gc) {
            return gc.def.name == "Embassy Yacht";
        }))
            return true;            

        if (ai.PlayCards(delegate(GameCard gc) {
            return true;
        }))
            return true;
            
        
        
        if (ai.ActivateAlly(delegate(GameCard gc) {
            return true;
        }))
            return true;
            

        
        if (ai.ScrapCards(delegate(GameCard gc) {
            // Explorers are scrapped only once the TradeCard count reaches 4.
            return gc.def.name == "Explorer" && ai.GetCount("TradeCard") >= 4;
        }))
            return true;
            
        if (IsEndGame())
        {
            if (ai.ScrapCards(delegate(GameCard gc) {
                return gc.def.HasScrapAbility(typeof(AddCombatAbility));
            }))
                return true;
                
            // This predicate performs the scrap itself through ScrapCardAction when opponent
            // authority minus combat is below 10, rather than only selecting the card.
            if (ai.ScrapCards(delegate(GameCard gc) {
                if (gc.def.HasScrapAbility(typeof(AddCombatAbility)) && !ai.game.otherPlayer.HasOutposts)
                {
                    if (ai.game.otherPlayer.authority - ai.game.currentPlayer.combat < 10)
                    {
                        ai.game.ScrapCardAction(gc,null);
                        return true;
                    }
                }
                return false;
            }))
                return true;
        }
            
                
        
        
        return false;
    }

    /// <summary>
    /// Explorer gets sort key 100 so it orders after cards with ordinary trade costs.
    /// </summary>
    private int SortTradeCost(GameCard x)
    {
        if (x.def.name == "Explorer")
            return 100;
        return x.def.tradeCost;
    }

    /// <summary>
    /// Cost dominates at 10 per point, plus basic count minus cost, plus 5 per owned card of the
    /// same faction. Example: cost 3, 8 basics, 2 faction cards gives 30 + 5 + 10 = 45. Explorer is
    /// fixed at 9.
    /// </summary>
    public float BuyCardRating(GameCard c)
    {
		if (c.def.name == "Explorer") return 9f;

		int basicCount = ai.GetCount("Basic");

		float val = c.def.tradeCost*10f 
            + (basicCount - c.def.tradeCost);

        if (c.def.faction != "Unaligned") 
            val += ai.GetCount(c.def.faction)*5f;

		if (c.def.name == "Mech World") 
			val += 20f;
        
        if (c.def.name == "Stealth Needle") 
            val += 20f;
        
        // Freighter loses 20 only after turn 6.
        if (c.game.Turn > 6 && c.def.name == "Freighter") 
            val -= 20f;

		// Penalty grows with trade cards already owned, e.g. 3 owned costs 5 × 2 = 10.
		if (ai.GetCount("TradeCard") > 1 && c.def.IsTradeCard()) 
			val -= 5f * (ai.GetCount("TradeCard") - 1);

		// Bases that are not outposts lose 10.
		if (c.def.cardType == CardType.Base && !c.def.isOutpost)
            val -= 10f;

        // Hand/discard scrapping cards gain 2 per basic card owned.
        if (c.def.HasPlayAbility(typeof(ScrapHandDiscardAbility)) || c.def.HasActionAbility(typeof(ScrapHandDiscardAbility)))
            val += ai.GetCount("Basic") * 2f;

        Debug.Log("Considering " + c.def.name + " total="+val);

        return val;

    }

    public override GameCard TryAcquire(int trade)
    {
        GameState gs = ai.game;
    
        Debug.Log ("TryAcquire() trade="+trade);
    
        List<GameCard> considers = AiLib.BuildConsiders(gs, 0, trade,true);
        
        // No affordable candidates means no purchase, and SetupCounts is skipped.
        if (considers.Count == 0)
            return null;
    
        // Runs before rating so the counts BuyCardRating reads through GetCount are current for
        // this choice.
        ai.SetupCounts();

        List<GameCard> res = GameAI.Consider(trade, considers,BuyCardRating);
        if (res.Count > 0)
        {
            // Ascending sort by SortTradeCost, so the cheapest result is returned and an Explorer
            // only if nothing else remains.
            res.Sort(delegate(GameCard x,GameCard y) {
                return SortTradeCost(x).CompareTo(SortTradeCost(y));
            });
            return res[0];
        }
    
        return null;
    }

    public override bool TrySpendCombat()
    {
        // Uses the shared combat logic with a threshold of 10.
        return base.TrySpendCombat(10);
    }
    
    public override GameCard TryScrapTradeRow(GameContext ctx)
    {
        
        List<GameCard> list = ai.game.CenterRowCardList;
        
        // Three ratings in order for ConsiderTies: trade cost, how many cards of that faction the
        // opponent has (the "opp:" count), and 1000 minus this AI's own count of that faction.
        GameCardRatingDelegate[] funcs = new GameCardRatingDelegate[3];
        funcs[0] = delegate(GameCard gc) {
            return gc.def.tradeCost;
        };
        funcs[1] = delegate(GameCard gc) {
            return ai.GetCount("opp:"+gc.def.faction);
        };
        funcs[2] = delegate(GameCard gc) {
            return 1000-ai.GetCount(gc.def.faction);
        };
        
        return GameCardConsiderRec.ConsiderTies(list, funcs);

    }
}
