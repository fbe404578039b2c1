// Stand-in for the game's servers, which are not rebuilt: the web service (accounts, the lobby,
// games and their turns, profiles, synced progress, Steam sign-in and linking, push devices, the
// update version, the house ads and telemetry), the turn-notice service (one text line a
// notice, "x g:<game> t:<turn> msg:<text>") and the matchmaking service that serverlib talks to
// ("login", "matchmake", "gamemsg" frames); on the web service's port, the socket services
// (WsServer.cs). Everything is kept in memory, on 127.0.0.1.
// Registration codes and purchase checks always refuse: nothing is bought through this server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public partial class GameServer : IDisposable
{
    class User
    {
        public string Name, Password, Email, Token, SteamId, Avatar = "Scout", SyncedData = "";
        public List<string> Devices = new List<string>();
        public int Wins, Games;
    }

    class Game
    {
        public int Id, Turn = 1, CurrentPlayer = 1, Winner = -1, P1Auth = 50, P2Auth = 50, Exp, TurnTime = 1;
        public string P1, P2, Status, WinReason = "", Dat = "";
        public DateTime Last = DateTime.Now;
    }

    readonly HttpListener http = new HttpListener();
    readonly TcpListener pubserv, match;
    readonly CancellationTokenSource stop = new CancellationTokenSource();
    readonly object sync = new object();
    readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
    readonly List<Game> games = new List<Game>();
    readonly Dictionary<string, StreamWriter> subscribers = new Dictionary<string, StreamWriter>(StringComparer.OrdinalIgnoreCase);
    readonly List<(string name, StreamWriter writer)> waiting = new List<(string, StreamWriter)>();
    readonly Dictionary<string, StreamWriter[]> matches = new Dictionary<string, StreamWriter[]>();
    int nextGameId = 1;
    const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";
    readonly string telemetryAuth = Guid.NewGuid().ToString("N");

    // The version that latest-<platform>2.txt names.
    public string LatestVersion { get; set; } = "1.0";
    // The ad list: each ad's link, "#Package" for the game's own buy screens.
    public List<string> Ads { get; } = new List<string> { "#MainPackage", "#GambitsExpansion", "#CrisisBasesAndShips", "#CrisisEvents", "#CrisisHeroes", "#CrisisFleets", "https://cardgame.example/news" };
    // The telemetry events posted, as their JSON.
    public List<string> Events { get; } = new List<string>();
    public string[] DevicesOf(string name) { lock (sync) return users[name].Devices.ToArray(); }

    public int HttpPort { get; }
    // The web service's address, which the socket services share.
    public string Url => "http://127.0.0.1:" + HttpPort;
    public int PubservPort => ((IPEndPoint)pubserv.LocalEndpoint).Port;
    public int MatchPort => ((IPEndPoint)match.LocalEndpoint).Port;

    GameServer(int httpPort, int pubservPort, int matchPort)
    {
        HttpPort = httpPort;
        http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        http.Start();
        pubserv = new TcpListener(IPAddress.Loopback, pubservPort);
        pubserv.Start();
        match = new TcpListener(IPAddress.Loopback, matchPort);
        match.Start();
        Task.Run(ServeHttp);
        Task.Run(() => Accept(pubserv, Subscribe));
        Task.Run(() => Accept(match, Matchmaking));
    }

    public static GameServer Start(int httpPort, int pubservPort, int matchPort) => new GameServer(httpPort, pubservPort, matchPort);

    // A player account, as the account service would hold it.
    public void AddUser(string name, string password, string email = null)
    {
        lock (sync) users[name] = new User { Name = name, Password = password, Email = email ?? name + "@example.com" };
    }

    public void Dispose()
    {
        stop.Cancel();
        http.Close();
        pubserv.Stop();
        match.Stop();
    }

    async Task ServeHttp()
    {
        while (!stop.IsCancellationRequested)
        {
            HttpListenerContext ctx;
            try { ctx = await http.GetContextAsync(); }
            catch { return; }
            _ = ctx.Request.IsWebSocketRequest ? Task.Run(() => ServeSocket(ctx)) : Task.Run(() => Answer(ctx));
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        int status = 200;
        string body;
        try
        {
            var q = Fields(ctx.Request);
            lock (sync) body = Route(ctx.Request.Url.AbsolutePath, q, ref status);
        }
        catch (Exception ex)
        {
            status = 500;
            body = "EX " + ex.Message;
        }
        // Each ad's picture is a blank 1x1 PNG.
        byte[] bytes = ctx.Request.Url.AbsolutePath == "/ad.png" ? Convert.FromBase64String(BlankPng) : Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    // The query's and the form's fields, form-encoded or multipart.
    static Dictionary<string, string> Fields(HttpListenerRequest req)
    {
        var f = new Dictionary<string, string>();
        var query = HttpUtility.ParseQueryString(req.Url.Query);
        foreach (string k in query.AllKeys.Where(k => k != null)) f[k] = query[k];
        f["Authorization"] = req.Headers["Authorization"] ?? "";
        if (!req.HasEntityBody) return f;
        string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        if (req.ContentType != null && req.ContentType.StartsWith("multipart/form-data"))
        {
            string boundary = "--" + req.ContentType.Split("boundary=")[1].Trim('"');
            foreach (string part in text.Split(boundary).Skip(1))
            {
                int head = part.IndexOf("\r\n\r\n");
                if (head < 0) continue;
                string name = part.Substring(0, head).Split("name=")[1].Split(';', '\r')[0].Trim('"');
                f[name] = part.Substring(head + 4).TrimEnd('-', '\r', '\n');
            }
        }
        else
        {
            f["body"] = text;
            var form = HttpUtility.ParseQueryString(text);
            foreach (string k in form.AllKeys.Where(k => k != null)) f[k] = form[k];
        }
        return f;
    }

    string Route(string path, Dictionary<string, string> f, ref int status)
    {
        User me = ByToken(f.TryGetValue("token", out string token) ? token : null);
        string Field(string k) => f.TryGetValue(k, out string v) ? v : "";
        string Refuse(string msg, ref int code) { code = 400; return "EX " + msg; }
        User ByLogin(string login, string password)
        {
            User u = users.Values.FirstOrDefault(x => x.Email == login || x.Name == login);
            return u != null && u.Password == password ? u : null;
        }

        switch (path)
        {
            case "/Account/Login":
            {
                User u = ByLogin(Field("username"), Field("password"));
                if (u == null) return JsonSerializer.Serialize(new { success = false, responseData = new { message = "Invalid user name or password." } });
                u.Token = Guid.NewGuid().ToString("N");
                return LoginJson(u);
            }
            case "/Steam/AuthenticateUser":
            {
                User u = users.Values.FirstOrDefault(x => x.SteamId == Field("steamId"));
                // The auth ticket is only checked for being non-empty and is never validated with
                // Steam, so any non-empty ticket signs in the account linked to that Steam ID.
                if (u == null || Field("authTicket") == "")
                    return JsonSerializer.Serialize(new { success = false, responseData = new { message = "No account is linked to this Steam user." } });
                u.Token = Guid.NewGuid().ToString("N");
                return LoginJson(u);
            }
            case "/Steam/Link":
            {
                User u = ByLogin(Field("username"), Field("password"));
                if (u == null) return Refuse("Invalid user name or password.", ref status);
                u.SteamId = Field("insteamid");
                return "OK";
            }
            case "/Account/ConvertToken":
            {
                User u = ByToken(Field("oldToken"));
                return u == null ? Refuse("Unknown token.", ref status) : LoginJson(u);
            }
            case "/Steam/CreateAccount":
                if (Field("Username") == "" || users.ContainsKey(Field("Username"))) return Refuse("That name is taken.", ref status);
                AddUser(Field("Username"), Field("Password"), Field("Email"));
                return "OK";
            case "/reset_password":
            {
                // No mail is sent and the password stays as it was, even though the reply says a
                // new one has been sent.
                User u = users.Values.FirstOrDefault(x => x.Email == Field("login") || x.Name == Field("login"));
                return u == null ? "EX No account uses " + Field("login") + "." : "OK A new password has been sent to " + u.Email + ".";
            }
            case "/change_password":
                if (me == null) return "EX Please log in again.";
                me.Password = Field("pwd");
                return "OK";
            case "/matcher": return HttpMatcher(Field("body"));
            case "/games/validate_code": return "EX This code is not valid.";
            case "/games/register_user": return "EX Registration needs a valid code.";
            case "/check_purchase": return "0";
            case "/games/register_purchase": return Refuse(Field("reg_method") == "regcode" ? "This code is not valid." : "No purchase is recorded.", ref status);
            case "/games/activate_purchases":
            case "/Steam/SyncDlcs": return "EX No purchase is recorded.";
            case "/register_android_device":
            case "/register_ios_device":
                if (me == null) return Refuse("Please log in again.", ref status);
                me.Devices.Remove(Field("old_device_token"));
                if (!me.Devices.Contains(Field("device_token"))) me.Devices.Add(Field("device_token"));
                return "OK";
            case "/deregister_android_device":
            case "/deregister_ios_device":
                foreach (User u in users.Values) u.Devices.Remove(Field("device_token"));
                return "OK";
            case "/telemetry/token":
                return JsonSerializer.Serialize(new { token = new { sendUrl = Url + "/telemetry/events", auth = telemetryAuth } });
            case "/telemetry/events":
                if (Field("Authorization") != telemetryAuth) return Refuse("Not authorized.", ref status);
                Events.Add(Field("body"));
                return "OK";
            case "/games/user_profile":
            case "/games/user_profile_full":
            {
                if (!users.TryGetValue(Field("user_name"), out User u)) return "EX No such player.";
                return string.Format("<profile name=\"{0}\" level=\"{1}\" stars=\"{2}\" total_stars=\"{3}\" wins=\"{4}\" games=\"{5}\" avatar=\"{6}\"/>",
                    u.Name, 1 + u.Wins / 5, u.Wins % 5, 5, u.Wins, u.Games, u.Avatar);
            }
            case "/games/choose_avatar":
            case "/games/achieve_avatar":
                if (me == null) return "EX Please log in again.";
                me.Avatar = Field("avatar_name");
                return "OK";
            case "/load_singledat": return me == null ? "EX Please log in again." : me.SyncedData;
            case "/save_singledat":
                if (me == null) return "EX Please log in again.";
                me.SyncedData = Field("dat");
                return "OK";
            case "/leaderboard":
                return "<leaderboard>" + string.Concat(users.Values.OrderByDescending(u => u.Wins).Select((u, i) =>
                    string.Format("<entry rank=\"{0}\" name=\"{1}\" wins=\"{2}\"/>", i + 1, u.Name, u.Wins))
                    .Skip(int.Parse(Field("start"))).Take(int.Parse(Field("page_size")))) + "</leaderboard>";
            case "/games/list":
                return me == null ? "EX Please log in again." : GameList(me, Field("gameid"));
            case "/games/start_game":
            {
                if (me == null) return "EX Please log in again.";
                Game open = games.FirstOrDefault(g => g.Status == "waitjoin" && g.P1 != me.Name);
                if (open == null)
                {
                    games.Add(new Game { Id = nextGameId++, P1 = me.Name, P2 = "", Status = "waitjoin", TurnTime = int.Parse(Field("turn_time")), Exp = int.Parse(Field("exp")) });
                    return "OK Waiting for an opponent.";
                }
                open.P2 = me.Name;
                open.Status = "waitstart";
                Notify(open.P1, open, me.Name + " joined your game.");
                return "OK " + open.Id;
            }
            case "/games/start_challenge":
            {
                if (me == null) return "EX Please log in again.";
                if (!users.ContainsKey(Field("opp"))) return "EX No player is called " + Field("opp") + ".";
                var g = new Game { Id = nextGameId++, P1 = me.Name, P2 = users[Field("opp")].Name, Status = "challenge", Exp = int.Parse(Field("exp")) };
                games.Add(g);
                Notify(g.P2, g, me.Name + " has challenged you.");
                return "OK " + g.Id;
            }
            case "/games/accept_challenge":
            case "/games/reject_challenge":
            {
                Game g = me == null ? null : games.FirstOrDefault(x => x.Id.ToString() == Field("id") && x.P2 == me.Name && x.Status == "challenge");
                if (g == null) return "EX There is no such challenge.";
                g.Status = path.EndsWith("accept_challenge") ? "waitstart" : "challenge_rejected";
                Notify(g.P1, g, me.Name + (g.Status == "waitstart" ? " accepted your challenge." : " rejected your challenge."));
                return "OK";
            }
            case "/games/update":
            {
                Game g = me == null ? null : games.FirstOrDefault(x => x.Id.ToString() == Field("id") && (x.P1 == me.Name || x.P2 == me.Name));
                if (g == null) return "EX There is no such game.";
                g.Dat = Field("gamedat");
                g.P1Auth = int.Parse(Field("p1auth"));
                g.P2Auth = int.Parse(Field("p2auth"));
                g.Turn = int.Parse(Field("gameturn"));
                g.CurrentPlayer = g.CurrentPlayer == 1 ? 2 : 1;
                g.Status = "inprogress";
                g.Last = DateTime.Now;
                if (g.P1Auth <= 0 || g.P2Auth <= 0) EndGame(g);
                Notify(g.CurrentPlayer == 1 ? g.P1 : g.P2, g, "It is your turn against " + me.Name + ".");
                return "OK";
            }
            default:
                if (path.StartsWith("/games/"))
                {
                    Game g = games.FirstOrDefault(x => "/games/" + x.Id == path);
                    return g == null || me == null ? "EX There is no such game." : g.Dat;
                }
                if (path.StartsWith("/latest-")) return LatestVersion;
                if (path == "/ad.png") return "";
                if (path.StartsWith("/ads-"))
                    return "<ads>" + string.Concat(Ads.Select(a => "<ad url=\"" + a + "\" image=\"" + Url + "/ad.png?" + HttpUtility.UrlEncode(a) + "\"/>")) + "</ads>";
                if (path.StartsWith("/Notification/")) return "OK " + Guid.NewGuid().ToString("N");
                status = 404;
                return "EX Not found";
        }
    }

    User ByToken(string token) => string.IsNullOrEmpty(token) ? null : users.Values.FirstOrDefault(u => u.Token == token);

    static string LoginJson(User u) => JsonSerializer.Serialize(new
    {
        success = true,
        responseData = new { message = "Welcome back, " + u.Name + ".", userName = u.Name, email = u.Email, token = u.Token, secondaryToken = u.Token },
    });

    void EndGame(Game g)
    {
        g.Status = "ended";
        g.Winner = g.P1Auth > 0 ? 1 : 2;
        g.WinReason = "defeat";
        users[g.Winner == 1 ? g.P1 : g.P2].Wins++;
        users[g.P1].Games++;
        users[g.P2].Games++;
    }

    string GameList(User me, string only)
    {
        var sb = new StringBuilder();
        var mine = games.Where(g => (g.P1 == me.Name || g.P2 == me.Name) && (only == "" || only == "-1" || g.Id.ToString() == only)).ToList();
        sb.AppendFormat("<list level=\"{0}\" stars=\"{1}\" total_stars=\"5\" avatar=\"{2}\" active_count=\"{3}\" exp=\"0\"><games>",
            1 + me.Wins / 5, me.Wins % 5, me.Avatar, mine.Count(g => g.Status != "ended"));
        foreach (Game g in mine)
            sb.AppendFormat("<game id=\"{0}\" status=\"{1}\" lastagosecs=\"{2}\" p1=\"{3}\" p2=\"{4}\" p1auth=\"{5}\" p2auth=\"{6}\" turn=\"{7}\" currentplayer=\"{8}\" winner=\"{9}\" win_reason=\"{10}\" exp=\"{11}\" turn_time=\"{12}\"/>",
                g.Id, g.Status, (int)(DateTime.Now - g.Last).TotalSeconds, g.P1, g.P2, g.P1Auth, g.P2Auth, g.Turn, g.CurrentPlayer, g.Winner, g.WinReason, g.Exp, g.TurnTime);
        return sb.Append("</games></list>").ToString();
    }

    // A turn notice to a subscribed player, and to their informer, if they are listening.
    void Notify(string name, Game g, string text)
    {
        Inform(name, g, text);
        lock (subscribers)
            if (subscribers.TryGetValue(name, out StreamWriter w))
            {
                try { w.WriteLine("x g:" + g.Id + " t:" + g.Turn + " msg:" + text); }
                catch (IOException) { subscribers.Remove(name); }
            }
    }

    async Task Accept(TcpListener listener, Action<TcpClient> serve)
    {
        while (!stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch { return; }
            _ = Task.Run(() => serve(client));
        }
    }

    // The first line a subscriber sends is the player's name; notices for them go down the same connection.
    void Subscribe(TcpClient client)
    {
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        string name = reader.ReadLine();
        if (name == null) return;
        lock (subscribers) subscribers[name] = writer;
        try { while (reader.ReadLine() != null) { } }
        catch (IOException) { }
        lock (subscribers) if (subscribers.TryGetValue(name, out var w) && w == writer) subscribers.Remove(name);
    }

    // serverlib's line protocol: "login NAME", "matchmake", and "gamemsg ID SEQ" frames ended by
    // "//END//", which go to the other player of that game.
    void Matchmaking(TcpClient client)
    {
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        string name = null;
        try
        {
            for (string line; (line = reader.ReadLine()) != null;)
            {
                string[] p = line.Split(' ');
                if (p[0] == "login" && p.Length > 1)
                {
                    name = p[1];
                    writer.WriteLine("login OK");
                }
                else if (p[0] == "matchmake" && name != null)
                {
                    lock (waiting)
                    {
                        var other = waiting.FirstOrDefault(w => w.name != name);
                        if (other.writer == null)
                        {
                            waiting.Add((name, writer));
                            continue;
                        }
                        waiting.Remove(other);
                        string id = "m" + Interlocked.Increment(ref nextGameId);
                        lock (matches) matches[id] = new[] { other.writer, writer };
                        other.writer.WriteLine("game server " + id + " " + name);
                        writer.WriteLine("game client " + id + " " + other.name);
                    }
                }
                else if (p[0] == "gamemsg" && p.Length > 2)
                {
                    var body = new List<string>();
                    for (string b; (b = reader.ReadLine()) != null && b != "//END//";) body.Add(b);
                    StreamWriter[] both;
                    lock (matches) matches.TryGetValue(p[1], out both);
                    StreamWriter to = both?.FirstOrDefault(w => w != writer);
                    if (to != null) lock (to) to.Write(line + "\n" + string.Join("\n", body) + "\n//END//\n");
                }
            }
        }
        catch (IOException) { }
    }
}
