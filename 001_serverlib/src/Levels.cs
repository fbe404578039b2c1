using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using MiniJSON;
using System;

public class Level
{
	public string Name {get;set;} // used for compare, not unique
	public string Script {get;set;}
}

public class LevelReward
{
	public string RewardedCardName;
	public int count;
}

public class LevelManager
{
	public List<Level> Levels = new List<Level>();

	private static LevelManager mGlobalInstance;
	public LevelManager() {}
	public static LevelManager Instance
	{
		get 
		{
			if (mGlobalInstance == null)
			{
				mGlobalInstance = new LevelManager();
			}
			return mGlobalInstance;
		}
	}
    
	public bool HasAnyGambits
	{
		get
		{
			foreach (GameCardDef gambit in CardDefs.Instance.Gambits)
			{
				if (GetOwnedGambitCount(gambit.name) > 0)
					return true;
			}
			return false;
		}
	}
    
	/// <summary>
	/// A missing entry counts as zero.
	/// </summary>
	public int GetOwnedGambitCount(string gambitName)
	{
		return DataManager.Instance.GetData( gambitName, 0 );
	}
    
	public void EarnGambit(string cardName, int addition)
	{
		// A negative addition lowers the count; nothing is saved until SaveData.
		int qty = GetOwnedGambitCount(cardName) + addition;
		DataManager.Instance.SetData( cardName, qty );
		Debug.Log(cardName + " = " + qty);
	}
    
	/// <summary>
	/// Removing the key makes the count read as zero again.
	/// </summary>
	public void UnearnGambit(string cardName)
	{
		DataManager.Instance.RemoveData( cardName );
		Debug.Log(cardName + " = 0");
	}
    
    
	public void RemoveGambits(List<string> gambits)
	{
		foreach (string cardName in gambits)
		{
			// Throws if any name has no stored count.
			int qty = DataManager.Instance.GetData<int>( cardName );
			DataManager.Instance.SetData( cardName, qty - 1 );
		}
	}
    
	private string GetXmlAttr(XmlNode node, string attr, string def)
	{
		if (node.Attributes[attr] != null)
			return node.Attributes[attr].Value;
		else
			return def;
	}
    
	/// <summary>
	/// Marks the complete. If the level has rewards and the player doesn't have the item
	/// already, they are awarded. If the item was awarded, returns the reward info.
	/// </summary>
	/// <returns>The level data</returns>
	/// <param name="level">Level.</param>
	public LevelReward MarkComplete(string level)
	{
		LevelReward res = null;
		string skey = "levelcomplete." + level;
		Debug.Log("Setting " + skey + " = complete");
		DataManager.Instance.SetData( skey, 1 );
		
		// find the rewards section in the script and record the items
		TextAsset levelFile = (TextAsset)Resources.Load(level);
		
		// parse the level file (into DOM...)
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(levelFile.text);
		xml.Normalize();
		
		XmlNode rewards = xml.SelectSingleNode("level/rewards");
		if (rewards != null)
		{
			foreach (XmlNode reward in rewards.SelectNodes("reward"))
			{
				// A reward without a type is skipped; a missing qty gives zero, and a non-numeric
				// qty makes int.Parse throw.
				if (Instance.GetXmlAttr(reward, "type", string.Empty).Equals("gambit"))
				{
					string name = Instance.GetXmlAttr(reward, "name", string.Empty);
					int qty = int.Parse(Instance.GetXmlAttr(reward, "qty", "0"));
					// Granted only if none is owned yet; with several rewards, only the last one
					// granted is returned.
					if ( GetOwnedGambitCount( name ) == 0 )
					{  
						EarnGambit( name, qty );
						res = new LevelReward() { RewardedCardName = name, count = qty }; 
					}
				}
			}
		}
		
		//see if this level completion unlocks an avatar and update if it does
		OnlineInfoManager.Instance.AwardAvatars();
		
		// Persists the completion and rewards; the other mark and earn methods leave saving to the
		// caller.
		DataManager.Instance.SaveData();
		return res;
	}
    
	/// <summary>
	/// Marks the level incomplete.
	/// </summary>
	/// <param name="level">Level.</param>
	public static void MarkIncomplete(string level)
	{
		string skey = "levelcomplete." + level;
		Debug.Log("Setting " + skey + " = incomplete");
		// Not saved here.
		DataManager.Instance.RemoveData( skey );
	}
    
	/// <summary>
	/// Determines if the level has been completed already
	/// </summary>
	/// <returns><c>true</c> if level has already been completed, otherwise its incomplete.</returns>
	/// <param name="level">Level.</param>
	public static bool IsLevelComplete(string level)
	{
		// Any positive stored value counts as complete.
		int qty = DataManager.Instance.GetData( "levelcomplete." + level, 0 );
		return qty > 0;
	}
}
