/*
 * Shows one card enlarged over a cancel plane and hides both on dismissal. Start hides them so
 * nothing shows until ViewCard is called.
 */
using UnityEngine;
using UnityExtensions;

public class MissionIntroZoomCardScript : MonoBehaviour {

    public GuiImage cardImage;
    public GuiButton cancelPlane;

    public void ViewCard(GameCardDef def) {
        // Landscape cards are rotated 90 degrees and given the wider aspect ratio.
        cardImage.rotation = def.IsLandscape ? 90.0f : 0.0f;
        cardImage.aspectWidthRatio = def.IsLandscape ? 1.408f : 0.710f;
        Texture2D tex = BundleManager.Instance.LoadAsset<Texture2D>("hires", def.name);
        cardImage.texture = tex.ToGuiTexture();
        cardImage.enabled = true;
        cancelPlane.enabled = true;
    }

    public void DismissZoom() {
        cardImage.enabled = false;
        cancelPlane.enabled = false;
    }

    private void Start() {
        cardImage.enabled = false;
        cancelPlane.enabled = false;
    }

    private void Update() {

    }
}
