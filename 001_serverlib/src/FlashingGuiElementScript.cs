/*
 * Each frame blends target's GuiColor between color1 and color2.
 */
using UnityEngine;

public class FlashingGuiElementScript : MonoBehaviour
{

  private void Update()
  {
    // With flashTime 1, PingPong goes 0 to 1 over one second and back, so the color swings from
    // color1 to color2 and back.
    target.GuiColor = Color.Lerp(color1, color2, Mathf.PingPong(Time.time, flashTime));
  }


  public GuiElement target;
  public Color color1 = Color.white;
  public Color color2 = Color.blue;
  public float flashTime = 1f;
}
