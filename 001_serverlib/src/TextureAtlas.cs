using System;
using UnityEngine;
using TPMiniJSON;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TextureAtlas : MonoBehaviour
{
	/// <summary>
	/// Texture containing the sprite sheet
	/// </summary>
	public Texture texture;
	
	/// <summary>
	/// JSON with the array of sprite information
	/// </summary>
	public TextAsset jsonData;
	
	int mWidth;
	int mHeight;
	
	// Array of frames in the Atlas
	TextureAtlasFrame[] mFrames;

	private static Rect ParseRect(IDictionary rect)
	{
		return new Rect(
			Convert.ToSingle(rect["x"]),
			Convert.ToSingle(rect["y"]),
			Convert.ToSingle(rect["w"]),
			Convert.ToSingle(rect["h"]));
	}

	// Retrieve a single frame by name
	public TextureAtlasFrame GetFrame (string frameName)
	{
		// Returns null until Start has parsed the sheet; otherwise the first frame with a matching
		// name wins.
		if (mFrames == null) return null;
		for (int i = 0; i < mFrames.Length; i++)
		{
			if (mFrames[i].name == frameName)
			{
				return mFrames[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Read each sprite frame size and location from the sprite sheet data
	/// </summary>
	public void Start ()
	{
		IDictionary sheet = Json.Deserialize(jsonData.text) as IDictionary;
		IDictionary frames = sheet["frames"] as IDictionary;
		List<TextureAtlasFrame> frameList = new List<TextureAtlasFrame>();
		foreach(string key in frames.Keys) {
			TextureAtlasFrame atlasFrame = new TextureAtlasFrame();
			// Strips the last four characters, the file extension, so "tile.png" is looked up as
			// "tile".
			atlasFrame.name = key.Remove(key.Length-4);
			IDictionary frameData = frames[key] as IDictionary;
			atlasFrame.frame = ParseRect(frameData["frame"] as IDictionary);
			// Flips Y because sheet rects run top-down and UVs bottom-up: y=0, h=32 on a 256-high
			// texture gives v = 1 - 32/256 = 0.875.
			atlasFrame.coords = new Rect(
				atlasFrame.frame.x / texture.width,
				1 - (atlasFrame.frame.y + atlasFrame.frame.height) / texture.height,
				atlasFrame.frame.width / texture.width,
				atlasFrame.frame.height / texture.height);
			frameList.Add(atlasFrame);
		}
		
		mFrames = frameList.ToArray();
	}
}
