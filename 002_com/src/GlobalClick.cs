/*
 * Exposes single engine calls for audio, logging, quitting and activation as instance methods on a
 * ScriptableObject asset.
 */
using UnityEngine;


public class GlobalClick : ScriptableObject {
    public void PlayClip(AudioClip clip) {
        // Needs a camera tagged MainCamera; the clip plays from a temporary source at its
        // position.
        AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
    }

    public void DebugLog(string msg) {
        Debug.Log(msg);
    }

	public void EnableScript(MonoBehaviour script) {
		script.enabled = true;
	}

    public void QuitApplication() {
        Application.Quit();
    }

	public void EnableObject(GameObject o) {
		o.SetActive(true);
	}

	public void DisableObject(GameObject o) {
		o.SetActive(false);
	}
}
