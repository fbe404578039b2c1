using UnityEngine;

/// <summary>
/// A one-line entry drawn masked; it keeps and restores its text as GuiTextField does.
/// </summary>
public class GuiPasswordField : GuiTextField
{
    protected override void DrawElement(Rect r)
    {
        if (text == null)
        {
            text = string.Empty;
        }

        string typed = GUI.PasswordField(r, text, '*', GUI.skin.textField);

        // A field that takes no input keeps its text.
        if (typed != text && GUI.enabled)
        {
            text = typed;
        }
    }
}
