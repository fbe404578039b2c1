/*
 * Plays an audio clip as an animation step: CreateAnim wraps PlaySound in a DelegateAnim.
 * PlaySound creates a temporary GameObject with an AudioSource, starts the clip, and adds a
 * QualeniaSoundAnim to that object whose coroutine destroys the object after playback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class QualeniaSoundAnim : QualeniaAnim {
    public AudioClip                clip;
    public AudioMixerGroup          mixer;
    [Range(0, 1)]
    public float                    volume = 1;

    /// <summary>
    /// Waits the clip's length, then each frame until the source stops, so slower playback from a
    /// lowered pitch still finishes. It destroys its own object, which is the temporary one when
    /// PlaySound started it.
    /// </summary>
    public IEnumerator DestroyOnDone(AudioSource src) {
        yield return new WaitForSeconds(src.clip.length);  
        while (src.isPlaying) {
            yield return 0;
        }
        Destroy(this.gameObject);
    }

    public static void PlaySound(AudioClip playclip, float playvol = 1, AudioMixerGroup mixer = null, float? pitch = null) {
        var go = new GameObject("PlaySound:" + playclip.name);
        var source = go.AddComponent<AudioSource>();
        source.clip = playclip;
        // A spatialBlend of 0 makes the sound fully 2D, regardless of where the temporary object
        // sits.
        source.spatialBlend = 0;
        source.volume = playvol;
        source.outputAudioMixerGroup = mixer;
        // pitch keeps the AudioSource default unless one is given; CreateAnim never passes one.
        if (pitch != null) {
            source.pitch = pitch.Value;
        }
        source.Play();
        var pr = go.AddComponent<QualeniaSoundAnim>();
        pr.StartCoroutine(pr.DestroyOnDone(source));
    }
    public override IQualeniaAnim CreateAnim() {
        return new DelegateAnim(() => {
            PlaySound(playclip: this.clip, playvol: this.volume, mixer: this.mixer);
        }, "Play sound " + this.clip.name);
    }
}
