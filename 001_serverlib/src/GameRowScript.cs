using UnityEngine;

/// <summary>
/// What a lobby row does for its game: a game in play or ended is fetched and opened on the board,
/// a challenge to the player is accepted or rejected, and anything else is only explained.
/// </summary>
public static class GameRowScript
{
    public static void ExecGameItem(OnlineMainScript lobby, GameItem it)
    {
        if (it.IsChallenge && !it.IsChallenger)
        {
            MsgBoxScript.Show(it.otherPlayer + " has challenged you.", new[] { "Accept", "Reject" }, new System.Action[]
            {
                () => AnswerChallenge(lobby, "Accept Challenge", "Accepting " + it.otherPlayer + "'s challenge...",
                    OnlineInfoManager.Instance.GetAcceptChallengeWww(it.GameId)),
                () => AnswerChallenge(lobby, "Reject Challenge", "Rejecting " + it.otherPlayer + "'s challenge...",
                    OnlineInfoManager.Instance.GetRejectChallengeWww(it.GameId))
            });
        }
        else if (it.IsInProgress || it.IsWaitStart || it.IsEnded)
        {
            PerformNetworkScript.Init("Online Game", "Loading the game with " + it.otherPlayer + "...",
                OnlineInfoManager.Instance.GetFetchGameInfoWww(it.GameId), (script, txt) =>
                {
                    // No turn has gone up yet: the player who moves first starts the game, seeded
                    // by its id; the other waits for that first turn.
                    if (txt.Length == 0 && !it.IsMyTurn)
                        return "m:" + it.Subtitle;
                    if (txt.Length == 0)
                        AppUi.StartNewOnline(it.OnlineInfo, new[] { new InitGamePlayerInfo(it.p1, "Scout"), new InitGamePlayerInfo(it.p2, "Scout") }, it.Expansions);
                    else
                        AppUi.LoadOnlineGame(it.OnlineInfo, GameDat.Deserialize(txt));
                    return "l:gameboard";
                }, false);
            lobby.LoadMenu("PerformNetworkScreen");
        }
        else
        {
            MsgBoxScript.Show(it.Subtitle);
        }
    }

    static void AnswerChallenge(OnlineMainScript lobby, string header, string text, WWW www)
    {
        PerformNetworkScript.Init(header, text, www, (script, txt) => "b:", true);
        lobby.LoadMenu("PerformNetworkScreen");
    }
}
