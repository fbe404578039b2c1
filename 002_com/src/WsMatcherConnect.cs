/*
 * Connects to the matchmaking server at ServerUrl, logs in with the user's token and avatar, and
 * turns each message into a new WsGameItem passed to onGameCreated. Connect resets the retry state
 * and reads the login values, so it must run before the socket opens. Retries come from a 3-second
 * connect timeout in Update and from any disconnect not preceded by CancelMathing. Each retry
 * waits one second longer, and onStopTrying is raised past the tenth.
 */
using System.Security.Policy;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Коннект к матчеру - поиск игры
/// </summary>
public class WsMatcherConnect : MonoBehaviour
{
    public WebSocketUnity wsUnity;

    public string ServerUrl;
    private WsGameItem wsGame;
    /// <summary>
    /// Read once in Connect and sent in the login message on every open, including reopens after
    /// retries.
    /// </summary>
    private string userToken;
    private string userAvatar;

    [System.Serializable]
    public class WsGameUnityEvent : UnityEvent<WsGameItem>
    {
    }

    public WsGameUnityEvent onGameCreated;
    public UnityEvent onConnected;
    public UnityEvent onDisconnect;
    public UnityEvent onError;
    public UnityEvent onStopTrying;

    private bool _inReconnectState = false;
    private int _reconnectsCounter = 0;
    /// <summary>
    /// Start time of the pending connect attempt, or -1 when there is none.
    /// </summary>
    private float _connectStartedTime = -1;
    private bool _cancelConnection;

    void Awake()
    {
        if (wsUnity == null)
        {
            Debug.LogError("[WsMatcherConnect] WebSocketUnity is required");
            return;
        }

        wsUnity.onOpenEvent += OnWsOpen;
        wsUnity.onMessageEvent += OnWsMessage;
        wsUnity.onErrorEvent += OnWsError;
        wsUnity.onCloseEvent += OnWsClose;
        wsUnity.onDisconnectEvent += OnWsDisconnect;
    }

    public void Connect()
    {
        // Restarting the counter makes the next retry delay 1 second again.
        _reconnectsCounter = 0;
        _connectStartedTime = -1;
        _cancelConnection = false;
        userToken = LoginInfo.Instance.UserToken;
        userAvatar = LoginInfo.Instance.Profile.Avatar;
        StartConnection();
    }

    public void ReConnect()
    {
        // Skips when a retry is already scheduled or an attempt is still running; Update sets the
        // start time to -1 first, so a timed-out attempt passes.
        if (_inReconnectState || _connectStartedTime > 0)
        {
            return;
        }

        _reconnectsCounter++;
        Debug.LogWarning("[WsGameConnect] reconnect " + _reconnectsCounter);
        UpdateStatusText("Connection problem. Reconnecting " + _reconnectsCounter + "...");
        // Past ten retries onStopTrying fires on each call, yet the retry below is still
        // scheduled.
        if (_reconnectsCounter > 10)
        {
            onStopTrying.Invoke();
        }

        _inReconnectState = true;
        // StartConnection runs, found by method name, after as many seconds as the retry count.
        base.Invoke("StartConnection", _reconnectsCounter);
    }

    public void Stop()
    {
        wsUnity.OnDisable();
    }

    /// <summary>
    /// The flag is set before logout so that the disconnect which follows does not reconnect.
    /// Connect clears it again.
    /// </summary>
    public void CancelMathing()
    {
        _cancelConnection = true;
        wsUnity.Send("logout");
    }

    void StartConnection()
    {
        // An already open socket only clears the timeout and retry state.
        if (wsUnity.IsAlive)
        {
            Debug.Log("[StartConnection] already connected");
            _connectStartedTime = -1;
            _inReconnectState = false;
            return;
        }

        _inReconnectState = false;
        _connectStartedTime = Time.realtimeSinceStartup;
        // Drops any game item from an earlier session before the new connection.
        wsGame = null;
        wsUnity.Connect(ServerUrl);
    }

