using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using com.belvaro;

public class QualeniaImageAd : MonoBehaviour {
	public Image adButton;

	QualeniaAdScript adScript;

	public float adFadeTime = 0.5f;

	Sprite mSprite;

	void Start() {
		adScript = GetComponent<QualeniaAdScript>();
		// The button starts invisible until ShowAd fades it in.
		adButton.color = Color.clear;
	}
	
	Sprite CreateSprite(Texture2D tex) {
		Rect r = new Rect(0, 0, tex.width, tex.height);

		// The sprite covers the whole texture with its pivot at the centre.
		return Sprite.Create(tex, r, new Vector2(0.5f, 0.5f));
	}

	public void ShowAd() {
		// A new sprite is created on every call, and the one made for the previous call goes.
		if (mSprite != null) Destroy(mSprite);
		mSprite = CreateSprite(adScript.ActiveAd.image);
		adButton.sprite = mSprite;

		DOTween.To(() => adButton.color, x => adButton.color = x, Color.white, adFadeTime).Play();
	}

	public void HideAd() {
		// Only fades out; the sprite stays on the button.
		DOTween.To(() => adButton.color, x => adButton.color = x, Color.clear, adFadeTime);
	}
}
