using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Before a mission of chapters three and four: the player picks gambits they own, which start the
/// mission in play. A gambit the mission already puts in play can't be picked.
/// </summary>
public class SelectGambitScript : StartMenuScreen
{
	public GambitCard[] cards;

	List<string> mSelected = new List<string>();
	List<string> mInPlay = new List<string>();
	string mLevel;

	public override void Start()
	{
		base.Start();
		Hashtable args = InitArgs.Get(typeof(SelectGambitScript)) ?? new Hashtable();
		mLevel = (string)args["level"];
		mInPlay = args["bases"] as List<string> ?? new List<string>();
		List<GameCardDef> gambits = CardDefs.Instance.Gambits;
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i].gameObject.SetActive(i < gambits.Count);
			if (i < gambits.Count)
			{
				string name = gambits[i].name;
				cards[i].SetCard(gameObject, name, LevelManager.Instance.GetOwnedGambitCount(name), 0, !mInPlay.Contains(name));
			}
		}
	}

	public bool IsGambitSelected(string name)
	{
		return mSelected.Contains(name);
	}

	/// <summary>
	/// Picking a chosen gambit again leaves it out.
	/// </summary>
	public void AddGambit(string name)
	{
		if (!mSelected.Remove(name) && LevelManager.Instance.GetOwnedGambitCount(name) > 0 && !mInPlay.Contains(name))
			mSelected.Add(name);
	}

	public void StartMission()
	{
		InitArgs.Set(typeof(AppUi), new Hashtable() { { "importedGambits", new List<string>(mSelected) } });
		LoadLevel(mLevel);
	}
}
