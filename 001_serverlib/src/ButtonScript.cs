using UnityEngine;

/// <summary>
/// A button on the board (such as a scroll arrow) that can be shown and hidden.
/// </summary>
public class ButtonScript : MonoBehaviour
{
   public bool Visible
   {
      get { return gameObject.activeSelf; }
      set { gameObject.SetActive(value); }
   }
}
