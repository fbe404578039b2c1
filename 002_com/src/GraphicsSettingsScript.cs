/*
 * Fills the toggle and quality scroller from the current screen and quality settings on Start, and
 * applies the chosen quality level when Apply is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSettingsScript : MonoBehaviour {
	public Toggle fullScreenToggle;
	public SelectScrollBox resolutionScroller;
	public SelectScrollBox qualityScroller;

	public void Start () {
		fullScreenToggle.isOn = Screen.fullScreen;

		foreach(string qualityName in QualitySettings.names) {
			qualityScroller.AddItem(qualityName);
		}

		qualityScroller.SelectItem(QualitySettings.GetQualityLevel(), true);
	}
	
	public void Apply () {
		// Passing true applies the expensive quality changes along with the level.
		QualitySettings.SetQualityLevel(qualityScroller.SelectedIndex, true);
	}
}
