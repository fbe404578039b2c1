using UnityEngine;

/// <summary>
/// A state of the board's input. AppUi keeps a stack of them: the top one gets the frame's update,
/// the OnGUI drawing and the clicks on cards and portraits; the defaults ignore everything.
/// </summary>
public class InputHandler {
  public virtual void OnPush() {
  }

  public virtual void OnPop() {
  }

  public virtual void OnSuspend() {
  }

  public virtual void OnResume() {
  }

  public virtual void Update() {
  }

  public virtual void OnGui() {
  }

  public virtual bool AllowOnlineUpdate() {
    return false;
  }

  public virtual bool HasNextGame() {
    return false;
  }

  public virtual bool HasPlayAll() {
    return false;
  }

  public virtual bool CardClicked(CardScript cs) {
    return false;
  }

  public virtual bool CardDoubleClicked(GameCard gc) {
    return false;
  }

  public virtual void CardRightClicked(GameCard gc) {
  }

  public virtual void PlayerClicked(GamePlayer pl) {
  }

  public virtual bool IsDraggable(GameCard gc) {
    return false;
  }

  public virtual bool CardDragging(CardScript cs, out SaveTransform cardpos) {
    cardpos = cs.DestLoc;
    return false;
  }

  public virtual bool CardDragged(CardScript cs, Vector2 mouseDiff) {
    return false;
  }

  public virtual CardTintStyle CardTint(CardScript cs) {
    return CardTintStyle.None;
  }

  public virtual bool ZoomTint(CardScript cs) {
    return false;
  }
}
