using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.Audio;

namespace com.belvaro
{

  [System.Serializable]
  public class MusicInfo
  {
    public string                   id;
    public AudioClip                clip;
    public float                    volume = 1f;
  }

  public class MusicManager : MonoBehaviour
  {
    public MusicInfo                intro;
    public MusicInfo[]              musicClips;
    public AudioSource              source;
    public AudioMixer               mixer;

    PrefBool                        mPaused = new PrefBool("musicmanager.paused", false, false);

    public static MusicManager Instance
    {
      get
      {
        // The scene is searched on every access, so the result is null when no MusicManager is
        // present.
        return FindObjectOfType<MusicManager>();
      }
    }

    public bool MusicOn
    {
      get
      {
        return musicSetting.Value;
      }
      set
      {
        musicSetting.Value = value;
        // In an AudioMixer, 0 dB is full level and -80 dB is effectively silent. "musicVolume"
        // must be an exposed mixer parameter.
        mixer.SetFloat("musicVolume", value ? 0 : -80);
      }
    }

    public bool SfxOn
    {
      get
      {
        return sfxSetting.Value;
      }
      set
      {
        sfxSetting.Value = value;
        mixer.SetFloat("sfxVolume", value ? 0 : -80);
      }
    }

    PrefBool musicSetting = new PrefBool(".musicToggle", false, true);
    PrefBool sfxSetting = new PrefBool(".sfxToggle", false, true);

    // Use this for initialization
    public void Start()
    {

      // Assigning through the setters pushes the stored settings into the mixer at startup.
      MusicOn = musicSetting.Value;
      SfxOn = sfxSetting.Value;

      if (intro != null)
      {
        StartCoroutine(PlayMusic(intro));
      }
      else if (musicClips.Length > 0)
      {
        PlayNext();
      }
    }


    public void PlayOverride(AudioClip clip)
    {
      PlayOverride(clip, 1);
    }

    public void PlayOverride(AudioClip inclip, float invol)
    {
      // When the override clip ends, playback moves on through PlayNext to the regular list. The
      // running track's wait stops first, so only the override's goes on to PlayNext; while paused
      // it is kept, as the override then changes nothing.
      if (!mPaused.Value)
        StopAllCoroutines();
      StartCoroutine(PlayMusic(new MusicInfo() { id = "override", clip = inclip, volume = invol }));

    }

    void PlayNext()
    {
      if (musicClips.Length == 1)
      {
        StartCoroutine(PlayMusic(musicClips[0]));
      }
      else if (musicClips.Length > 1)
      {
        // This is null when the playing clip is not in the list, for example after an override,
        // and then any track qualifies.
        var currentTrack = musicClips.FirstOrDefault(x => x.clip == source.clip);

        while (true)
        {
          // Unity's int Random.Range excludes the maximum. The loop draws until the track differs,
          // which needs at least two entries, and this branch guarantees that.
          var nextTrack = musicClips[Random.Range(0, musicClips.Length)];
          if (nextTrack != currentTrack)
          {
            StartCoroutine(PlayMusic(nextTrack));
            break;
          }
        }

      }
    }

    IEnumerator PlayMusic(MusicInfo music)
    {
      // music is paused before scene loads, don't change music until 
      // ...mPaused pref has been updated
      if (mPaused.Value)
        yield break;

      source.Stop();
      source.clip = music.clip;
      source.volume = music.volume;
      source.Play();
      if (music.clip != null)
      {
        // Waiting for the clip length first and then polling isPlaying covers pauses and timing
        // drift before the next track starts.
        yield return new WaitForSeconds(music.clip.length);
      }
      // A paused track has not ended, so the wait goes on until it is unpaused and ends.
      while (source.isPlaying || mPaused.Value) yield return null;
      // Each finished track starts the next, which keeps music continuous.
      PlayNext();
    }

    public void Pause()
    {
      source.Pause();
      // While this flag is set, new PlayMusic coroutines return without changing the clip.
      mPaused.Value = true;
    }

    public void UnPause()
    {
      mPaused.Value = false;
      source.UnPause();
    }
  }
}
