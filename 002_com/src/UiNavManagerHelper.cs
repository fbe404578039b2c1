/*
 * Drives scene changes for the UI nav manager and stays alive across scene loads.
 * LoadLevelCoroutine turns input off and waits for a fade-out to finish. It then loads either the
 * target scene alone or the backdrop scene with the target added to it, and starts a fade-in that
 * survives the load. LoadScreenCoroutine loads a screen scene additively while it fades out and
 * destroys the previous top screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UiNavManagerHelper : MonoBehaviour {
	public UiNavManager navManager;

	void Start() {
		// Keeps this object across Application.LoadLevel, so the coroutine that starts the load
		// keeps running.
		DontDestroyOnLoad(this);
	}
	
	void DisableEvents() {
		var ev = FindObjectOfType<EventSystem>();

		// Requires an EventSystem in the scene; clicks are ignored while it is disabled.
		ev.enabled = false;
	}
	
	void EnableEvents() {
		var ev = FindObjectOfType<EventSystem>();
		
		ev.enabled = true;
	}
	
	public IEnumerator LoadLevelCoroutine(string newname) {
		bool isstandalone = navManager.IsStandalone(newname);

        DisableEvents();

		var fadeout = Instantiate(navManager.fadeOutPrefab).GetComponent<IScreenFader>();
		fadeout.StartFader();

		// Polls once per frame until the fader reports that its fade-out is done.
		while (!fadeout.IsFadedOut)
			yield return 0;

		var fadein = Instantiate(navManager.fadeInPrefab).GetComponent<IScreenFader>();
		// Created before the load and kept across it, so the fade-in can play over the newly
		// loaded scene.
		DontDestroyOnLoad((fadein as MonoBehaviour).gameObject);

		Application.LoadLevel(isstandalone ? newname : navManager.backdropLevel);

		// backdropLoaded records whether the backdrop scene lies under the new one.
		if (isstandalone) {
			navManager.backdropLoaded = false;
		} else {
			navManager.backdropLoaded = true;

			Application.LoadLevelAdditive(newname);
		}

		fadein.StartFader();
	}
	
	public IEnumerator LoadScreenCoroutine(UiScreen oldTopScreen, string newname) {

		var load = Application.LoadLevelAdditiveAsync(newname);

		if (oldTopScreen != null) {
			oldTopScreen.rootGroup.interactable = false;
			// The old screen still catches raycasts but cannot be used, so clicks during the fade
			// do not reach what is behind it.
			oldTopScreen.rootGroup.blocksRaycasts = true;

			var tween = DOTween.To(() => oldTopScreen.rootGroup.alpha, x => oldTopScreen.rootGroup.alpha = x, 0f, navManager.fadeOutTime);
			yield return tween.WaitForCompletion();

			Destroy(oldTopScreen.gameObject);
		}

		// The load already ran during the fade; this waits only for whatever remains.
		if (!load.isDone) yield return load;
	}
}