    void OnWsOpen(object sender, System.EventArgs e)
    {
        Debug.Log("[WsMatcherConnect] Connection is Opened");
        _reconnectsCounter = 0;
        _connectStartedTime = -1;
        // Clears the reconnect notice shown by ReConnect.
        UpdateStatusText("");
        //привязываем вебсокет к нашей игре
        string connectionmessage = "{\"login\":\"" + userToken + "\",\"avatar\":\"" + userAvatar + "\"}";
        wsUnity.Send(connectionmessage);
        Debug.Log("[WsMatcherConnect] sending > login message");
        onConnected.Invoke();
    }

    void OnWsMessage(object sender, System.EventArgs e)
    {
        MessageEventArgs mea = (MessageEventArgs) e;
        Debug.Log("Message: " + mea.Data);
        var joMessage = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(mea.Data);
        // An empty object is logged and ignored; any other message must carry every key read
        // below.
        if (!joMessage.HasValues) {
            Debug.LogError("[WsMatcherConnect] [_ws_OnMessage] cannot parse message");
            return;
        }

        // Each message builds a fresh item; A1 and A2 hold the player avatars, and the two URLs
        // tell where the game session is reached.
        wsGame = new WsGameItem();
        wsGame.WsGameId = joMessage["Id"].Value<string>();
        wsGame.MoveToken = joMessage["MoveToken"].ToString();
        wsGame.CurrentPlayerIdx = joMessage["CurrentPlayerIdx"].Value<int>();
        wsGame.TimerValue = joMessage["TimerValue"].Value<float>();
        wsGame.Seed = joMessage["Seed"].Value<int>();
			
        wsGame.P1 = joMessage["P1"].ToString();
        wsGame.P2 = joMessage["P2"].ToString();
        wsGame.P1Avatar = joMessage["A1"].ToString();
        wsGame.P2Avatar = joMessage["A2"].ToString();

        wsGame.HttpUrl = joMessage["HttpUrl"].ToString();
        wsGame.WsUrl = joMessage["WsUrl"].ToString();
        Debug.Log("game = " + wsGame.ToString());

        Debug.Log("this.wsGame.HttpUrl = " + wsGame.HttpUrl);
        Debug.Log("this.wsGame.WsUrl = " + wsGame.WsUrl);

        onGameCreated.Invoke(wsGame);
    }

    void OnWsError(object sender, System.EventArgs e)
    {
        ErrorEventArgs errorEventArgs = (ErrorEventArgs) e;
        // для ошибок платформы и отклика полученного от сервера
        if (errorEventArgs != null && errorEventArgs.Exception != null)
        {
            Debug.Log(errorEventArgs.Exception.Message + ":" + errorEventArgs.Message);
        }

        //получили ошибку, дальнейшая игра невозможна
        onError.Invoke();
    }

    void OnWsClose(object sender, System.EventArgs e)
    {
        CloseEventArgs ceargs = (CloseEventArgs) e;
        Debug.Log(ceargs.Reason + " Code: " + ceargs.Code + " WasClean: " + ceargs.WasClean);
        onDisconnect.Invoke();
    }

    void OnWsDisconnect(object sender, System.EventArgs e)
    {
        Debug.LogWarning("[WsMatcherConnect] [OnDisconnect]");
        // Only a disconnect that was not requested retries; onDisconnect is raised either way.
        if (!_cancelConnection)
            ReConnect();
        onDisconnect.Invoke();
    }

    private void UpdateStatusText(string text)
    {
        // Looks the label up by name on each call, and only warns if the label or its Text is
        // missing.
        GameObject statusText = GameObject.Find("MatherConnectorText");
		if (statusText != null)
		{
			Text statusTextComponent = statusText.GetComponent<Text>();
			if (statusTextComponent != null)
			{
				statusTextComponent.text = text;
			}
			else
			{
				Debug.LogWarning("[WsMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'");
			}
		}
		else
		{
			Debug.LogWarning("[WsMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'");
		}
	}

    void Update()
    {
        if (_connectStartedTime != -1)
        {
             // Example: an attempt started at 5.0 s is retried once real time passes 8.0 s.
             if (Time.realtimeSinceStartup > _connectStartedTime + 3) //превышен таймаут
             {
                _connectStartedTime = -1;
                ReConnect();
             }
        }
    }
}
