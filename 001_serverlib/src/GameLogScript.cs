/*
 * Draws recent game messages in an IMGUI scroll panel. The messages are kept in a static list
 * shared by all instances and capped at maxEntries by dropping the oldest. Visibility depends only
 * on GuiColor alpha: zero skips drawing, and the Close button sets it to clear. Scroll and Update
 * play an eased scroll the same way as the license popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLogScript : GuiElement
{
	public string title;

	/// <summary>
	/// A y far beyond any content height opens the view at its latest entries.
	/// </summary>
	private Vector2 mScrollPos = new Vector2(0,100000);
	public float scrollViewWidth = 0.9f; // as fraction of gui size, accomplishes left/right centering
	public float scrollTime = 0.5f; // seconds
	public float scrollDelta = 50;
	
	private float mAnimScrollDestY = -1;
	private float mAnimScrollStartY = -1;
	private float mAnimScrollStartTime = -1;
	
	public static int maxEntries = 50;
	private static List<string> mEntries = new List<string>();
	/// <summary>
	/// With maxEntries 50, the 51st message drops the first. The loop also trims several if
	/// maxEntries was lowered.
	/// </summary>
	static public void LogEntry(string msg)
	{
		mEntries.Add(msg);
		while (mEntries.Count > maxEntries)
		{
			mEntries.RemoveAt(0);
		}
	}

	static public void Clear()
	{
		mEntries.Clear();
	}

	bool IsScrolling { get {return mAnimScrollStartTime >= 0;} }
	void Update()
	{
		if (IsScrolling)
		{
			float t = (Time.time - mAnimScrollStartTime)/scrollTime;
			mScrollPos.y = Mathf.Lerp(mAnimScrollStartY, mAnimScrollDestY, t);
			if (t >= 1)
			{
				mAnimScrollStartTime = -1;
			}
		}
	}
	void Scroll(float delt)
	{
		mAnimScrollDestY = mScrollPos.y + delt*Screen.height;
		mAnimScrollStartY = mScrollPos.y;
		mAnimScrollStartTime = Time.time;
		
	}

	/// <summary>
	/// Same large-offset trick as the initial scroll position, jumping to the newest entry.
	/// </summary>
	public void ScrollToEnd()
	{
		mScrollPos.y = 1000000;
	}

	public
	void OnGUI()
	{
		// An alpha of exactly zero means hidden; any tint above that draws.
		if (GuiColor.a == 0)
			return;
		GUI.depth = guiDepth;
		GUI.skin = skin;
		
		// height is fully scaled to current screen, width is scalable for resizing UI without
		// exceeding Unity layout engine
		float s = Screen.height / GuiScaleH;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1));
		GUI.color = GuiColor;
		float width = location.width;
		float height = location.height;
		var pos = new Rect(location.x * Screen.width / s, location.y * GuiScaleH, width * Screen.width / s, height * GuiScaleH);
		GUILayout.BeginArea(pos);
		
		
		GUILayout.BeginVertical(skin.box);
		GUILayout.Label(title, skin.label);

		Vector2 scrChange = GUILayout.BeginScrollView(mScrollPos, false, false, skin.horizontalScrollbar, skin.verticalScrollbar, GUILayout.Width(scrollViewWidth*pos.width));
		// While animating, user scroll input is dropped so the interpolation wins.
		if (!IsScrolling)
		{
			mScrollPos = scrChange;
		}

		for (int i = 0; i < mEntries.Count; i++)
		{
			GUILayout.Label(mEntries[i], skin.label);
		}

		GUILayout.EndScrollView();
		
		if (GUILayout.Button("Close", skin.button ))
		{
			GuiColor = Color.clear;
		}
		GUILayout.EndVertical();
		
		GUILayout.EndArea();
	}
}
