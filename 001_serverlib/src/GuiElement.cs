using UnityEngine;

/// <summary>
/// Base of the immediate-mode widgets. location is in fractions (0..1) of the nearest parent
/// GuiElement's rect, or of the screen when there is none. GuiColor tints the widget, and alpha zero
/// hides it. Widgets take no input while a message box is open or while their screen fades out.
/// </summary>
public class GuiElement : MonoBehaviour
{
	public GUISkin skin;
	public Rect location = new Rect(0, 0, 1, 1);
	public int guiDepth;
	/// <summary>
	/// The screen height, in pixels, that the styles are made for; the GUI is scaled from it to the
	/// real screen height.
	/// </summary>
	public float GuiScaleH = 768;

	/// <summary>
	/// Tweens reach the colour by either name, this field or the GuiColor property.
	/// </summary>
	public Color guiColor = Color.white;

	public Color GuiColor
	{
		get { return guiColor; }
		set { guiColor = value; }
	}

	void OnGUI()
	{
		if (GuiColor.a == 0)
			return;

		GUISkin oldSkin = GUI.skin;
		Matrix4x4 oldMatrix = GUI.matrix;
		Color oldColor = GUI.color;
		bool oldEnabled = GUI.enabled;

		GUI.depth = guiDepth;
		if (skin != null)
		{
			GUI.skin = skin;
		}
		float s = GuiScaleH > 0 ? Screen.height / GuiScaleH : 1;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1));

		GuiElementFader fader = GetComponentInParent<GuiElementFader>();
		Color c = GuiColor;
		if (fader != null)
		{
			c.a *= fader.Alpha;
		}
		GUI.color = c;
		GUI.enabled = oldEnabled && !MsgBoxScript.IsShowing && (fader == null || fader.fadeIn);

		Rect r = PixelRect();
		DrawElement(new Rect(r.x / s, r.y / s, r.width / s, r.height / s));

		GUI.enabled = oldEnabled;
		GUI.color = oldColor;
		GUI.matrix = oldMatrix;
		GUI.skin = oldSkin;
	}

	/// <summary>
	/// Draws the widget in r, in GUI units; skin, colour and the enabled state are set. A plain
	/// GuiElement draws nothing: it places and tints the widgets under it.
	/// </summary>
	protected virtual void DrawElement(Rect r)
	{
	}

	/// <summary>
	/// The widget's rect in screen pixels.
	/// </summary>
	protected virtual Rect PixelRect()
	{
		Rect p = new Rect(0, 0, Screen.width, Screen.height);
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			GuiElement parent = t.GetComponent<GuiElement>();
			if (parent != null)
			{
				p = parent.PixelRect();
				break;
			}
		}
		return new Rect(p.x + location.x * p.width, p.y + location.y * p.height, location.width * p.width, location.height * p.height);
	}

	/// <summary>
	/// The skin's style of that name, or the fallback when the name is empty or unknown.
	/// </summary>
	protected GUIStyle FindStyle(string styleName, GUIStyle fallback)
	{
		if (string.IsNullOrEmpty(styleName))
			return fallback;
		GUIStyle style = GUI.skin.FindStyle(styleName);
		return style != null ? style : fallback;
	}
}
