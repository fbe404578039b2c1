/*
 * Plays clip once on a separate GameObject kept across scene loads, so the sound outlives this
 * object and scene changes; that object destroys itself once playback ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro {
    public class QualeniaSound : MonoBehaviour {
        public AudioClip                clip;
        public AudioMixerGroup          outputGroup;
        [Range(0, 1)]
        public float                    volume = 1;

        /// <summary>
        /// Waits the clip's length, then each frame until the source stops, before destroying the
        /// object running the coroutine.
        /// </summary>
        private IEnumerator BeginPlay(AudioSource source) {
            source.Play();

            yield return new WaitForSeconds(source.clip.length);  
            while (source.isPlaying) {
                yield return null;
            }
            Destroy(gameObject);
        }

        public virtual void Play() {
            var go = new GameObject(clip.name);
            DontDestroyOnLoad(go);

            // The coroutine runs on the new object's own QualeniaSound, so it lives exactly as
            // long as that sound.
            var sound = go.AddComponent<QualeniaSound>();
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.outputAudioMixerGroup = outputGroup;
            // Only the AudioSource gets clip, output group and volume; the new QualeniaSound's own
            // fields stay at their defaults.
            source.volume = volume;

            sound.StartCoroutine(sound.BeginPlay(source));
        }
    }
}
