/*
 * Tests of the server library client: logging in, being matched into a game, passing game
 * messages, and reporting a dropped connection or a refused connect. The callbacks can run on
 * other threads, so the counters use Interlocked, the collections are concurrent, and WaitFor
 * polls until a condition holds. Private fields and a private callback are reached by reflection
 * to break or refuse a connection on purpose.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using serverlib;
using Xunit;

public class ServerlibTests
{
    static void WaitFor(Func<bool> done)
    {
        // Polls up to 500 times at 10 ms, about five seconds, then asserts the condition once more
        // so a timeout fails the test.
        for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(10);
        Assert.True(done());
    }

    [Fact]
    public void TwoPlayersLogInAreMatchedAndExchangeGameMessages()
    {
        var ann = new SrServerConnection();
        var ben = new SrServerConnection();
        int loggedIn = 0;
        ann.Login("ann", () => Interlocked.Increment(ref loggedIn), () => { });
        ben.Login("ben", () => Interlocked.Increment(ref loggedIn), () => { });
        // The count reaches 2 only once both logins have reported success.
        WaitFor(() => loggedIn == 2);

        var games = new ConcurrentDictionary<string, SrGameConnection>();
        var received = new ConcurrentQueue<string>();
        ann.Matchmake(g => games["ann"] = g);
        ben.Matchmake(g => games["ben"] = g);
        WaitFor(() => games.Count == 2);
        Assert.Equal(games["ann"].GameId, games["ben"].GameId);
        Assert.Equal("ben", games["ann"].OtherPlayerName);
        // Of the two ends of a match, exactly one is the server.
        Assert.NotEqual(games["ann"].IsServer, games["ben"].IsServer);

        // Each record starts with the receiver's OtherPlayerName, which is the sender's name, so
        // the list shows who sent each message.
        foreach (var g in games.Values) g.OnRcvMsg = (game, msg) => received.Enqueue(game.OtherPlayerName + "<" + msg);
        var first = games["ann"].IsServer ? games["ann"] : games["ben"];
        var second = first == games["ann"] ? games["ben"] : games["ann"];
        // The server side sends first, and each message is awaited before the next is sent, which
        // keeps the order in the queue fixed.
        first.SendGameMsg("play Scout");
        WaitFor(() => received.Count == 1);
        second.SendGameMsg("end turn");
        WaitFor(() => received.Count == 2);
        Assert.Equal(new[] { second.OtherPlayerName + "<play Scout", first.OtherPlayerName + "<end turn" }, received.ToArray());
        ann.Disconnect();
        ben.Disconnect();
    }

    [Fact]
    public void ALostConnectionIsReportedAsADisconnect()
    {
        var conn = new SrServerConnection();
        int loggedIn = 0, disconnected = 0;
        conn.Login("lost", () => loggedIn++, () => { });
        WaitFor(() => loggedIn == 1);
        // The disconnect callback is set only after the login has succeeded, so only the later
        // loss is counted.
        conn.DisconnectCallback = () => disconnected++;

        // The line goes dead under the pending read.
        var client = (System.Net.Sockets.TcpClient)typeof(SrServerConnection).GetField("mClient", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(conn);
        client.Close();
        WaitFor(() => disconnected == 1);
    }

    [Fact]
    public void ARefusedConnectionReachesTheLoginFailure()
    {
        // Login's connect, made to a port that no server holds (Login's own goes to the test server).
        var none = new TcpListener(IPAddress.Loopback, 0);
        // Starting on port 0 takes a free port, and stopping frees it again, so nothing listens
        // there and the connect is refused.
        none.Start();
        none.Stop();
        var conn = new SrServerConnection();
        var client = new TcpClient(AddressFamily.InterNetwork);
        int failed = 0;
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        // The client and the failure callback are placed in the fields the test reads back by
        // reflection, and the private connect handler is bound as the AsyncCallback, so the
        // refusal goes through the same handler as a normal login.
        typeof(SrServerConnection).GetField("mClient", flags).SetValue(conn, client);
        typeof(SrServerConnection).GetField("mConnectFailureCallback", flags).SetValue(conn, (SrCallback)(() => failed++));
        var connected = typeof(SrServerConnection).GetMethod("TcpClient_Connected", flags).CreateDelegate<AsyncCallback>(conn);
        client.BeginConnect(IPAddress.Loopback, ((IPEndPoint)none.LocalEndpoint).Port, connected, client);
        WaitFor(() => failed == 1);
    }
}
