/*
 * Lets a scene object play its clip as the music override.
 */
using UnityEngine;

public class MusicHelper : MonoBehaviour
{
	public AudioClip clip;
  public float volume = 1f;

  public void Play()
  {
    com.belvaro.MusicManager.Instance.PlayOverride(clip, volume);
  }
}
