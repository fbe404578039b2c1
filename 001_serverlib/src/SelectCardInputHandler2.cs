/*
 * A generic card-selection input handler driven by SelectCardPreInput. Its Filter decides which
 * cards are selectable, Count caps the selection, MinCount sets how many are required, and Message
 * and action label the box. Clicks toggle selection, tints mark selected versus selectable cards,
 * and OnGui draws the box with cancel and confirm buttons. The overridable CompleteSelect hands
 * the list to ui.SelectCards.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectCardInputHandler2 : CardInputHandler {
  protected List<GameCard> mSelectedCards = new List<GameCard>();
  SelectCardPreInput mInp;

  public SelectCardInputHandler2(AppUi aui, SelectCardPreInput inp) : base(aui) {
    mInp = inp;
    Preselect();
  }

  /// <summary>
  /// This constructor leaves PreInput null; the caller must set it before any tint, click or GUI
  /// call, since all of them read mInp.
  /// </summary>
  public SelectCardInputHandler2(AppUi aui) : base(aui) {
  }

  protected void Preselect() {
  }

  /// <summary>
  /// Returns the live list that selection edits.
  /// </summary>
  public List<GameCard> SelectedCards { get { return mSelectedCards; } }

  public SelectCardPreInput PreInput {
    get { return mInp; }
    set { mInp = value; }
  }

  public override bool ZoomTint(CardScript cs) {
    if (mInp.ZoomTint)
      return (mInp.Filter(cs.card) || mSelectedCards.Contains(cs.card));
    else
      return false;
  }

  public override CardTintStyle CardTint(CardScript cs) {
    if (mSelectedCards.Contains(cs.card))
      return CardTintStyle.Selected;
    else if (mInp.Filter(cs.card))
      return CardTintStyle.Selectable;
    else 
      return CardTintStyle.None;
  }

  /// <summary>
  /// Clicking a selected card deselects it. At the cap the oldest is dropped: with Count 2 and A, B
  /// selected, clicking C leaves B, C.
  /// </summary>
  public void SelectCard(GameCard card) {
    if (mSelectedCards.Contains(card)) {
      mSelectedCards.Remove(card);
    } else {
      if (mSelectedCards.Count == mInp.Count) {
        // first one selected will be removed from selection
        mSelectedCards.RemoveAt(0);
      }
      mSelectedCards.Add(card);
    }
  }

  public override bool CardClicked(CardScript cs) {
    // When not zoomed, a discard-pile click selects directly only if the card passes the filter
    // and is that pile's only card; otherwise the pile is zoomed. Deck clicks zoom the deck.
    if (!ui.IsZoomed && cs.card.loc == CardLoc.Discard) {
      if (mInp.Filter(cs.card) && cs.card.owner.discard.Count == 1) {
        SelectCard(cs.card);
        return true;
      } else {
        ui.ZoomDiscard(cs.card.owner);
        return true;
      }
    } else if (!ui.IsZoomed && cs.card.loc == CardLoc.Deck) {
      ui.ZoomDeck(cs.card.owner);
      return true;
    } else {
      // When zoomed, or for cards elsewhere, a click selects any card that passes the filter.
      if (mInp.Filter(cs.card)) {
        SelectCard(cs.card);
        return true;
      }
    }
    return base.CardClicked(cs);
  }

  public override bool CardDoubleClicked(GameCard gc) {
    CardScript cs = CardScript.Get(gc);
    if (cs != null)
      return CardClicked(cs);
    return false;
  }

  protected virtual void CompleteSelect() {
    Debug.Log("SelectCardInputHandler2.CompleteSelect() count=" + mSelectedCards.Count);
    ui.Unzoom();
    ui.SelectCards(mSelectedCards);
  }

  public override void OnGui() {
    Rect area = GuiSetup.CenterRect(600,300);
    // The box sits at y 300 when selecting from hand and at y 400 otherwise.
    area.y = mInp.SelectFromHand ? 300 : 400;
    GUILayout.BeginArea(area);
    GUILayout.BeginVertical("box");

    // upper label
    GUIStyle lblstyle = new GUIStyle(GUI.skin.label);
    lblstyle.alignment = TextAnchor.MiddleCenter;
    GUILayout.Label(mInp.Message, lblstyle);

    // buttons
    GUILayout.BeginHorizontal();
    // Cancel is offered only when nothing is required, and its action runs on the next frame,
    // after this GUI pass.
    if (CanCancel && mInp.MinCount == 0
        && GUILayout.Button("Cancel")) {
      ui.StartCoroutine(AppUtils.OnNextFrame(() => {
        ui.CancelPlayCard(true);
        ui.PopInputHandler();
      }));
    }
    // With MinCount 0 and nothing selected, confirm shows SelectNoneText. With one selected it
    // names the card; with several it shows the count once MinCount is met. For example, MinCount
    // 2 with one selected shows no confirm.
    if (mInp.MinCount == 0 && mSelectedCards.Count == 0) {
      if (GUILayout.Button(SelectNoneText))
        CompleteSelect();
    } else if (mSelectedCards.Count == 1 && mInp.MinCount <= 1) {
      if (GUILayout.Button(mInp.action + " <color=lime>"
          + mSelectedCards[0].def.name + "</color>"))
        CompleteSelect();
    } else if (mSelectedCards.Count > 1 && mInp.MinCount <= mSelectedCards.Count) {
      if (GUILayout.Button(mInp.action + " <color=lime>"
          + mSelectedCards.Count + "</color>"))
        CompleteSelect();
    }
    GUILayout.EndHorizontal();

    GUILayout.EndVertical();
    GUILayout.EndArea();
  }

  /// <summary>
  /// Callers set this to hide the Cancel button.
  /// </summary>
  public bool CanCancel = true;
  public string SelectNoneText = "Do Not Use";
} // class SelectCardInputHandler2
