/*
 * Shows itself only while the zoomed card can step by delta, and performs that step on Scroll.
 */
using UnityEngine;

public class ZoomScrollButton : MonoBehaviour {
	public int delta = 1;

	public ZoomCardScript Zoomer {
		get {
			// Looked up on every access from the card system's current input mode.
			return FindObjectOfType<QualeniaCardSystem>().CurrentInputMode as ZoomCardScript;
		}
	}

	public void TargetChanged() {
		gameObject.SetActive(Zoomer.CanScroll(delta));
	}

	public void Scroll() {
		Zoomer.ScrollCard(delta);
	}
}
