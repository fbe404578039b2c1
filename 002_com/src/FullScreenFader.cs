/*
 * Fades a full-screen image to or from black with DOTween after a delay. Filled images are faded
 * by their fill amount and all others by their color. StartFader picks the direction from
 * startMode. When a fade-out ends, OnDone fires and then finished is set, which IsFadedOut reports
 * to code that polls it. When a fade-in ends, OnDone fires and then the fader's own object is
 * destroyed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class FullScreenFader : MonoBehaviour, IScreenFader {
	public enum StartMode {
		FadeIn,
		FadeOut,
		None
	}

	public Image image;
	public StartMode startMode;
	public UnityEvent OnDone;
	public float delayTillFade = 0.5f;
	public float fadeTime = 0.5f;
	/// <summary>
	/// Set only at the end of FadeOut; FadeIn never sets it.
	/// </summary>
	public bool finished = false;

	/// <summary>
	/// None starts nothing, so IsFadedOut stays false unless FadeOut is called directly.
	/// </summary>
	public void StartFader() {
		if (startMode == StartMode.FadeIn)
			FadeIn();
		else if (startMode == StartMode.FadeOut)
			FadeOut();
	}

	public bool IsFadedOut {
		get { return finished; }
	}

	public void FadeOut() {
		var sq = DOTween.Sequence ();
		sq.AppendInterval (delayTillFade);

		// Filled images sweep their fill from 0 to 1 over opaque black; other images tween from
		// clear to black.
		if (image.type == Image.Type.Filled) {
			image.fillAmount = 0f;
            image.color = Color.black;
			sq.Append (DOTween.To (() => image.fillAmount, c => image.fillAmount = c, 1f, fadeTime));
		} else {
			image.color = Color.clear;
			sq.Append(DOTween.To(() => image.color, c => image.color = c, Color.black, fadeTime));
		}

        sq.AppendCallback(() => OnDone.Invoke());
        sq.AppendCallback(() => finished = true);
	}

	public void FadeIn() {
		var sq = DOTween.Sequence();
		sq.AppendInterval(delayTillFade);

		// Filled mode leaves the color as it is while the fill shrinks to 0.
		if (image.type == Image.Type.Filled) {
			image.fillAmount = 1f;
			sq.Append(DOTween.To(() => image.fillAmount, c => image.fillAmount = c, 0f, fadeTime));
		} else {
			image.color = Color.black;
			sq.Append(DOTween.To(() => image.color, c => image.color = c, Color.clear, fadeTime));
		}

        sq.AppendCallback(() => OnDone.Invoke());
		// Removes the whole fader object, so each instance runs a fade-in only once.
		sq.AppendCallback(() => Destroy(gameObject));
	}
	
}
