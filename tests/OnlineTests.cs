/*
 * Exercises the online screens against the game server that OnlineServer runs, with users added
 * directly through OnlineServer.Server. Replies arrive asynchronously, so Network clicks a button
 * and WaitFor runs real-time frames until the expected text is drawn. LogIn restarts the program
 * as a given user, which lets one test act as both players in turn. For the other side of a game,
 * a test also calls the server itself over HTTP at GAME_SERVER_URL with that player's token. Some
 * tests reach private fields by reflection to reset a singleton or drop the notification socket.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The online screens against the game server stand-in that OnlineServer starts.
public partial class OnlineTests : MenuTest
{
    // Frames run while the server's reply is awaited, in real time.
    static void WaitFor(Func<bool> done)
    {
        // Allows at most 500 frames with a 10 ms sleep each, about five seconds plus frame time.
        // On timeout, the final assert fails with every drawn text joined, showing which screen
        // was up.
        for (int i = 0; i < 500 && !done(); i++)
        {
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep(10);
        }
        Program.Settle();
        Assert.True(done(), string.Join(" | ", EngineHost.Drawn));
    }

    void Network(string button, string reply)
    {
        Click(button);
        // A prefix match, because drawn replies such as lobby headings carry more text after the
        // part checked.
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith(reply)));
    }

    [Fact]
    public void AnAccountIsMadeLoggedIntoChangedAndLeft()
    {
        StartProgram();
        Click("Create Account");
        Click("I accept the terms of the License Agreement");
        Click("Continue");
        Type("Email", "cara@example.com");
        Type("ConfirmEmail", "cara@example.com");
        Type("Password", "first");
        Type("Name", "Cara");
        Click("Create");
        // Creating the account leads back to the main menu, which now offers Play Online.
        WaitFor(() => Drawn("[Play Online]"));

        Click("Play Online");
        Type("Email", "cara@example.com");
        Type("Password", "wrong");
        Network("Log In", "Invalid user name or password.");
        Assert.False(OnlineInfoManager.Instance.IsLoggedIn);
        // Cancel closes the error, and the typed email stays, so only the password is entered
        // again.
        Click("Cancel");
        Type("Password", "first");
        // The lobby heading that begins with the player's name is the sign of a successful login.
        Network("Log In", "[Cara");
        Assert.Equal("cara@example.com", OnlineInfoManager.Instance.PlayerEmail);
        Assert.True(OnlineInfoManager.Instance.IsLoggedIn);

        Click("Change Password");
        Type("NewPassword", "second");
        Type("ConfirmPassword", "other");
        Click("Change");
        // The mismatch is caught without a server round trip, so a plain Click is enough before
        // the check.
        Assert.True(Drawn("Passwords do not match."));
        Click("OK");
        Type("ConfirmPassword", "second");
        Network("Change", "Password Changed.");
        Click("OK");
        Click("Back");

        // A fresh account's profile shows level 1 and no wins.
        Network("Profile", "Level 1    0/5 wins");
        Click("Log Out");
        Assert.False(OnlineInfoManager.Instance.IsLoggedIn);
        Type("Email", "cara@example.com");
        // Only the typed email is needed, and the later login with the changed password shows that
        // password still works.
        Network("Forgot Password", "A new password has been sent to cara@example.com.");
        Click("OK");
        Type("Password", "second");
        Network("Log In", "[Cara");
    }

    [Fact]
    public void ABadRegistrationCodeIsRefusedWithTheServersMessage()
    {
        StartProgram();
        Click("Play Online");
        Click("Get An Account");
        Type("Code1", "abcd");
        Type("Code2", "efgh");
        Type("Code3", "ijkl");
        Network("Validate", "This code is not valid.");
        // The registration screen never opens for a refused code.
        Assert.Null(GameObject.Find("OnlineRegisterScreen"));
        Click("Cancel");
        // Cancel dismisses the message and leaves the code form with its Validate button.
        Assert.True(Drawn("[Validate]"));
    }

    void LogIn(string name)
    {
        // Restarts from the main menu each time, which is how one test switches between the two
        // players.
        StartProgram();
        Click("Play Online");
        Type("Email", name);
        Type("Password", "pw");
        Network("Log In", "[" + name);
    }

    // A lobby row opens its game on the board.
    void OpenGame(string row)
    {
        Click(row);
        // Waits for both a board UI and its game, because either can still be missing while the
        // board loads.
        WaitFor(() => AppUi.Find() != null && AppUi.Find().game != null);
        ui = AppUi.Find();
    }

    // The player in the lobby challenges the other; the lobby comes back.
    void Challenge(string me, string opponent)
    {
        Click("Challenge");
        Type("Opponent", opponent);
        // The awaited reply is the challenger's own lobby heading, drawn again once the server has
        // taken the challenge.
        Network("Challenge", "[" + me);
    }

    /// <summary>
    /// One player's pile sizes as a single string, so the two boards' views compare in one assert.
    /// </summary>
    static string Piles(GamePlayer p) => p.name + " deck " + p.deck.Count + " hand " + p.hand.Count + " discard " + p.discard.Count;

    [Fact]
    public void AChallengeIsRejectedOrAcceptedAndEachTurnIsReplayedOnTheOtherBoard()
    {
        OnlineServer.Server.AddUser("dora", "pw");
        OnlineServer.Server.AddUser("eli", "pw");
        LogIn("dora");
        Challenge("dora", "eli");
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith("[eli - ")));

        LogIn("eli");
        // Lobby rows are named Game plus a number: the first challenge is Game1 and the second is
        // Game2.
        Click("Game1");
        Network("Reject", "[eli");
        Click("Refresh");
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith("[dora - Challenge Rejected")));
        LogIn("dora");
        // The rejection is still listed in the challenger's lobby on the next login.
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("[eli - Challenge Rejected"));
        Challenge("dora", "eli");

        LogIn("eli");
        Click("Game2");
        Network("Accept", "[eli");
        Click("Refresh");
        // Once accepted, the challenger moves first, as the row status shows.
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith("[dora - dora's Turn")));
        Click("Game2");
        WaitFor(() => Drawn("dora's Turn"));

        LogIn("dora");
        OpenGame("Game2");
        // The challenger holds seat 0 and is this client's own player.
        Assert.Same(game.players[0], me);
        Click("Play All");
        EndTurn();
        // The turn upload must finish before the state is captured and the other player logs in.
        WaitFor(() => !OnlineInfoManager.Instance.IsBusy);
        string dora = Piles(me);
        string row = string.Join(",", game.CenterRowCardList.Select(c => c.def.name));

        LogIn("eli");
        OpenGame("Game2");
        Program.Settle();
        Assert.Equal("eli", game.currentPlayer.name);
        // The other board must rebuild the same piles and centre row from the uploaded turn.
        Assert.Equal(dora, Piles(game.remotePlayer));
        Assert.Equal(row, string.Join(",", game.CenterRowCardList.Select(c => c.def.name)));

        // The console command ends the game at once, which IsEnded confirms.
        Console("auth 0");
        Assert.True(game.IsEnded);
        WaitFor(() => !OnlineInfoManager.Instance.IsBusy);
        LogIn("dora");
        Assert.Contains(EngineHost.Drawn, t => t.StartsWith("[eli - You defeated your opponent"));
        Click("Game2");
        Assert.True(Drawn("Your game with eli has ended."));
        // Replay reopens the finished game and plays it through to the end, where this client's
        // player wins.
        OpenGame("Replay");
        WaitFor(() => game.IsEnded);
        Assert.Same(me, game.Winner);
    }

    // The other player, as a test's own calls to the server.
    static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

    /// <summary>
    /// Posts form fields and blocks on Result, returning the raw body; the base URL is read from
    /// GAME_SERVER_URL on every call.
    /// </summary>
    static string Post(string path, params (string, string)[] fields) =>
        http.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + path,
            new System.Net.Http.FormUrlEncodedContent(fields.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2))))
            .Result.Content.ReadAsStringAsync().Result;

    static string Get(string path) => http.GetStringAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + path).Result;

    // The other player's login token.
    static string Token(string name) =>
        Newtonsoft.Json.Linq.JObject.Parse(Post("/Account/Login", ("username", name), ("password", "pw")))["responseData"]["token"].ToString();

    [Fact]
    public void TurnNoticesOpenTheLobbyAndBringTheOtherTurnToTheBoard()
    {
        OnlineServer.Server.AddUser("fiona", "pw");
        OnlineServer.Server.AddUser("gus", "pw");
        string gus = Token("gus");
        LogIn("fiona");
        Challenge("fiona", "gus");
        // Reads the game id from the other player's list with a regex on the id attribute.
        string id = System.Text.RegularExpressions.Regex.Match(Get("/games/list?token=" + gus), "game id=\"(\\d+)\"").Groups[1].Value;

        // An acceptance made over HTTP reaches this client only as a notice, which shows as a
        // lobby row.
        Assert.Equal("OK", Post("/games/accept_challenge", ("token", gus), ("id", id)));
        WaitFor(() => Drawn("[gus accepted your challenge.]"));
        OpenGame("gus accepted your challenge.");
        // The board opened from the notice holds the accepted game.
        Assert.Equal(int.Parse(id), game.OnlineGameId);
        Click("Play All");
        EndTurn();
        WaitFor(() => !OnlineInfoManager.Instance.IsBusy);

        // gus ends his turn at once: the turn's start is the state the board now shows.
        var turn = new GameDat(new StartGameInfo(game), new System.Collections.Generic.List<NetworkMessage> { new EndTurnNetworkMessage() });
        // Sends the other player's turn: both auth fields as 50, the board's current turn number,
        // and the serialized turn with this board's state as its start and an end-of-turn message
        // as its only message.
        Assert.Equal("OK", Post("/games/update", ("token", gus), ("id", id), ("p1auth", "50"), ("p2auth", "50"), ("gameturn", game.Turn.ToString()), ("gamedat", turn.Serialize())));
        WaitFor(() => game.currentPlayer == me);
        // After one turn from each side the count stands at 3, so the notice brought the other
        // turn onto the board.
        Assert.Equal(3, game.Turn);
    }

    [Fact]
    public void AHardMissionAwardsItsAvatarAndProgressIsSyncedThroughTheServer()
    {
        OnlineServer.Server.AddUser("hana", "pw");
        LogIn("hana");
        // Completing this level while logged in awards an avatar, which the server's profile then
        // lists.
        LevelManager.Instance.MarkComplete("levels/c6boss-hard");
        WaitFor(() => !OnlineInfoManager.Instance.IsBusy);
        Assert.Contains("avatar=\"Black Hole\"", Get("/games/user_profile?user_name=hana"));
        Network("Profile", "Level 1");
        Network("Sync", "Progress synced.");

        // Another device: no progress of its own until it syncs.
        PlayerPrefs.DeleteKey("SyncedData");
        // Clearing DataManager's private static instance and SyncedData leaves no local progress,
        // so the level reads as incomplete until Sync fetches it from the server.
        typeof(DataManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.False(LevelManager.IsLevelComplete("levels/c6boss-hard"));
        Network("Sync", "Progress synced.");
        Assert.True(LevelManager.IsLevelComplete("levels/c6boss-hard"));
    }

    [Fact]
    public void TheLeaderboardListsPlayersByWins()
    {
        OnlineServer.Server.AddUser("ivy", "pw");
        LogIn("ivy");
        Network("Leaderboard", "1. ");
        // The player's own row is marked after its win count.
        Assert.Contains(EngineHost.Drawn, t => t.Contains("ivy  0 wins  <- you"));
    }

    [Fact]
    public void AQuickMatchPairsTheNextPlayerIntoTheWaitingGame()
    {
        OnlineServer.Server.AddUser("jack", "pw");
        OnlineServer.Server.AddUser("kim", "pw");
        LogIn("jack");
        Click("New Game");
        Click("Short Turns");
        Click("Quick Match");
        // Quick Match with short turns leaves the player in a waiting game, and the server's
        // listing records turn_time 2.
        Network("Start", "[jack");
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith("[- Waiting for Joiner")));
        Assert.Contains("turn_time=\"2\"", Get("/games/list?token=" + Token("jack")));

        LogIn("kim");
        Click("New Game");
        Network("Start", "[kim");
        // The second player's Start joins that waiting game instead of opening one, so no waiting
        // row remains.
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith("[jack - jack's Turn")));
        Assert.DoesNotContain(EngineHost.Drawn, t => t.StartsWith("[- Waiting for Joiner"));
    }

    [Fact]
    public void TheLobbyShowsTheServersRefusalWhenTheLoginWasReplacedElsewhere()
    {
        OnlineServer.Server.AddUser("lena", "pw");
        LogIn("lena");
        // A login over HTTP issues a new token, and the client's old token is refused on its next
        // request.
        Token("lena"); // a login elsewhere replaces this session's token
        Network("Refresh", "Please log in again.");
    }

    [Fact]
    public void ANoticeThatEndsOnItsTurnIsRead()
    {
        // A notice with no message part leaves Msg null, with the id and turn read from its g: and
        // t: fields.
        PubservMessage msg = PubservMessage.Parse("g:12 t:3");
        Assert.Equal((12, 3, null), (msg.GameId, msg.GameTurn, msg.Msg));
    }

    [Fact]
    public void TurnNoticesComeAgainAfterTheirConnectionIsLost()
    {
        OnlineServer.Server.AddUser("mia", "pw");
        OnlineServer.Server.AddUser("nick", "pw");
        LogIn("mia");
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // Reflection reaches the notification client and its TcpClient so the socket can be closed
        // underneath it.
        object manager = OnlineInfoManager.Instance.mNotifyManager;
        object client = manager.GetType().GetField("mPubserv", flags).GetValue(manager);
        WaitFor(() => OnlineInfoManager.Instance.IsConnected);
        ((System.Net.Sockets.TcpClient)client.GetType().GetField("mClient", flags).GetValue(client)).Client.Close();
        // The connected flag must drop first and then return without the test doing anything more.
        WaitFor(() => !OnlineInfoManager.Instance.IsConnected);
        WaitFor(() => OnlineInfoManager.Instance.IsConnected);

        string nick = Token("nick");
        // A challenge posted after the reconnect arrives as a notice, showing the new connection
        // delivers.
        Assert.StartsWith("OK", Post("/games/start_challenge", ("token", nick), ("opp", "mia"), ("exp", "0")));
        WaitFor(() => Drawn("[nick has challenged you.]"));

        // A logout while the client waits to reconnect ends it for good.
        ((System.Net.Sockets.TcpClient)client.GetType().GetField("mClient", flags).GetValue(client)).Client.Close();
        // The short sleep lets the client notice the closed socket and start waiting to reconnect
        // before the logout.
        System.Threading.Thread.Sleep(100);
        OnlineInfoManager.Instance.Logout();
        // Gives any pending reconnect time to happen, so a Connected still false shows it never
        // does.
        System.Threading.Thread.Sleep(2000);
        Assert.False((bool)client.GetType().GetProperty("Connected").GetValue(client));
    }
}
