/*
 * A selection handler that, on confirm, unzooms, pops itself and passes itself to the completion
 * callback, where the caller reads SelectedCards.
 */
using UnityEngine;
using System;

public class SelectCardInputHandler3 : SelectCardInputHandler2
{
  private SelectCardPreInput mInp;

  private Action<SelectCardInputHandler3> OnComplete;

  public SelectCardInputHandler3(AppUi aui, SelectCardPreInput inp, Action<SelectCardInputHandler3> completed) : base(aui, inp)
  {
    OnComplete = completed;
  }

  protected override void CompleteSelect()
  {
    ui.Unzoom();
    ui.PopInputHandler();
    OnComplete(this);
  }
}
