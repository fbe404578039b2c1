/*
 * A card tile in gambit selection. SetCard stores the name, level and target, loads the hi-res
 * texture (the grayscale variant when count is zero or less, or when the card is unavailable) and
 * shows the highlight if the card is already selected. ToggleGambit forwards to selectGambitScript
 * and refreshes the highlight.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class GambitCard : GuiElement {
  int mAwardedLevel;
  GameObject target;
  public GuiImage EnabledTexture;
  public GuiLabel cardName;
  public GuiImage highlightTexture;
  string mCardName;

  public SelectGambitScript selectGambitScript;

  void ZoomCard() {
    GameObject.Find("ZoomedCard").GetComponent<SelectGambitZoomedCard>().SetCardAndZoom(this, mAwardedLevel);
  }
     
  public void SetCard(GameObject target, string cardName, int count, int awardedLevel, bool isAvailable) {
    mCardName = cardName;
    this.name = cardName;
    mAwardedLevel = awardedLevel;
    this.target = target;
    this.cardName.text = cardName;

    // For a card "Foo" this loads "hires/foo_grayscale" under the key "Foo_grayscale"; the
    // lowercase name forms the path and the original name forms the key.
    if (count <= 0 || !isAvailable) {
      TextureLoader.Instance.LoadTextureAsync("hires/" + cardName.ToLower() + "_grayscale", cardName + "_grayscale", (Texture2D tex2D) => EnabledTexture.texture = tex2D);
    }
    else {
      TextureLoader.Instance.LoadTextureAsync("hires/" + cardName.ToLower(), cardName, (Texture2D tex2D) => EnabledTexture.texture = tex2D);
    }

    highlightTexture.enabled = selectGambitScript.IsGambitSelected(cardName);
  }

  public void ToggleGambit() {
    // The highlight is re-read from selectGambitScript after AddGambit rather than flipped here,
    // so it follows that script's state.
    selectGambitScript.AddGambit(mCardName);
    highlightTexture.enabled = selectGambitScript.IsGambitSelected(mCardName);
  }
}
