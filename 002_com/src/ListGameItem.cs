/*
 * Plain data holders for game lists, challenges, player profiles and win statistics. Only
 * WsGameItem.isIP1 and PlayerStats.WinsPercent compute anything. WsGameItem adds live-game
 * connection data to ListGameItem, and HTTPMatcherConnect fills it from a matchmaking reply.
 */
using System;

public class ListGamesResponse
{
    public string Result;
    public bool inqueue;
    public string avatar;
    public string disabledMessage;
    public string[] Purchases;
    public ListGameItem[] games;
    public ListChallengeItem[] challenges;
    public PlayerStats asynchronousdata;
    public PlayerStats realtimedata;
}

public class ListChallengeItem
{

    public ListChallengeItem()
    {}

    public int ChallengeId
    { set; get; }

    public string ChallengerName
    { set; get; }

    public string ChallengerAvatar
    { set; get; }

    public PlayerStats ChallengerUserData
    { set; get; }

    public string OpponentName
    { set; get; }

    public string OpponentAvatar
    { set; get; }

    public PlayerStats OpponentUserData
    { set; get; }

    public string MmData
    { set; get; }

    public DateTime DateCreated
    { set; get; }

    public string Status
    { set; get; }

}

public class ListGameItem
{
    public ListGameItem()
    {}

    public int GameId
    { set; get; }

    public string PhotonGameId
    { set; get; }

    public string P1
    { set; get; }

    public string P2
    { set; get; }

    public string P1Avatar
    { set; get; }

    public string P2Avatar
    { set; get; }

    public string MmData
    { set; get; }

    public string ClientData
    { set; get; }

    public string EndReason
    { set; get; }

    public int WinnerIdx
    { set; get; }

    public int CurrentPlayerIdx
    { set; get; }

    public string Timing
    { set; get; }

    public string Source
    { set; get; }

    public int Ago
    { set; get; }

    public string MoveToken
    { set; get; }
 
}

public class WsGameItem : ListGameItem
{
    public WsGameItem()
    {}

    /// <summary>
    /// HTTPMatcherConnect fills this and the fields below from GameDetails, except SenderIdx, which
    /// it leaves at 0.
    /// </summary>
    public string WsGameId
    { set; get; }

    public float TimerValue
    { set; get; }

    public int Seed
    { set; get; }

    public string HttpUrl
    { set; get; }

    public string WsUrl
    { set; get; }

    public int SenderIdx
    { set; get; }

    /// <summary>
    /// The comparison is exact and case-sensitive against the logged-in username. If P1 is null and
    /// no user is logged in, both sides are null and this returns true.
    /// </summary>
    public bool isIP1
    { get {
            if (this.P1 == LoginInfo.Instance.Username)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}


public class PlayerProfile
{
	
	/// <summary>
	/// Both stats objects start non-null, so a fresh profile's counters can be read without null
	/// checks. Their Level stays null.
	/// </summary>
	public PlayerProfile(){
		AsyncStats = new PlayerStats();
		RealtimeStats = new PlayerStats();
	}

	public string Avatar {
		get;
		set;
	}

	public PlayerStats AsyncStats
	{
		get;
		set;
	}

	public PlayerStats RealtimeStats
	{
		get;
		set;
	}
		
}

public class PlayerStats
{


	public int totalGames;
	public int wins;

	public LevelPoints Level;


	public PlayerStats(){
	 
	}

	/// <summary>
	/// Returns a fraction, not a value scaled by 100: 3 wins in 4 games gives 0.75. Zero games
	/// returns 0 instead of dividing by zero.
	/// </summary>
	public decimal WinsPercent {
		get {
			if (totalGames == 0) {
				return 0;
			}

				return (decimal)wins / (decimal)totalGames;
		}
	}
}

public class LevelPoints {
	public int Level;
	public int LevelPart;
	public int LevelTotal;
 	public bool CanLosePoints;
}
