/*
 * Records the chosen chapter on MissionIntroScreen2, then navigates to the mission intro.
 */
using UnityEngine;

public class SelectChapterScreen : StartMenuScreen 
{
	public void LoadChapter(string chapter)
	{
		MissionIntroScreen2.ChapterName = chapter;
		GuiNavManager.Instance.Go("l:MissionIntroScreen");
	}
}
