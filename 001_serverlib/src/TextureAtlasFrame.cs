using UnityEngine;

/// <summary>
/// One sprite of a TextureAtlas: its name, its rect in pixels and its UV coords.
/// </summary>
public class TextureAtlasFrame
{
	public string name;
	public Rect frame;
	public Rect coords;
}
