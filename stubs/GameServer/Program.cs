// Stand-in for the game's servers (not rebuilt): run it to point the program at this machine.
// Usage: dotnet run --project stubs/GameServer -- [HTTP_PORT PUBSERV_PORT MATCH_PORT] [--user NAME:PASSWORD ...] [--latest VERSION]
using System;
using System.Linq;

static class Program
{
    static void Main(string[] args)
    {
        int[] ports = args.TakeWhile(a => !a.StartsWith("--")).Select(int.Parse).ToArray();
        using (var server = GameServer.Start(ports.Length > 0 ? ports[0] : 8080, ports.Length > 1 ? ports[1] : 5712, ports.Length > 2 ? ports[2] : 7071))
        {
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--user")
                {
                    string[] u = args[i + 1].Split(':');
                    server.AddUser(u[0], u[1]);
                }
                else if (args[i] == "--latest") server.LatestVersion = args[i + 1];
            Console.WriteLine("game server stand-in on 127.0.0.1: http " + server.HttpPort + ", turn notices " + server.PubservPort + ", matchmaking " + server.MatchPort);
            Console.WriteLine("for the program: GAME_SERVER_URL=" + server.Url + " GAME_API_URL=" + server.Url
                + " GAME_SERVER_HOST=127.0.0.1 GAME_PUBSERV_PORT=" + server.PubservPort + " GAME_MATCH_SERVER=127.0.0.1 GAME_MATCH_PORT=" + server.MatchPort
                + " GAME_AD_URL=" + server.Url + "/ads GAME_TELEMETRY_URL=" + server.Url + "/telemetry/token");
            Console.WriteLine("press Enter to stop");
            Console.ReadLine();
        }
    }
}
