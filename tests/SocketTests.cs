/*
 * Tests of the online socket components against a running game server reached at GAME_SERVER_URL:
 * a WebSocket matcher, a game channel, a turn informer, an HTTP matcher and a single web call.
 * Each player logs in through the server's HTTP login to get a token, then gets a fresh set of
 * components under one root object. Waits run real frames with sleeps between them, and the engine
 * log is collected so a failed wait prints it. Dispose unhooks the log and destroys every player's
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The socket components, as SocketScene joins them, against the game server stand-in that
// OnlineServer starts: one set of components for each player.
public class SocketTests : EngineTest, IDisposable
{
    /// <summary>
    /// One HttpClient is shared by all the tests.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    /// <summary>
    /// The server's base address comes from the environment, and request paths are appended to it.
    /// </summary>
    static readonly string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
    readonly List<GameObject> players = new List<GameObject>();
    readonly List<string> log = new List<string>();

    // A frame has run, as it has in the program by the time anything connects.
    public SocketTests()
    {
        // The log handler is hooked before the first frame, so that frame's messages are kept too.
        Application.logMessageReceived += Log;
        EngineHost.RunFrames(1);
    }

    void Log(string text, string trace, LogType type) => log.Add(text);

    public void Dispose()
    {
        Application.logMessageReceived -= Log;
        foreach (GameObject p in players) UnityEngine.Object.Destroy(p);
    }

    /// <summary>
    /// Sends the fields form-encoded and blocks until the reply body arrives. An error status is
    /// not thrown: its body comes back like any other.
    /// </summary>
    static string Post(string path, params (string, string)[] fields) =>
        http.PostAsync(url + path, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))))
            .Result.Content.ReadAsStringAsync().Result;

    static string Token(string name)
    {
        // The user is added to the server with a fixed password, then logs in over HTTP. The token
        // is read from responseData.token in the JSON reply.
        OnlineServer.Server.AddUser(name, "pw");
        return JObject.Parse(Post("/Account/Login", ("username", name), ("password", "pw")))["responseData"]["token"].ToString();
    }

    // A player logs in, and their components are built.
    GameObject Player(string name)
    {
        // The login is recorded before the components are built, so the token is already in place
        // when they start.
        LoginInfo.Instance.RecordLogin(name, Token(name));
        var root = new GameObject(name);
        players.Add(root);
        SocketScene.Build(root.transform);
        return root;
    }

    // A player who looks for a game on the WebSocket matcher, sent Connect as `send WsMatcher Connect`
    // sends it; the game found comes in game[0].
    GameObject Seek(string name, WsGameItem[] game)
    {
        GameObject p = Player(name);
        // The listener is added before Connect is sent, so a fast answer is not missed.
        p.GetComponentInChildren<WsMatcherConnect>().onGameCreated.AddListener(g => game[0] = g);
        p.GetComponentInChildren<WsMatcherConnect>().SendMessage("Connect");
        return p;
    }

    // Frames run at their pace in real time while the server answers, as the components' timeouts
    // count the frames' time.
    void WaitFor(Func<bool> done)
    {
        for (DateTime end = DateTime.Now.AddSeconds(8); !done() && DateTime.Now < end;)
        {
            EngineHost.RunFrames(1);
            // Each pass runs one frame, then sleeps for that frame's length. The 8-second limit is
            // real time, and a failure prints the collected log.
            Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
        Assert.True(done(), string.Join("\n", log));
    }

    [Fact]
    public void TheMatcherPairsTwoPlayersAndTheGameChannelHandsAMoveToTheOther()
    {
        WsGameItem[] ann = new WsGameItem[1], bob = new WsGameItem[1];
        var got = new List<string>();
        foreach (GameObject p in new[] { Seek("sock_ann", ann), Seek("sock_bob", bob) })
        {
            var channel = p.GetComponentInChildren<WsGameConnect>();
            channel.onGameInitial.AddListener(s => got.Add(p.name + " initial " + s));
            channel.onGameMove.AddListener(s => got.Add(p.name + " move " + s));
        }
        // Each player's channel reports its initial state once, so two entries mean both channels
        // have opened the game.
        WaitFor(() => got.Count == 2);
        Assert.Equal(ann[0].WsGameId, bob[0].WsGameId);
        Assert.Equal(new[] { "sock_ann", "sock_bob" }, new[] { ann[0].P1, ann[0].P2 }.OrderBy(n => n));
        // Both sides received the same players, seed and move token.
        Assert.Equal(ann[0].P1 + ann[0].P2 + ann[0].Seed + ann[0].MoveToken, bob[0].P1 + bob[0].P2 + bob[0].Seed + bob[0].MoveToken);
        string token = ann[0].MoveToken;
        // The first player's move is sent raw over its own socket, carrying the current move
        // token.
        players[0].GetComponentInChildren<WsGameConnect>().wsUnity.Send("{\"token\":\"" + token + "\",\"payload\":\"play Scout\"}");
        // The wait ends once the token has changed and both sides hold the same new one.
        WaitFor(() => got.Count == 3 && ann[0].MoveToken != token && ann[0].MoveToken == bob[0].MoveToken);
        // Only the other player receives the move as a move event. The entries are sorted because
        // the two players' events arrive in no fixed order.
        Assert.Equal(new[] { "sock_ann initial []", "sock_bob initial []", "sock_bob move play Scout" }, got.OrderBy(s => s));
        // SenderIdx is the mover's place among P1 and P2: 0 when the first player is P1, otherwise
        // 1.
        Assert.Equal(ann[0].P1 == "sock_ann" ? 0 : 1, bob[0].SenderIdx);
    }

    [Fact]
    public void TheInformerReceivesTheTurnNoticesOfItsPlayer()
    {
        Player("sock_ann");
        // A message naming the player shows that the informer is connected before the challenge
        // goes out.
        WaitFor(() => log.Any(t => t.StartsWith("[WsInformerConnect] [OnMessage]") && t.Contains("\"name\":\"sock_ann\"")));
        // The second player challenges the first over HTTP, and the first player's informer then
        // reports it.
        Assert.StartsWith("OK", Post("/games/start_challenge", ("token", Token("sock_bob")), ("opp", "sock_ann"), ("exp", "0")));
        WaitFor(() => log.Any(t => t.StartsWith("[WsInformerConnect] [OnMessage]") && t.Contains("sock_bob has challenged you.")));
    }

    [Fact]
    public void TheHttpMatcherFindsAGameByPolling()
    {
        var games = new List<WsGameItem>();
        foreach (string name in new[] { "sock_ann", "sock_bob" })
        {
            var matcher = Player(name).GetComponentInChildren<HTTPMatcherConnect>();
            matcher.onGameCreated.AddListener(games.Add);
            matcher.Connect();
        }
        WaitFor(() => games.Count == 2);
        Assert.Equal(games[0].WsGameId, games[1].WsGameId);
        Assert.Equal(new[] { "sock_ann", "sock_bob" }, new[] { games[0].P1, games[0].P2 }.OrderBy(n => n));
    }

    [Fact]
    public void AnHttpRequestThatGetsNoAnswerTimesOutAfterItsTime()
    {
        // The listener takes the connection into its backlog but never reads or answers it, so the
        // request hangs.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        GameObject ann = Player("sock_ann");
        var call = ann.GetComponentInChildren<WwwCall>();
        call.settings.ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
        call.endpoint = "/matcher";
        var matcher = ann.GetComponentInChildren<HTTPMatcherConnect>();
        int done = 0;
        matcher.StopSendingEvent.AddListener(() => done++);
        matcher.Connect();
        // Half a second before sendingTimeout nothing has stopped. One second later the stop event
        // has fired exactly once and the text shows the timeout.
        RunSeconds(matcher.sendingTimeout - 0.5f);
        Assert.Equal(0, done);
        RunSeconds(1);
        Assert.Equal(1, done);
        Assert.Equal("timeout", ann.GetComponentInChildren<Text>().text);
        // The request did reach the port: its first line is a POST to the endpoint with a ts
        // query.
        using (TcpClient request = silent.AcceptTcpClient())
            Assert.StartsWith("POST /matcher?ts=", new StreamReader(request.GetStream()).ReadLine());
        silent.Stop();
    }

    [Fact]
    public void TheWebSocketMatcherReconnectsAfterTheServerClosesItsSocket()
    {
        WsGameItem[] ann = new WsGameItem[1], bob = new WsGameItem[1];
        var matcher = Seek("sock_ann", ann).GetComponentInChildren<WsMatcherConnect>();
        int opened = 0, lost = 0;
        matcher.onConnected.AddListener(() => opened++);
        WaitFor(() => opened == 1);
        // The disconnect listener is added only after the first open, so only the drop below is
        // counted.
        matcher.onDisconnect.AddListener(() => lost++);
        // The server drops every socket, and the matcher must open a new one by itself, which
        // shows as a second onConnected.
        OnlineServer.Server.DropSockets();
        WaitFor(() => opened == 2);
        Assert.NotEqual(0, lost);
        // The login went again with the new socket: the next player is paired with this one.
        Seek("sock_bob", bob);
        WaitFor(() => ann[0] != null && bob[0] != null);
        Assert.Equal(ann[0].WsGameId, bob[0].WsGameId);
    }
}
