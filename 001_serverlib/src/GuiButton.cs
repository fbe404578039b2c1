using UnityEngine;

/// <summary>
/// A button in the skin's style named guiStyleName. A click sends targetMessage to target, with
/// targetParam when it is set. ControlEnabled false draws the button but takes no click.
/// </summary>
public class GuiButton : GuiElement {
    public string text;
    public string guiStyleName = "button";
    public GameObject target;
    public string targetMessage;
    public string targetParam;
    public bool ControlEnabled = true;

    protected override void DrawElement(Rect r) {
        bool wasEnabled = GUI.enabled;
        GUI.enabled = wasEnabled && ControlEnabled;
        bool clicked = GUI.Button(r, text, FindStyle(guiStyleName, GUI.skin.button));
        GUI.enabled = wasEnabled;
        if(clicked) {
            HandleButtonClick();
        }
    }

    protected virtual void HandleButtonClick() {
        if(target == null || string.IsNullOrEmpty(targetMessage))
            return;
        if(string.IsNullOrEmpty(targetParam)) {
            target.SendMessage(targetMessage);
        } else {
            target.SendMessage(targetMessage, targetParam);
        }
    }
}
