/*
 * Holds a card image and cancel plane, and DismissZoom hides both to close the zoomed view.
 */
using UnityEngine;

public class MissionIntroCardScript : MonoBehaviour {

    public GuiImage cardImage;
    public GuiButton cancelPlane;

    public GameCardDef CardDef = CardDefs.Instance.GetDef("Scout");

    public void ViewCard() {
    }

    public void DismissZoom() {
        cardImage.enabled = false;
        cancelPlane.enabled = false;
    }
}
