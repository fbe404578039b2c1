/*
 * End-of-game panel: it loads the won card's hi-res texture asynchronously into wonCard and labels
 * the reward, and Ok returns to the main menu through the scene's AppUi.
 */
using UnityEngine;

public class EndGameScreen : MonoBehaviour {

  public GuiImage wonCard;
  public GuiLabel rewardsLabel;

  public void SetWonCard(string cardName, int count) {
    TextureLoader.Instance.LoadTextureAsync("hires/" + cardName.ToLower(), cardName, (Texture2D tex2D) => wonCard.texture = tex2D);
    rewardsLabel.text = "Earned " + cardName;
    Debug.LogError("hires/" + cardName);
  } 

  void Ok() {
    FindObjectOfType<AppUi>().BackToMainMenu();
  }

}
