using UnityEngine;

/// <summary>
/// A gambit shown large, with the mission that won it; Close hides it.
/// </summary>
public class SelectGambitZoomedCard : MonoBehaviour
{
	public GuiImage image;
	public GuiLabel label;
	public GameObject panel;

	public void SetCardAndZoom(GambitCard card, int awardedLevel)
	{
		image.texture = card.EnabledTexture.texture;
		label.text = awardedLevel > 0 ? string.Format("{0} (won in mission {1})", card.name, awardedLevel) : card.name;
		panel.SetActive(true);
	}

	void Close()
	{
		panel.SetActive(false);
	}
}
