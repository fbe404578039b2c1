using UnityEngine;

/// <summary>
/// A texture stretched over the rect and tinted by GuiColor; no texture draws nothing. A positive
/// aspectWidthRatio makes the width that many times the height, centred in the rect; rotation
/// turns the image by that many degrees about its centre.
/// </summary>
public class GuiImage : GuiElement {
    public Texture2D texture;
    public float aspectWidthRatio;
    public float rotation;

    protected override void DrawElement(Rect r) {
        if(texture == null)
            return;
        if(aspectWidthRatio > 0) {
            float w = r.height * aspectWidthRatio;
            r = new Rect(r.x + (r.width - w) / 2, r.y, w, r.height);
        }
        Matrix4x4 m = GUI.matrix;
        if(rotation != 0) {
            Vector3 c = r.center;
            GUI.matrix = m * Matrix4x4.TRS(c, Quaternion.Euler(0, 0, rotation), Vector3.one) * Matrix4x4.TRS(-c, Quaternion.identity, Vector3.one);
        }
        GUI.DrawTexture(r, texture);
        GUI.matrix = m;
    }
}
