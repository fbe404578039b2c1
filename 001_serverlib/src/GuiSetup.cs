using UnityEngine;

/// <summary>
/// Scales the board's OnGUI drawing from a 1024x768 layout to the screen.
/// </summary>
public class GuiSetup
{
	const float RefHeight = 768f;
	Matrix4x4 mSaved;

	public static float Scale()
	{
		return Screen.height / RefHeight;
	}

	/// <summary>
	/// A rect of the given size in the middle of the scaled layout.
	/// </summary>
	public static Rect CenterRect(int width, int height)
	{
		float w = Screen.width / Scale();
		float h = Screen.height / Scale();
		return new Rect((w - width) / 2, (h - height) / 2, width, height);
	}

	public void Setup()
	{
		mSaved = GUI.matrix;
		float s = Scale();
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1));
	}

	public void EndSetup()
	{
		GUI.matrix = mSaved;
	}
}
