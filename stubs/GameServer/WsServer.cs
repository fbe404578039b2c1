// Stand-in for the game's socket services, on the web service's port: the WebSocket matcher
// (/ws/matcher) and the HTTP matcher (/matcher) share one queue and pair two players into a game;
// the game channel (/ws/game/<seat>) hands each move to the other player with the next move token
// and the turn timer; the informer (/ws/informer) passes on the player's turn notices. Sockets
// answer "ping" with "pong". Everything is kept in memory, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

public partial class GameServer
{
    class Peer
    {
        public WebSocket Ws;
        public string Path;
        public Task Sending = Task.CompletedTask;
    }

    // A player looking for a game: on a socket, or polling over HTTP under a match id.
    class Seeker
    {
        public string Name, Avatar, MatchId;
        public Peer Socket;
        public DateTime Seen = DateTime.Now;
        public object Game;
    }

    class SocketGame
    {
        public string Id, Token = Guid.NewGuid().ToString("N");
        public int Seed = Random.Shared.Next(), LastSender = -1;
        public string[] Names, Avatars, Seats = { Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N") };
        public Peer[] Joined = new Peer[2];
        public List<JsonElement> Moves = new List<JsonElement>();
        public DateTime Last = DateTime.Now;
    }

    const int TurnSeconds = 90;
    static readonly JsonSerializerOptions skipNulls = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
    readonly List<Peer> peers = new List<Peer>();
    readonly List<Seeker> seekers = new List<Seeker>();
    readonly Dictionary<string, Seeker> searches = new Dictionary<string, Seeker>();
    readonly Dictionary<string, (SocketGame game, int idx)> seats = new Dictionary<string, (SocketGame, int)>();
    readonly Dictionary<string, Peer> informers = new Dictionary<string, Peer>(StringComparer.OrdinalIgnoreCase);

    // Closes every open socket from the server's side, as a restart of the socket services would;
    // the games stay.
    public void DropSockets()
    {
        lock (sync) foreach (Peer p in peers) Close(p, WebSocketCloseStatus.EndpointUnavailable, "The server is restarting.");
    }

    async Task ServeSocket(HttpListenerContext ctx)
    {
        var peer = new Peer { Path = ctx.Request.Url.AbsolutePath };
        if (peer.Path != "/ws/matcher" && peer.Path != "/ws/informer" && !peer.Path.StartsWith("/ws/game/"))
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.Close();
            return;
        }
        try
        {
            peer.Ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
            lock (sync) peers.Add(peer);
            for (string text; (text = await Receive(peer.Ws)) != null;)
                if (text == "ping") Send(peer, "pong");
                else lock (sync) Handle(peer, text);
            Close(peer, WebSocketCloseStatus.NormalClosure, "");
        }
        catch (Exception) { }
        lock (sync)
        {
            peers.Remove(peer);
            seekers.RemoveAll(s => s.Socket == peer);
            foreach (var k in informers.Where(i => i.Value == peer).ToList()) informers.Remove(k.Key);
            foreach (var s in seats.Values) if (s.game.Joined[s.idx] == peer) s.game.Joined[s.idx] = null;
        }
    }

    static async Task<string> Receive(WebSocket ws)
    {
        var buffer = new byte[4096];
        var text = new MemoryStream();
        WebSocketReceiveResult r;
        do
        {
            r = await ws.ReceiveAsync(buffer, CancellationToken.None);
            if (r.MessageType == WebSocketMessageType.Close) return null;
            text.Write(buffer, 0, r.Count);
        } while (!r.EndOfMessage);
        return Encoding.UTF8.GetString(text.ToArray());
    }

    // Each socket's sends and its close go out one after another.
    void Queue(Peer p, Func<WebSocket, Task> op)
    {
        lock (p) p.Sending = p.Sending.ContinueWith(_ => op(p.Ws)).Unwrap();
    }

