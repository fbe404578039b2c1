using UnityEngine;


public class LoadBundleScreen : StartMenuScreen
{
	BundleLoader mLoader;
	public GuiLabel mProgressLabel;
	public string LoadingText;

	/// <summary>
	/// Scene name loaded next; defaults to MainMenu when not set.
	/// </summary>
	public string NextLevel = "MainMenu";
	
}
