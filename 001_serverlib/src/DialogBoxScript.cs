/*
 * Holds yes/no buttons and a label for a dialog, shown or hidden by switching its GameObject
 * active.
 */
using UnityEngine;

public class DialogBoxScript : MonoBehaviour {

  public GuiButton yesBtn;
  public GuiButton noBtn;
  public GuiLabel label;

  public delegate void Handler();

  public void Show() {
    gameObject.SetActive(true);
  }

  public void Hide() {
    gameObject.SetActive(false);
  }
}
