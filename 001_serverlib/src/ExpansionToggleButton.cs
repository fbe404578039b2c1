/*
 * A toggle button that also carries image and label references for its off and on looks.
 */
using UnityEngine;

public class ExpansionToggleButton : GuiToggleButton {

  public GuiImage offImage;
  public GuiLabel offLabel;
  public GuiImage onImage;
  public GuiLabel onLabel;
}
