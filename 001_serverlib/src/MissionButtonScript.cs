using UnityEngine;

/// <summary>
/// A mission's button on the briefing screen; it shows the stars the mission has earned.
/// </summary>
public class MissionButtonScript : MonoBehaviour
{
	public int Stars;

	public void SetStars(int stars)
	{
		Stars = stars;
		GetComponent<GuiButton>().text = new string('*', stars);
	}
}
