using UnityEngine;

public class FlashingGuiElementScript : MonoBehaviour
{

  private void Update()
  {
    float target = Mathf.PingPong(Time.time, flashTime);
    this.target.GuiColor = Color.Lerp(color1, color2, target);
  }


  public GuiElement target;
  public Color color1 = Color.white;
  public Color color2 = Color.blue;
  public float flashTime = 1f;
}
