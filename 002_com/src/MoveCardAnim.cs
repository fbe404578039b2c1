/*
 * Moves a batch of cards between scrollers, launching one card at a time every delay seconds. Each
 * launched card gets a sequential transition built from its explicit transitions or from its card
 * system's applicable ones; when that ends the card is inserted into its destination scroller and
 * reparented. Whenever the set of cards in flight changes, every other card in the involved
 * scrollers gets a fresh slide to its slot, using a per-scroller scroll time that a transition may
 * override. Moves must be added before Start, which fixes the scroller set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

public class MoveCardAnimItem
{
  public GameObject card;
  public QualeniaBaseScroller destScroller;
  public int destIdx;
  public QualeniaCardSystem system;
  public QualeniaScrollerTransition[] transitions;

  public IQualeniaAnim transitionAnim;

  /// <summary>
  /// Read from the card's current parent, so its value depends on when it is read.
  /// </summary>
  public QualeniaBaseScroller srcScroller {
    get {
      if (card.transform.parent == null) {
        throw new UnityException ("No parent for " + card.name);
      }
      return card.transform.parent.GetComponent<QualeniaBaseScroller> ();
    }
  }
}

public class MoveCardAnim : IQualeniaAnim
{
  public List<MoveCardAnimItem> moves = new List<MoveCardAnimItem> ();
  List<MoveCardAnimItem> moving = new List<MoveCardAnimItem> ();
  Dictionary<QualeniaBaseScroller, float> mScrollTimes = new Dictionary<QualeniaBaseScroller, float>();

  public float delay;

  List<TransformAnim> scrollerMoves = new List<TransformAnim> ();

  float mNextMoveTime;
  List<QualeniaBaseScroller> allScrollers;

  public void AddMove (GameObject card, QualeniaBaseScroller destScroller, int destIdx, QualeniaCardSystem system)
  {
    MoveCardAnimItem item = new MoveCardAnimItem () {
      card = card,
      destScroller = destScroller,
      destIdx = destIdx,
      system = system,
      transitions = null
    };
    moves.Add (item);
  }

  public void AddMove (GameObject card, QualeniaBaseScroller destScroller, int destIdx, QualeniaScrollerTransition[] transitions)
  {
    MoveCardAnimItem item = new MoveCardAnimItem () {
      card = card,
      destScroller = destScroller,
      destIdx = destIdx,
      system = null,
      transitions = transitions
    };
    moves.Add (item);
  }

  void UpdateScrollerMoves ()
  {
    // Rebuilds slides from each element's present pose, so slides in progress restart toward their
    // new slots.
    Dictionary<GameObject, TransformAnim> old = new Dictionary<GameObject, TransformAnim> ();
    foreach (var scroller in allScrollers) {
      for (int i = 0; i < scroller.elements.Count; ++i) {
        var el = scroller.elements [i];
        if (el != null) {
          // Requires the scroller to be in allScrollers, as Start fills mScrollTimes only for
          // those.
          float scrollTime = mScrollTimes[scroller];
          var loc = scroller.GetLoc (i);
          var anim = new TransformAnim (el, loc, scrollTime);
          anim.Start ();
          old [el] = anim;
        }
      }
    }

    // Strip out moving things
    foreach (var m in moving) {
      old.Remove (m.card);
    }
    foreach (var m in moves) {
      old.Remove (m.card);
    }
    scrollerMoves = old.Values.ToList ();
  }

  void AddMoving ()
  {
    if (moves.Count == 0) {
      return;
    }
    MoveCardAnimItem move = moves [0];
    moves.RemoveAt (0);

    // Taken before RemoveElement while the card still sits under its source scroller.
    QualeniaBaseScroller origScroller = move.srcScroller;
    origScroller.RemoveElement (move.card);

    SeqAnim anims = new SeqAnim (SeqAnim.Mode.Sequential);
    if (move.transitions != null) {
      foreach (var t in move.transitions) {
        t.Apply (move.card, anims);
        if (t.finalScrollTime > 0.0f) {
         mScrollTimes [move.destScroller] = t.finalScrollTime;
        }
      }
    }
    if (move.system != null) {
      // Only transitions passing IsApplicable run, in order, and the first one with endTransition
      // stops the scan; a later finalScrollTime overrides an earlier one for the destination for
      // the rest of this animation.
      foreach (var t in move.system.transitions) {
        if (t.IsApplicable (move.srcScroller, move.destScroller)) {
          t.Apply (move.card, anims);
          if (t.finalScrollTime > 0.0f) {
            mScrollTimes [move.destScroller] = t.finalScrollTime;
          }
          if (t.endTransition) {
            break;
          }
        }
      }
    }
    move.transitionAnim = anims;
    move.transitionAnim.Start ();

    moving.Add (move);
    // With delay 0.2 and three moves, cards launch at the first Tick, then about 0.2 and 0.4 s
    // later, at most one per Tick.
    mNextMoveTime = Time.time + delay;
  }

  public void Start ()
  {
    var allDests = moves.Select(m => m.destScroller);
    var allSrcs = moves.Select (m => m.srcScroller);
    allScrollers = allDests.Concat(allSrcs).Distinct().ToList();  
    foreach (var scroller in allScrollers) {
      mScrollTimes [scroller] = scroller.scrollTime;
    }

    // Lets the first card launch on the first Tick.
    mNextMoveTime = Time.time;
  }

  public void Tick ()
  {
    bool movingChanged = false;
    // Add next card if possible
    if (moves.Count > 0 && Time.time >= mNextMoveTime) {
      AddMoving ();
      movingChanged = true;
    }

    // Tick moving
    foreach (var m in moving) {
      m.transitionAnim.Tick ();
      if (m.transitionAnim.IsEnded) {
        m.transitionAnim.End ();
        // The slides here move the other cards, so the scroller's own refresh only snaps.
        m.destScroller.AddElement (m.card, m.destIdx, 0f);
        m.card.transform.parent = m.destScroller.transform;
      }
    }
    int arrived = moving.RemoveAll (m => m.transitionAnim.IsEnded);
    if (arrived > 0) {
      movingChanged = true;
    }

    // On a frame where cards launch or land, slides are rebuilt and started but not ticked until
    // the next frame.
    if (movingChanged) {
      // This will remove moving objects
      UpdateScrollerMoves ();
    }
    else {
      // Tick scroller moves
      foreach (var anim in scrollerMoves) {
        anim.Tick ();
        if (anim.IsEnded) {
          anim.End ();
        }
      }
      scrollerMoves.RemoveAll (a => a.IsEnded);
    }
  }

  public void End ()
  {
    foreach (var scroller in allScrollers) {
      scroller.PostRefresh();
    }
  }

  public void CreateDebug (GameObject o)
  {
    o.name = "MoveCardAnim n=" + moves.Count;
  }

  public bool IsEnded {
    get {
      // Ends only when no card is queued, flying or sliding.
      return moves.Count == 0 && moving.Count == 0 && scrollerMoves.Count == 0;
    }
  }

}
