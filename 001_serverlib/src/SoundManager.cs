using UnityEngine;

/// <summary>
/// The board's and menus' sounds, played by name. There is no audio output here, so each sound
/// is logged.
/// </summary>
public class SoundManager : MonoBehaviour
{
	AudioClip mNarration;

	public static SoundManager Find()
	{
		var sm = FindObjectOfType<SoundManager>();
		if (sm == null)
			sm = new GameObject("SoundManager").AddComponent<SoundManager>();
		return sm;
	}

	public static void Play(string name)
	{
		Debug.Log("[sound] " + name);
	}

	public void PlayNarratorAudio(AudioClip clip)
	{
		mNarration = clip;
		Debug.Log("[narration] " + clip.name);
	}

	public void StopNarratorAudio()
	{
		if (mNarration != null)
			Debug.Log("[narration stopped] " + mNarration.name);
		mNarration = null;
	}
}
