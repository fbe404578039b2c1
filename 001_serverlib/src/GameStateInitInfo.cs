/*
 * Carries setup data: the names of imported gambits for a new single-player game, each player's
 * name, avatar and optional AI type, and GameContext, which passes the acting card, its ability, a
 * source label and an AI to ability code.
 */
using UnityEngine;
using System.Collections.Generic;


public class SinglePlayerNewGameInfo {
	public List<string> importedGambits = new List<string>( );
}

[System.Serializable]
public class InitGamePlayerInfo {
	/// <summary>
	/// Leaves aiType null.
	/// </summary>
	public InitGamePlayerInfo( string aname, string avatar )
	{
		this.Name = aname;
		this.Avatar = avatar;
		this.aiType = null;
	}

	public InitGamePlayerInfo( string aname, string avatar, string aityp )
	{
		this.Name = aname;
		this.Avatar = avatar;
		this.aiType = aityp;
	}

	public string Name;
	public string Avatar;
	public string aiType;
}

public class GameContext
{
	public GameCard card;
	public System.Object ability;
	public string source;
	public AiBehavior ai;

	public GameContext()
	{
	}
	public GameContext( GameCard c, string src, System.Object obj = null )
	{
		card = c;
		source = src;
		ability = obj;
	}
}
