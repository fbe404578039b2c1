/*
 * A button that cycles through LabelList, showing the current label as its text and storing it in
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalleryFactionSelectionButton : GuiButton
{
  public List<string> LabelList = new List<string>(16);
  private int selectionIndex = 0;
  public string selection; 

  // Use this for initialization
  void Start()
  {
    // Start reads LabelList[0], so at least one label must be set before then.
    text = LabelList[0];
    selection = text;
  }

  public void AddLabel(string l)
  {
    LabelList.Add(l);
  }

  override protected void HandleButtonClick()
  {
    // Pre-increment then wrap: with 3 labels, clicks give indexes 1, 2, 0, and so on. The base
    // click runs only when a target is set.
    selection = LabelList[++selectionIndex % LabelList.Count];
    text = selection;
    if (target != null)
    {
      base.HandleButtonClick();
    }
  }
}
