using UnityEngine;

/// <summary>
/// A line or block of text in the skin's label style. OverrideColor, when not clear, is the text
/// colour in place of the style's.
/// </summary>
public class GuiLabel : GuiElement {
    public string text;
    public Color OverrideColor = Color.clear;

    protected override void DrawElement(Rect r) {
        GUIStyle style = GUI.skin.label;
        if(OverrideColor.a > 0) {
            style = new GUIStyle(style);
            style.normal.textColor = OverrideColor;
        }
        GUI.Label(r, text, style);
    }
}
