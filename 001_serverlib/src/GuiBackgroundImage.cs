using UnityEngine;

/// <summary>
/// A GuiImage that fills the whole screen, whatever its location, cropped to keep the texture's
/// proportions.
/// </summary>
public class GuiBackgroundImage : GuiImage
{
	protected override Rect PixelRect()
	{
		return new Rect(0, 0, Screen.width, Screen.height);
	}

	protected override void DrawElement(Rect r)
	{
		if (texture != null)
		{
			GUI.DrawTexture(r, texture, ScaleMode.ScaleAndCrop);
		}
	}
}