    void Send(Peer p, object message)
    {
        byte[] data = Encoding.UTF8.GetBytes(message as string ?? JsonSerializer.Serialize(message, skipNulls));
        Queue(p, ws => ws.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None));
    }

    void Close(Peer p, WebSocketCloseStatus status, string reason) =>
        Queue(p, ws => ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived ? ws.CloseOutputAsync(status, reason, CancellationToken.None) : Task.CompletedTask);

    static string Str(JsonElement m, string key) =>
        m.ValueKind == JsonValueKind.Object && m.TryGetProperty(key, out JsonElement v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString()) : null;

    void Handle(Peer peer, string text)
    {
        if (peer.Path == "/ws/matcher" && text == "logout")
        {
            seekers.RemoveAll(s => s.Socket == peer);
            Close(peer, WebSocketCloseStatus.NormalClosure, "Logged out.");
            return;
        }
        JsonElement m;
        try { m = JsonDocument.Parse(text).RootElement; }
        catch (JsonException) { return; }
        if (peer.Path.StartsWith("/ws/game/"))
        {
            PlayMove(peer, m);
            return;
        }
        User u = ByToken(Str(m, "login"));
        if (u == null) Close(peer, WebSocketCloseStatus.PolicyViolation, "Please log in again.");
        else if (peer.Path == "/ws/matcher") Seek(new Seeker { Name = u.Name, Avatar = Str(m, "avatar"), Socket = peer });
        else
        {
            informers[u.Name] = peer;
            Send(peer, new { login = "OK", name = u.Name });
        }
    }

    // A turn notice, to the player's informer if it is connected.
    void Inform(string name, Game g, string text)
    {
        lock (sync) if (informers.TryGetValue(name, out Peer p)) Send(p, new { notice = text, game = g.Id, turn = g.Turn });
    }

    // The HTTP matcher: a request without a match id starts a search; with one, it asks after it.
    string HttpMatcher(string body)
    {
        JsonElement m = JsonDocument.Parse(body).RootElement;
        User u = ByToken(Str(m, "token"));
        if (u == null) return JsonSerializer.Serialize(new { Result = "Please log in again." });
        string id = Str(m, "matchid");
        Seeker s;
        if (string.IsNullOrEmpty(id))
        {
            s = new Seeker { Name = u.Name, Avatar = Str(m, "avatar"), MatchId = Guid.NewGuid().ToString("N") };
            searches[s.MatchId] = s;
            Seek(s);
        }
        else if (!searches.TryGetValue(id, out s) || s.Name != u.Name) return JsonSerializer.Serialize(new { Result = "OK" });
        s.Seen = DateTime.Now;
        if (s.Game != null) searches.Remove(s.MatchId);
        return JsonSerializer.Serialize(new { Result = "OK", Matchid = s.MatchId, GameDetails = s.Game }, skipNulls);
    }

    // The first player still waiting (a socket still open, or a search polled within 30 s) is
    // paired with this one; else this one waits. A player waits in one place at a time.
    void Seek(Seeker s)
    {
        seekers.RemoveAll(x => x.Name == s.Name || (x.Socket != null ? x.Socket.Ws.State != WebSocketState.Open : (DateTime.Now - x.Seen).TotalSeconds > 30));
        Seeker other = seekers.FirstOrDefault();
        if (other == null)
        {
            seekers.Add(s);
            return;
        }
        seekers.Remove(other);
        var g = new SocketGame { Id = "w" + Interlocked.Increment(ref nextGameId), Names = new[] { other.Name, s.Name }, Avatars = new[] { other.Avatar, s.Avatar } };
        Seeker[] both = { other, s };
        for (int i = 0; i < 2; i++)
        {
            seats[g.Seats[i]] = (g, i);
            both[i].Game = new
            {
                g.Id, MoveToken = g.Token, CurrentPlayerIdx = 0, TimerValue = (float)TurnSeconds, g.Seed, P1 = g.Names[0], P2 = g.Names[1], A1 = g.Avatars[0], A2 = g.Avatars[1],
                HttpUrl = Url + "/", WsUrl = "ws" + Url.Substring(4) + "/ws/game/" + g.Seats[i],
            };
            if (both[i].Socket != null) Send(both[i].Socket, both[i].Game);
        }
    }

    // On the game channel, {"game":ID,"start_seq":N} joins the seat and gets the moves from N on as
    // "initial"; {"token":MOVETOKEN,"payload":MOVE} with the current token is a move: the other
    // player gets it, and both get the next token and the timer.
    void PlayMove(Peer peer, JsonElement m)
    {
        if (!seats.TryGetValue(peer.Path.Substring("/ws/game/".Length), out var seat) || Str(m, "game") != null && Str(m, "game") != seat.game.Id)
        {
            Close(peer, WebSocketCloseStatus.PolicyViolation, "No such game.");
            return;
        }
        SocketGame g = seat.game;
        float timer = (float)Math.Max(0, TurnSeconds - (DateTime.Now - g.Last).TotalSeconds);
        if (Str(m, "game") != null)
        {
            g.Joined[seat.idx] = peer;
            int from = int.TryParse(Str(m, "start_seq"), out int n) ? Math.Clamp(n, 0, g.Moves.Count) : 0;
            Send(peer, new { token = g.Token, timer, senderIdx = g.LastSender, initial = g.Moves.Skip(from).ToArray() });
        }
        else if (g.Joined[seat.idx] == peer && Str(m, "token") == g.Token && m.TryGetProperty("payload", out JsonElement move))
        {
            g.Moves.Add(move.Clone());
            g.Token = Guid.NewGuid().ToString("N");
            g.Last = DateTime.Now;
            g.LastSender = seat.idx;
            for (int i = 0; i < 2; i++)
                if (g.Joined[i] != null)
                    Send(g.Joined[i], new { token = g.Token, timer = (float)TurnSeconds, senderIdx = seat.idx, payload = i == seat.idx ? (JsonElement?)null : move.Clone() });
        }
    }
}
