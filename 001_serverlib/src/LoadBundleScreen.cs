using UnityEngine;
using System.Collections;


public class LoadBundleScreen : StartMenuScreen
{
	BundleLoader mLoader;
	public GuiLabel mProgressLabel;
	public string LoadingText;

	/// <summary>
	/// Scene name loaded next; defaults to MainMenu when not set.
	/// </summary>
	public string NextLevel = "MainMenu";

	/// <summary>
	/// The BundleLoader beside this screen loads every bundle; then NextLevel loads.
	/// </summary>
	public override void Start()
	{
		base.Start();
		mLoader = GetComponent<BundleLoader>();
		StartCoroutine(Load());
	}

	IEnumerator Load()
	{
		yield return StartCoroutine(mLoader.LoadBundles());
		Application.LoadLevel(NextLevel);
	}

	/// <summary>
	/// The label shows the loading text and how far it has got, or the error of a failed try.
	/// </summary>
	public override void Update()
	{
		base.Update();
		mProgressLabel.text = string.IsNullOrEmpty(mLoader.Error)
			? string.Format("{0} {1:P0}", LoadingText, mLoader.Progress)
			: mLoader.Error;
	}

}
