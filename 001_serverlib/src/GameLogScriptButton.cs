/*
 * Toggles the target log: when hidden, scroll to newest, show it and close the menu; otherwise
 * hide.
 */
using UnityEngine;

public class GameLogScriptButton : GuiButton
{
	public GameLogScript targetLog;
	public GameMenu menu;
	protected override void HandleButtonClick()
	{
		if (targetLog.GuiColor.a == 0)
		{
			targetLog.ScrollToEnd();
			targetLog.GuiColor = Color.white;
			menu.CloseMenu();
		}
		else
		{
			targetLog.GuiColor = Color.clear;
		}
	}
}
