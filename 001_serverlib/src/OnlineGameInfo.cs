using UnityEngine;

// This class holds information about an online game.
public class OnlineGameInfo
{
	public int gameId;	
	public OnlineGameTurnTime turnTime;
	public string localPlayer;
	public SelectedExpansions expansions;
	
	/// <summary>
	/// Stores the values as given, with no checks.
	/// </summary>
	public OnlineGameInfo (int gameid, OnlineGameTurnTime tt, string local, SelectedExpansions exp)
	{
		this.gameId = gameid;
		this.turnTime = tt;
		this.localPlayer = local;
		this.expansions = exp;
	}
}
