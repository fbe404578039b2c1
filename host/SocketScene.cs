// The socket components, made by hand as a scene would hold them: the WebSocket matcher, the game
// channel, the informer and the HTTP matcher (over a WwwCall), at the server that GAME_SERVER_URL
// names. A game found by either matcher opens on the game channel, which rejoins after a drop.
// E.g. send WsMatcher Connect, send HttpMatcher Connect, send WsMatcher CancelMathing,
// send WsGame Send {"token":"<token>","payload":"<move>"}, send WsInformer StartConnection.
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;
using static MenuScenes;

public static class SocketScene
{
    public static void Build(Transform parent)
    {
        string http = (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');
        string ws = "ws" + http.Substring(http.IndexOf(':'));
        // The matchers' status line.
        var status = Make("MatherConnectorText", parent);
        status.AddComponent<Text>();

        var gameGo = Make("WsGame", parent);
        var game = gameGo.AddComponent<WsGameConnect>();
        game.wsUnity = gameGo.AddComponent<WebSocketUnity>();
        game.onDisconnected.AddListener(() => game.ReConnect());

        var matcherGo = Make("WsMatcher", parent);
        var matcher = matcherGo.AddComponent<WsMatcherConnect>();
        matcher.wsUnity = matcherGo.AddComponent<WebSocketUnity>();
        matcher.ServerUrl = ws + "/ws/matcher";
        matcher.onGameCreated.AddListener(game.Connect);

        var informerGo = Make("WsInformer", parent);
        var informer = informerGo.AddComponent<WsInformerConnect>();
        informer.wsUnity = informerGo.AddComponent<WebSocketUnity>();
        informer.informerEndpointUrlProd = informer.informerEndpointUrlDev = ws + "/ws/informer";

        var httpGo = Make("HttpMatcher", parent);
        var call = httpGo.AddComponent<WwwCall>();
        call.settings = ScriptableObject.CreateInstance<WwwCallSettings>();
        call.settings.ServerUrl = http + "/";
        call.endpoint = "matcher";
        var httpMatcher = httpGo.AddComponent<HTTPMatcherConnect>();
        httpMatcher.serverCall = call;
        httpMatcher.sendingTimeout = 5;
        httpMatcher.sendingDelta = 1;
        httpMatcher.onGameCreated.AddListener(game.Connect);

        foreach (GameObject go in new[] { status, gameGo, matcherGo, informerGo, httpGo }) go.SetActive(true);
        game.readyForMessages = true;
    }
}
