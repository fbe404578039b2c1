/*
 * Asks the player to discard or scrap a number of cards. Selection, tinting and the confirm box
 * come from SelectCardInputHandler2, with a filter limiting choices to the current player's hand,
 * or to a single tutorial card. Confirming discards or scraps each selected card and then pops the
 * handler and the player's effect. Cards may also be dragged onto the discard drop zone one at a
 * time, counting down to zero.
 */
using UnityEngine;
using Game;
using System;

public class DiscardCardInputHandler : SelectCardInputHandler2 {
  bool mScrap;
  GamePlayer mPlayer;

  /// Kludge to allow tutorial to show specific card when discarding
  public static GameCard TutorialValidCard;
  /// <summary>
  /// Both tutorial statics are read by the next constructor and reset to null, so each one affects
  /// a single handler only.
  /// </summary>
  public static string TutorialMessage = null;
  string mOverrideMsg;
  GameCard mOverrideCard;
  
  public DiscardCardInputHandler(AppUi aui, GamePlayer pl, int count, bool scrap) : base(aui) {
    mPlayer = pl;
    mScrap = scrap;
    if (TutorialMessage!=null) {
      mOverrideMsg = TutorialMessage;
      TutorialMessage = null;
    }
    if (TutorialValidCard!=null) {
      mOverrideCard = TutorialValidCard;
      TutorialValidCard = null;
    }
    PreInput = new SelectCardPreInput(null,
      calc_title(scrap,count),
      count, gc => valid_card(gc));
    // MinCount is capped at hand size: asked to discard 2 with 1 card in hand gives MinCount 1, so
    // the confirm button can appear with a single selection.
    PreInput.MinCount = Math.Min(count,ui.game.currentPlayer.hand.Count);
    PreInput.action = scrap ? "Scrap" : "Discard";
    Preselect();
  }

  bool valid_card(GameCard gc) {
    if (mOverrideCard!=null) {
      return gc == mOverrideCard;
    } else {
      // Without a tutorial card, only cards in the current player's hand qualify.
      return gc.owner == ui.game.currentPlayer && gc.loc == CardLoc.Hand;
    }
  }

  /// <summary>
  /// The zoomed view is tinted only while a tutorial card is set.
  /// </summary>
  public override bool ZoomTint(CardScript cs) {
    if (mOverrideCard!=null) {
      return valid_card(cs.card);
    } else {
      return false;
    }
  }

  string calc_title(bool scrap, int count) {
    if (mOverrideMsg!=null) {
      return mOverrideMsg;
    } else {
      // For example, count 1 gives "Discard a card" and count 3 with scrap gives "Scrap 3 cards".
      return (scrap ? "Scrap " : "Discard ")
        + (count == 1 ? "a card" : count.ToString() + " cards");
    }
  }

  protected override void CompleteSelect() {
    ui.Unzoom();
    foreach(var c in mSelectedCards) {
      if (mScrap) ui.game.ScrapCard(c);
      else ui.game.DiscardCard(c);
    }
    ui.PopInputHandler();
    ui.game.PopEffect(mPlayer);
    ui.OnInput();
  }

  /// <summary>
  /// Scrapping never allows dragging; dragging applies only to discards.
  /// </summary>
  public override bool IsDraggable(GameCard gc) {
    if (mScrap) return false;
    return valid_card(gc);
  }

  public override bool CardDragging(CardScript cs, out SaveTransform cardpos) {
    if (ui.MouseZone() == "DiscardDropZone") {
      cardpos = ui.GetDiscardTopTransform(mPlayer);
      return true;
    } else {
      return base.CardDragging(cs, out cardpos);
    }
  }

  /// <summary>
  /// Dropping on the discard zone discards this card at once, clears any pending selection, lowers
  /// both counts and retitles the box. At zero it pops the handler and effect just as
  /// CompleteSelect does.
  /// </summary>
  public override bool CardDragged(CardScript cs, Vector2 mouseDiff) {
    if (ui.MouseZone() == "DiscardDropZone") {
      ui.game.DiscardCard(cs.card);
      mSelectedCards.Clear();
      PreInput.MinCount--;
      PreInput.Count--;
      PreInput.Message = calc_title(mScrap,PreInput.Count);
      if (PreInput.Count == 0) {
        ui.PopInputHandler();
        ui.game.PopEffect(mPlayer);
      }
      return true;
    } else {
      return false;
    }
  }

} // class DiscardCardInputHandler
