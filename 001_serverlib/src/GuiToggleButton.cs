using UnityEngine;

/// <summary>
/// A button that stays on or off. A click flips Toggled, then sends the button's message.
/// </summary>
public class GuiToggleButton : GuiButton
{
	public bool Toggled;

	protected override void DrawElement(Rect r)
	{
		bool wasEnabled = GUI.enabled;
		GUI.enabled = wasEnabled && ControlEnabled;
		bool toggled = GUI.Toggle(r, Toggled, text, FindStyle(guiStyleName, GUI.skin.toggle));
		GUI.enabled = wasEnabled;
		if (toggled != Toggled)
		{
			Toggled = toggled;
			HandleButtonClick();
		}
	}
}
