using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

// The game server stand-in, started once for all tests on free loopback ports, before the game's
// classes read their server settings.
static class OnlineServer
{
    public static GameServer Server;

    [ModuleInitializer]
    internal static void Start()
    {
        Server = GameServer.Start(FreePort(), FreePort(), FreePort());
        string url = Server.Url;
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Environment.SetEnvironmentVariable("GAME_API_URL", url);
        Environment.SetEnvironmentVariable("GAME_PUBSERV_PORT", Server.PubservPort.ToString());
        Environment.SetEnvironmentVariable("GAME_MATCH_SERVER", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_MATCH_PORT", Server.MatchPort.ToString());
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
