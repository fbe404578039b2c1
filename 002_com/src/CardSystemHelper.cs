/*
 * Gives scene events simple entry points into the card system. CreateCard spawns a card from
 * cardPrefab into a named location. MoveCards queues, on the card system's animController, a step
 * that moves every card from one named location to another. SetTarget stores a GameObject in
 * inputTarget.
 */
using UnityEngine;

public class CardSystemHelper : MonoBehaviour {
    public GameObject       cardPrefab;
    public QualeniaCardSystem    cardSystem;
    public GameObject       inputTarget;
    public SeqAnim.Mode     moveCardsMode;
    public float            moveCardsTiming;

    public void SetTarget(GameObject target) {
        inputTarget = target;
    }

    public void CreateCard(string location) {
        var c = Instantiate(cardPrefab);
        cardSystem.AddCard(c, location);
    }

    public void MoveCards(string srcloc, string dest) {
        // The source scroller is looked up and its elements copied inside the lambda, so the cards
        // moved are those in srcloc when the lambda runs, not when MoveCards is called. The copied
        // List gives the loop a fixed snapshot. The string after the lambda labels the queued
        // step.
        cardSystem.animController.Add(new SpawnAnim(() => {
            var srcscroller = cardSystem.GetScroller(srcloc);
            var cards = new System.Collections.Generic.List<GameObject>(srcscroller.elements);
            var movecards = new MoveCardAnim();
            movecards.delay = this.moveCardsTiming;
            foreach (var c in cards) {
                // Passing -1 as the index appends each card, as AddCard does, so the order of the
                // source list is kept.
                movecards.AddMove(c, cardSystem.GetScroller(dest), -1, this.cardSystem);
            }
            return movecards;
        }, 
        "Move Cards " + srcloc + " to " + dest));
    }
}
