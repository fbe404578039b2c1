/*
 * Turns the server's game-list XML into a list of GameItem rows, plus player-wide values read from
 * the root element. Each GameItem then works out display state such as whose turn it is, who won
 * and the subtitle text. It does this by comparing its player slots with the logged-in name that
 * OnlineInfoManager holds.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GameItem {
    public int GameId;
    public string Status;
    public string p1;
    public string p2;
    public int p1auth;
    public int p2auth;
    public int GameTurn;
    public int lastTimeAgo;
    /// <summary>
    /// CurrentPlayer and WinPlayerIdx pick a slot: 1 means p1, and any other value falls through to
    /// p2.
    /// </summary>
    public int CurrentPlayer = 0;
    public int WinPlayerIdx = 0;
    public string WinReason;
    public bool IsTournament;
    public SelectedExpansions AvailableExpansions;
    public SelectedExpansions Expansions;

    public OnlineGameTurnTime TurnTime;

    /// <summary>
    /// These checks compare against the exact status strings the list parser copies from each game
    /// element.
    /// </summary>
    public bool IsWaitJoin { get { return Status == "waitjoin"; } }
    public bool IsWaitStart { get { return Status == "waitstart"; } }
    public bool IsInProgress { get { return Status == "inprogress"; } }
    public bool IsEnded { get { return Status == "ended"; } }
    public bool IsChallenge { get { return Status == "challenge"; } }
    public bool IsChallengeRejected { get { return Status == "challenge_rejected"; } }

    public OnlineGameInfo OnlineInfo {
        get {
            return new OnlineGameInfo(GameId, TurnTime, OnlineInfoManager.Instance.PlayerName, Expansions);
        }
    }

    /// <summary>
    /// Any logged-in name other than p1 yields p1, including a name that sits in neither slot.
    /// </summary>
    public string otherPlayer {
        get {
            return p1 == OnlineInfoManager.Instance.PlayerName ? p2 : p1;
        }
    }

    public int MyAuth {
        get {
            return p1 == OnlineInfoManager.Instance.PlayerName ? p1auth : p2auth;
        }
    }

    public int OppAuth {
        get {
            return p1 == OnlineInfoManager.Instance.PlayerName ? p2auth : p1auth;
        }
    }

    /// <summary>
    /// Only in-progress or waiting-to-start games can be our turn. CurrentPlayer 1 maps to p1, and
    /// every other value, including the default 0, maps to p2.
    /// </summary>
    public bool IsMyTurn {
        get {
            if (!(IsInProgress || IsWaitStart)) return false;
            var pname =CurrentPlayer == 1 ? p1 : p2;
            return pname == OnlineInfoManager.Instance.PlayerName;
        }
    }


    /// <summary>
    /// The list parser defaults a missing winner attribute to -1, which this mapping treats as p2.
    /// </summary>
    public bool IsWinner {
        get {
            if (!IsEnded) return false;
            var pname =WinPlayerIdx == 1 ? p1 : p2;
            return pname == OnlineInfoManager.Instance.PlayerName;
        }
    }

    /// <summary>
    /// Integer division truncates to the largest whole unit. For example, 5400 seconds fails the
    /// 3600 test, passes the 86400 test and gives 5400/3600 = "1h", while 90000 gives "1d".
    /// </summary>
    public string LastTime {
        get {
            if (lastTimeAgo < 60) return string.Format("{0}s", lastTimeAgo);
            if (lastTimeAgo < 3600) return string.Format("{0}m", lastTimeAgo / 60);
            if (lastTimeAgo < 86400) return string.Format("{0}h", lastTimeAgo / (60 * 60));
            return string.Format("{0}d", lastTimeAgo / (60 * 60 * 24));
        }
    }

    public bool IsChallenger {
        get { return IsChallenge && OnlineInfoManager.Instance.PlayerName == p1; }
    }

    /// <summary>
    /// The order of the checks sets the priority: join wait, then challenge states, then ended
    /// games by win reason. Anything else, including waitstart and unknown statuses, falls to the
    /// turn text. An unrecognised WinReason gives "Game ended".
    /// </summary>
    public string Subtitle {
        get {
            if (IsWaitJoin) return "Waiting for Joiner";
            if (IsChallenge) return IsChallenger ? "Challenge" : "You have been challenged";
            if (IsChallengeRejected) return "Challenge Rejected";
            if (IsEnded) {
                if (WinReason == "defeat") {
                    return IsWinner ? "You defeated your opponent" : "You were defeated";
                }
                else if (WinReason == "timeout") {
                    return IsWinner ? "Your opponent timed out" : "You timed out";
                }
                else if (WinReason == "concede") {
                    return IsWinner ? "Your opponent conceded" : "You conceded";
                }
                else {
                    return "Game ended";
                }
            }
            else {
                return IsMyTurn ? "My Turn" : otherPlayer + "'s Turn";
            }
        }
    }
}


public class GameList {

    private List<GameItem> mList = new List<GameItem>();
    
    public GameList() {
    }

    /// <summary>
    /// LoadXml sits outside the try, so malformed text throws to the caller. Root attributes fall
    /// back to defaults when missing or unparsable.
    /// </summary>
    public GameList(string txt) {
        XmlDocument doc = new XmlDocument();        
        doc.LoadXml(txt);


        Level = getIntAttr(doc.DocumentElement, "level", 1);
        Stars = getIntAttr(doc.DocumentElement, "stars", 0);
        StarsNeeded = getIntAttr(doc.DocumentElement, "total_stars", 0);
        Avatar = getStringAttr(doc.DocumentElement, "avatar", "Scout");

        ActiveCount = getIntAttr(doc.DocumentElement, "active_count", 0);

        AvailableExpansions = new SelectedExpansions(getIntAttr(doc.DocumentElement, "exp", 0));

        // A game element that lacks id, status, lastagosecs, p1 or p2, or has a non-numeric id or
        // age, throws here. That stops the loop, keeps the items already added and logs the
        // exception.
        try {
            foreach (XmlNode node in doc.SelectNodes("//games/game")) {
                GameItem item = new GameItem();
                item.GameId = int.Parse(node.Attributes["id"].Value);
                item.Status = node.Attributes["status"].Value;
                item.lastTimeAgo = int.Parse(node.Attributes["lastagosecs"].Value);
                item.p1 = node.Attributes["p1"].Value;
                item.p2 = node.Attributes["p2"].Value;
                item.p1auth = getIntAttr(node, "p1auth", 0);
                item.p2auth = getIntAttr(node, "p2auth", 0);
                item.GameTurn = getIntAttr(node, "turn", 0);
                item.CurrentPlayer = getIntAttr(node, "currentplayer", 0);
                // A default of -1 marks a game with no recorded winner.
                item.WinPlayerIdx = getIntAttr(node, "winner", -1);
                item.WinReason = getStringAttr(node, "win_reason", string.Empty);
                item.Expansions = new SelectedExpansions(getIntAttr(node, "exp", 0));
                // A turn_time of 1, or a missing one, means Long, and any other value means Short.
                // This matches getStartGameWww, which sends 1 for Long and 2 for Short.
                item.TurnTime = getIntAttr(node, "turn_time", 1) == 1 ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Short;
                // Every item receives the same expansions value parsed from the root element.
                item.AvailableExpansions = AvailableExpansions;
                item.IsTournament = getBoolAttr(node, "is_tournament", false);

                mList.Add(item);
            }
        }
        catch (System.Exception ex) {
            Debug.LogException(ex);
        }
    }

    public string Avatar { get; set; }
    public int Level { get; set; }
    public int Stars { get; set; }
    public int StarsNeeded { get; set; }
    public int ActiveCount { get; set; }
    public SelectedExpansions AvailableExpansions { get; set; }

    /// <summary>
    /// A missing attribute makes the indexer return null, and the resulting exception, like a parse
    /// failure, is swallowed so the default comes back.
    /// </summary>
    public int getIntAttr(XmlNode node, string attr, int def) {
        try {
            return int.Parse(node.Attributes[attr].Value);
        }
        catch {
            return def;
        }
    }
    /// <summary>
    /// bool.Parse accepts only "true" or "false" in any letter case, so a value such as "1" returns
    /// the default.
    /// </summary>
    public bool getBoolAttr(XmlNode node, string attr, bool def) {
        try {
            return bool.Parse(node.Attributes[attr].Value);
        }
        catch {
            return def;
        }
    }

    public string getStringAttr(XmlNode node, string attr, string def) {
        try {
            return node.Attributes[attr].Value;
        }
        catch {
            return def;
        }
    }



    public int Count { get { return mList.Count; } }
    /// <summary>
    /// An index outside 0..Count-1 throws from the underlying list.
    /// </summary>
    public GameItem this[int idx] { get { return mList[idx]; } }



}
