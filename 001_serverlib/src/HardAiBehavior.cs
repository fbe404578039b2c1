/*
 * AI that settles once on either a control or an aggro ranking behaviour and forwards every hook
 * to it. The choice is made on first access to InnerBehavior, so it depends on the trade row at
 * that moment. Each candidate's BuyCardRating is summed over the trade row, and the higher total
 * wins. Card play also passes through the scripted AI from ai/ai_logic, with the inner behaviour's
 * TryPlayCard as the fallback delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StarRealms.ScriptedAi;    

public class HardAiBehavior: AiBehavior
{
    /// <summary>
    /// Null until InnerBehavior is first read; afterwards the choice never changes for this
    /// instance.
    /// </summary>
    private AiBehavior innerBehaviour;
    
    private ScriptedAi mScript = null;
    
    private ScriptedAi Script
    {
        get
        {
            if (mScript == null)
            {
                mScript = new ScriptedAi();
                TextAsset ta = UnityEngine.Resources.Load("ai/ai_logic") as TextAsset;
                mScript.LoadFromXml(ta.text);
            }
            return mScript;
        }
    }    
        
    public AiBehavior InnerBehavior
    {
        get
        {
            if (innerBehaviour == null)
            {
                Debug.Log("========= Computing Initial AI =================");
                // Counts are set up before either candidate rates cards.
                ai.SetupCounts();
                
                RankingAiBehavior control = new ControlAiBehavior();
                // Each candidate gets this instance's ai so its ratings read the same game and
                // counts.
                control.ai = ai;
                float controlrank = TotalRank(control);
                
                RankingAiBehavior aggro = new AggroAiBehavior();
                aggro.ai = ai;
                float aggrorank = TotalRank(aggro);
                
                Debug.Log("Control="+controlrank + " aggro="+aggrorank);
                
                // Ties go to aggro, e.g. 120 against 120, or an empty trade row where both sums
                // are 0.
                if (controlrank > aggrorank)
                {
                    Debug.Log("==== Selecting Control ====");
                    innerBehaviour = control;
                }
                else 
                {
                    Debug.Log("==== Selecting Aggro ====");
                    innerBehaviour = aggro;
                }

            }
            return innerBehaviour;
        }
    }
    
    private float TotalRank(RankingAiBehavior b)
    {
        float sum = 0;
        foreach (GameCard c in ai.game.CenterRowCardList)
        {
            float f = b.BuyCardRating(c);
            sum += f;

                // Logs each individual card rating for both candidates.
                Debug.Log(b.GetType().Name + " rating for " + c.def.name + " = "+f);
        }
        return sum;
    }
    
    /// <summary>
    /// Whichever forwarded member is called first triggers the control/aggro selection.
    /// </summary>
    public override IEnumerator StartTurnCoroutine() {
        return InnerBehavior.StartTurnCoroutine();
    }
    public override GameCard AcquireShipToTop(GameContext ctx, int maxcost) {
        return InnerBehavior.AcquireShipToTop(ctx, maxcost);
    }
    public override bool TryPlayCard()
    {
        // The closure reads InnerBehavior only when invoked, so selection can happen from inside
        // the script run.
        ScriptedAiContext ctx = new ScriptedAiContext(ai, delegate() {
            return InnerBehavior.TryPlayCard();
        });
        return Script.TryPlayCard(ctx);
    }
    public override bool OverrideEndTurn() {
        return InnerBehavior.OverrideEndTurn();
    }
    public override void EndTurn() {
        InnerBehavior.EndTurn();
    }
    public override GameCard ChooseDiscardFromHand() {
        return InnerBehavior.ChooseDiscardFromHand();
    }
    public override GameCard ChooseScrapFromHand(GameContext ctx) {
        return InnerBehavior.ChooseScrapFromHand(ctx);
    }
    public override GameCard TryScrapRedraw(GameContext ctx, List<GameCard> cards, int count) {
        return InnerBehavior.TryScrapRedraw(ctx,cards,count);
    }

    public override GameCard TryAcquire(int trade) {
        return InnerBehavior.TryAcquire(trade);
    }
    public override ChoiceItem SelectChoice(ChoiceItem[] choices, GameContext ctx) {
        return InnerBehavior.SelectChoice(choices, ctx);
    }
    public override GameCard TryScrapHandDiscard(GamePlayer pl) {
        return InnerBehavior.TryScrapHandDiscard(pl);
    }
    
    public override GameCard TryScrapTradeRow(GameContext ctx) {
        return InnerBehavior.TryScrapTradeRow(ctx);
    }
    public override GameCard TryRecycleCard(GameContext ctx,int count) {
        return InnerBehavior.TryRecycleCard(ctx,count);
    }

    public override CardAbility SubstituteCardAbility(GameCard gc, CardAbility ab) {
        return InnerBehavior.SubstituteCardAbility(gc, ab);
    }


    
    /// <summary>
    /// Both TrySpendCombat overloads forward separately, so neither falls back to this class's
    /// inherited logic.
    /// </summary>
    public override bool TrySpendCombat(int attackThreshold) {
        return InnerBehavior.TrySpendCombat(attackThreshold);
    }
    

    public override bool TrySpendCombat()
    {
        return InnerBehavior.TrySpendCombat();
    }
    
    public override GameCard AcquireCardForFree(GameContext ctx, int maxcost) {
        return InnerBehavior.AcquireCardForFree(ctx,maxcost);
    }

    public override GameCard SalvageCard(GameContext ctx) {
        return InnerBehavior.SalvageCard(ctx);
    }



        
}
