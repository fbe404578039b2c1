using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Loads a picture in the background and hands it to a callback on a later frame; a picture that
/// is missing comes as a blank placeholder of that name.
/// </summary>
public class TextureLoader : MonoBehaviour
{
	static TextureLoader mInstance;

	public static TextureLoader Instance
	{
		get
		{
			if (mInstance == null)
			{
				var go = new GameObject("TextureLoader");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<TextureLoader>();
			}
			return mInstance;
		}
	}

	public void LoadTextureAsync(string path, string name, Action<Texture2D> onLoaded)
	{
		StartCoroutine(Load(path, name, onLoaded));
	}

	IEnumerator Load(string path, string name, Action<Texture2D> onLoaded)
	{
		yield return null;
		Texture2D tex = Resources.Load<Texture2D>(path);
		if (tex == null)
		{
			tex = new Texture2D(2, 2);
			tex.name = name;
		}
		onLoaded(tex);
	}
}
