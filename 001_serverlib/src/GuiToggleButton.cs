using UnityEngine;

/// <summary>
/// A button that stays on or off. Where the target's screen has a bool property of the message's
/// name, the button shows that setting at Start and a click sets it; otherwise a click flips
/// Toggled, then sends the button's message.
/// </summary>
public class GuiToggleButton : GuiButton
{
	public bool Toggled;

	void Start()
	{
		System.Reflection.PropertyInfo setting = Setting();
		if (setting != null)
			Toggled = (bool)setting.GetValue(target.GetComponent<StartMenuScreen>());
	}

	System.Reflection.PropertyInfo Setting()
	{
		StartMenuScreen screen = target == null || string.IsNullOrEmpty(targetMessage) ? null : target.GetComponent<StartMenuScreen>();
		System.Reflection.PropertyInfo setting = screen == null ? null : screen.GetType().GetProperty(targetMessage);
		return setting != null && setting.PropertyType == typeof(bool) ? setting : null;
	}

	protected override void HandleButtonClick()
	{
		System.Reflection.PropertyInfo setting = Setting();
		if (setting != null)
			setting.SetValue(target.GetComponent<StartMenuScreen>(), Toggled);
		else
			base.HandleButtonClick();
	}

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
