/*
 * Loads the saved volume on Start, with a default of 1, and saves each slider change right away.
 * Without a slider, the component destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeScript : MonoBehaviour {
	public Slider volumeSlider;
	public string prefKey = "AudioListener.volume";

	public void Start() {
		AudioListener.volume = PlayerPrefs.GetFloat(prefKey, 1f);

		if(volumeSlider != null) {
			volumeSlider.value = AudioListener.volume;
		} else {
			Destroy(this.gameObject);
		}
	}

	public void OnVolumeSliderChange(float volume) {
		AudioListener.volume = volume;

		PlayerPrefs.SetFloat(prefKey, volume);
		PlayerPrefs.Save();
	}
}
