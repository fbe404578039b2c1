/*
 * Plain data holder for a game's id, turn time, local player name and chosen expansions, all
 * filled in by the constructor.
 */
using UnityEngine;

// This class holds information about an online game.
public class OnlineGameInfo
{
	public int gameId;	
	public OnlineGameTurnTime turnTime;
	public string localPlayer;
	public SelectedExpansions expansions;
	
	public OnlineGameInfo (int gameId, OnlineGameTurnTime turnTime, string localPlayer, SelectedExpansions expansions)
	{
		this.gameId = gameId;
		this.turnTime = turnTime;
		this.localPlayer = localPlayer;
		this.expansions = expansions;
	}
}
