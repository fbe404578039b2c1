/*
 * Runs one game's WebSocket session on top of WebSocketUnity, whose events are hooked in Awake.
 * Connect must come first, because opening and every message use the stored WsGameItem. On open
 * the game id is sent, and each message writes token, timer and sender index into that item, then
 * raises the timer, initial and move events. Move payloads go to onGameMove at once when
 * readyForMessages is true, and are queued until then otherwise. A 3-second connect timeout in
 * Update and the ReConnect method retry with a delay that grows one second per attempt.
 */
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

/// <summary>
/// WebSocket timer principle:
/// 1) on player move - OnWsMessage coming
/// 2) we handle curr 'token' and get 'timer'
/// 3) when receiving timer - set timer and notify listeners
/// </summary>
public class WsGameConnect : MonoBehaviour
{
    public WebSocketUnity wsUnity;

    [System.Serializable]
    public class GameMoveUnityEvent : UnityEvent<string>
    {
    }

    public GameMoveUnityEvent onGameInitial;
    public GameMoveUnityEvent onGameMove;
    public UnityEvent onConnected;
    public UnityEvent onDisconnected;
    public UnityEvent onError;
    public UnityEvent onTimerUpdated;
    public UnityEvent onStopTrying;

    private bool _readyForMessages;
    private WsGameItem _wsGame;
    private Queue<string> _movesBuffer;
    /// <summary>
    /// Counts opens, messages and reconnect calls; above zero it enables the reconnect status text
    /// and lets a scene change destroy this object.
    /// </summary>
    private int messagesRecieved;
    private bool _inReconnectState = false;
    private int _reconnectsCounter = 0;
    /// <summary>
    /// Start time of the pending connect attempt, or -1 when there is none; Update watches it for
    /// the timeout.
    /// </summary>
    private float _connectStartedTime;

    public bool readyForMessages
    {
        get { return _readyForMessages; }
        set
        {
            _readyForMessages = value;
            // Setting it to true flushes the queued moves in arrival order.
            if (_readyForMessages) ProcessBuffer();
        }
    }

    void Awake()
    {
        _connectStartedTime = -1;

        if (wsUnity == null)
        {
            Debug.LogError("[WsGameConnect] WebSocketUnity is required");
            return;
        }

        wsUnity.onOpenEvent += OnWsOpen;
        wsUnity.onMessageEvent += OnWsMessage;
        wsUnity.onErrorEvent += OnWsError;
        wsUnity.onCloseEvent += OnWsClose;
        wsUnity.onDisconnectEvent += OnWsDisconnect;

        _movesBuffer = new Queue<string>();
    }

    public void Connect(WsGameItem game)
    {
        _wsGame = game;
        StartConnection();
    }

    public void ReConnect(WsGameItem game = null)
    {
        if (game != null) _wsGame = game;
        // Skips when a retry is already scheduled or an attempt is still running; Update resets
        // the start time to -1 before calling, so a timed-out attempt passes.
        if (_inReconnectState || _connectStartedTime > 0) return;
        if (messagesRecieved > 0) UpdateStatusText("Connection problem. Reconnecting " + _reconnectsCounter + "...");
        _reconnectsCounter++;
        messagesRecieved++;
        Debug.LogWarning("[WsGameConnect] reconnect " + _reconnectsCounter);
        // onStopTrying is raised on every call past the tenth, but a retry is still scheduled.
        if (_reconnectsCounter > 10)
        {
            onStopTrying.Invoke();
        }

        _inReconnectState = true;
        // Invoke works by method name, and the delay in seconds equals the counter, so the third
        // retry waits 3 seconds.
        base.Invoke("StartConnection", _reconnectsCounter);
    }

    public void Stop()
    {
        wsUnity.OnDisable();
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
        wsUnity.Connect(_wsGame.WsUrl);
    }

    void OnWsOpen(object sender, System.EventArgs args)
    {
        Debug.Log("GAME WS - Connection is OPENED");
        _reconnectsCounter = 0;
        _connectStartedTime = -1;
        messagesRecieved++;
        onConnected.Invoke();

        //привязываем вебсокет к нашей игре
        string connectionmessage = "{\"game\":\"" + _wsGame.WsGameId + "\", \"start_seq\":0}";
        wsUnity.Send(connectionmessage);
        Debug.Log("GAME WS - sending > " + connectionmessage);
        // Keeps this object across scene loads once connected; OnLevelWasLoaded decides whether to
        // drop it.
        DontDestroyOnLoad(this.gameObject);
    }

    void OnWsMessage(object sender, System.EventArgs e)
    {
        messagesRecieved++;
        MessageEventArgs mea = (MessageEventArgs)e;
        Debug.Log("GAME WS - Message: " + mea.Data);
        var joMessage = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(mea.Data);
        // An empty object is ignored; any other message must carry token, timer and senderIdx.
        if (!joMessage.HasValues) return;

        _wsGame.MoveToken = joMessage["token"].ToString();
        _wsGame.TimerValue = joMessage["timer"].Value<float>();
        _wsGame.SenderIdx = joMessage["senderIdx"].Value<int>();

        // Timer listeners are notified before the initial state and move payload of the same
        // message.
        onTimerUpdated.Invoke();

        if (joMessage["initial"] != null)
        {
            onGameInitial.Invoke(joMessage["initial"].ToString());
        }

        if (joMessage["payload"] != null)
        {
            if (_readyForMessages)
            {
                //в сцене BattleBoard подписываемся на сообщение
                onGameMove.Invoke(joMessage["payload"].ToString());
            }
            else
            {
                //если в сцене еще не подогнали доску - кладем в очередь и уже потом обработаем
                _movesBuffer.Enqueue(joMessage["payload"].ToString());
            }
        }
    }

    void OnWsError(object sender, System.EventArgs e)
    {
        ErrorEventArgs errorEventArgs = (ErrorEventArgs)e;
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
        CloseEventArgs ceargs = (CloseEventArgs)e;
        Debug.Log(ceargs.Reason + " Code: " + ceargs.Code + " WasClean: " + ceargs.WasClean);
        onDisconnected.Invoke();
    }

    void OnWsDisconnect(object sender, System.EventArgs e)
    {
        onDisconnected.Invoke();
    }

    private void UpdateStatusText(string text)
    {
        // Looks the status label up by name on each call, and only logs a warning if the label or
        // its Text is missing.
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

	private void ProcessBuffer()
	{
		Debug.Log("[ProcessBuffer] _movesBuffer.Count = " + _movesBuffer.Count);
		// Drains the queue oldest first.
		while (_movesBuffer.Count > 0)
		{
			onGameMove.Invoke(_movesBuffer.Dequeue());
		}
	}
	
	void Update()
	{
		if (_connectStartedTime != -1)
		{
			// Example: an attempt started at 10.0 s times out once real time passes 13.0 s.
			if (Time.realtimeSinceStartup > _connectStartedTime + 3) //превышен таймаут
			{
				_connectStartedTime = -1;
				ReConnect();
			}
		}
	}

	void OnLevelWasLoaded(int index)
	{
		// Scene names are compared lowercased; before any open or message has been counted, the
		// object stays.
		if (SceneManager.GetActiveScene().name.ToLower() != "battleboard" && messagesRecieved > 0) {
			Debug.Log("Extra WsGameConnector is destroyed!");
			Destroy(this.gameObject);
		}
	}
}
