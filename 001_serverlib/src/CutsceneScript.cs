using UnityEngine;
using Holoville.HOTween;
using System.Xml;

/// <summary>
/// Shows a level's cutscene text, read from the XML resource named by InitLevel, and flips between
/// the story and the synopsis.
/// </summary>
public class CutsceneScript : MonoBehaviour
{
	public GuiLabel storyLabel;
	public GuiLabel synopsisLabel;
	public GuiLabel headerLabel;
	public GuiBackgroundImage bkgImage;

	public GameObject transitionPrefab;

	public static string InitLevel;

	public bool StoryVisible = false; // if false, then synopsis is visible

	// For concatenating all text nodes into one string
	string TextNodes(System.Xml.XmlNode node, string select)
	{
		string res = string.Empty;
		foreach (XmlNode n in node.SelectNodes(select))
		{
			// Paragraphs are joined by a blank line with no separator before the first, so no
			// matches give an empty string.
			res += (res.Length == 0 ? string.Empty : "\n\n") + n.InnerText;
		}
		return res;
	}

	public void Start()
	{
		// Set before this screen loads; when null, the labels keep their scene values.
		if(InitLevel != null)
		{
			TextAsset levelFile = (TextAsset)Resources.Load(InitLevel);
	
			// parse the level file
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(levelFile.text);
			xml.Normalize();
	
			// Populate the UI with the level attributes
			XmlNode cutscene = xml.SelectSingleNode("level/cutscene");
			if(cutscene != null)
			{
				storyLabel.text = TextNodes(cutscene, "story/p");
				synopsisLabel.text = TextNodes(cutscene, "synopsis/li");
				// Throws if the cutscene node has no header attribute.
				headerLabel.text = cutscene.Attributes["header"].Value;
			}
			else
				Debug.Log("Unable to load cutscene " + InitLevel + ".");
		}
	}

	// Flips between the story and the synopsis
	public void OnReadStoryClick()
	{
		StoryVisible = !StoryVisible;
		// Both labels fade over one second in opposite directions, so exactly one ends up visible.
		HOTween.To(storyLabel, 1.0f, "guiColor", StoryVisible ? Color.white : Color.clear);
		HOTween.To(synopsisLabel, 1.0f, "guiColor", StoryVisible ? Color.clear : Color.white);
	}
	
	// Show the transition screen between MainMenu and gameboard
	public void OnBeginClick()
	{
		AppUi.SetStartup(new BattleboardTutorialHandler(InitLevel));
		GameObject transition = Instantiate(transitionPrefab);
	
		SMTransition smTransition = transition.GetComponent<SMTransition>();
	
		smTransition.screenId = "gameboard";
	}

	// Returns control to the Main Menu
	public void OnBackClick()
	{
		AppUtils.LoadLevelFade("MainMenu");
	}
}
