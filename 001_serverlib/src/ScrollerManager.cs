using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays out a row of cards (a hand, the played ships, the bases) on its places. With more cards
/// than places it shows a window of them, scrolled to keep a card visible; the rest wait on the
/// last place. A card of the row that has no object yet (after the board was rebuilt) gets one.
/// </summary>
public class ScrollerManager : MonoBehaviour
{
   public AppUi ui;
   public float AnimTime = 0.3f;
   public float DelayTime = 0.05f;

   List<SaveTransform> mLocs = new List<SaveTransform>();
   List<GameCard> mCards = new List<GameCard>();
   int mScroll;

   public void AddLoc(SaveTransform loc)
   {
      mLocs.Add(loc);
   }

   /// <summary>
   /// The list is kept, not copied, so later changes of the row show at the next Refresh.
   /// </summary>
   public void SetCards(List<GameCard> cards)
   {
      mCards = cards;
      mScroll = 0;
      Refresh();
   }

   public void ScrollVisible(GameCard gc)
   {
      int idx = mCards.IndexOf(gc);
      if(idx >= 0)
      {
         if(idx < mScroll)
            mScroll = idx;
         else if(idx >= mScroll + mLocs.Count)
            mScroll = idx - mLocs.Count + 1;
      }
      Refresh();
   }

   public void Refresh()
   {
      if(mLocs.Count == 0 || ui == null)
         return;
      mScroll = Mathf.Max(0, Mathf.Min(mScroll, mCards.Count - mLocs.Count));
      ui.BeginAnim(DelayTime);
      for(int i = 0; i < mCards.Count; ++i)
      {
         int slot = Mathf.Max(0, Mathf.Min(i - mScroll, mLocs.Count - 1));
         if(mCards[i].gameObject == null)
            ui.CreateCard(mCards[i], mLocs[slot]);
         mLocs[slot].TweenTo(mCards[i], AnimTime);
      }
      ui.CommitAnim();
   }
}
