/*
 * Keeps a long-lived WebSocket to an informer endpoint, started in Start and kept across scene
 * loads. The dev URL is used in debug builds and the prod URL otherwise, and each open sends a
 * login message with the user token. Update retries when a connect attempt runs past 10 seconds,
 * or when 60 seconds pass without a message once any open or message has been counted. Retries
 * wait one second longer per attempt and have no upper limit; errors, closes and disconnects only
 * log or do nothing.
 */
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class WsInformerConnect : MonoBehaviour
{
    public WebSocketUnity wsUnity;

    public string informerEndpointUrlProd;
    public string informerEndpointUrlDev;

    private int messagesRecieved;
    private bool _inReconnectState = false;
    private int _reconnectsCounter = 0;
    private float _connectStartedTime;
    private float _lastMessageTime;
    /// <summary>
    /// Update acts only while this is true.
    /// </summary>
    private bool _enabled = true;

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
        wsUnity.IsAliveTestEnabled = false;
        
        // The connection survives scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        StartConnection();
    }

    void ReConnect()
    {
        // Skips when a retry is already scheduled or an attempt is still running.
        if (_inReconnectState || _connectStartedTime > 0) return;
        if (messagesRecieved > 0) UpdateStatusText("Connection problem. Reconnecting " + _reconnectsCounter + "...");
        _reconnectsCounter++;
        // Raising the counter here shows the status text on later retries and arms the 60-second
        // idle check in Update.
        messagesRecieved++;
        Debug.LogWarning("[WsGameConnect] reconnect " + _reconnectsCounter);

        _inReconnectState = true;
        // The delay in seconds equals the retry count: 1, 2, 3 and so on.
        base.Invoke("StartConnection", _reconnectsCounter);
    }

    void StartConnection()
    {
        _inReconnectState = false;
        _connectStartedTime = Time.realtimeSinceStartup;
        // Debug.isDebugBuild picks the endpoint, so editor and development builds use the dev URL.
        if (Debug.isDebugBuild)
        {
            wsUnity.Connect(informerEndpointUrlDev);
        }
        else
        {
            wsUnity.Connect(informerEndpointUrlProd);
        }
    }

    void OnWsOpen(object sender, System.EventArgs args)
    {
        Debug.Log("[WsInformerConnect] - Connection is OPENED");
        _reconnectsCounter = 0;
        _connectStartedTime = -1;
        // Opening counts as activity for the 60-second idle check.
        _lastMessageTime = Time.realtimeSinceStartup;
        messagesRecieved++;

        //привязываем вебсокет к нашей игре
        string connectionmessage = "{\"login\":\"" + LoginInfo.Instance.UserToken + "\"}";
        wsUnity.Send(connectionmessage);
        Debug.Log("[WsInformerConnect] - sending on connected > login message");
    }

    void OnWsMessage(object sender, System.EventArgs e)
    {
        messagesRecieved++;
        _lastMessageTime = Time.realtimeSinceStartup;
        MessageEventArgs mea = (MessageEventArgs) e;
        Debug.LogWarning("[WsInformerConnect] [OnMessage] " + mea.Data);
        var joMessage = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(mea.Data);
        if (!joMessage.HasValues) return;
    }

    void OnWsError(object sender, System.EventArgs e)
    {
        ErrorEventArgs errorEventArgs = (ErrorEventArgs) e;
        // для ошибок платформы и отклика полученного от сервера
        if (errorEventArgs != null && errorEventArgs.Exception != null)
        {
            Debug.Log(errorEventArgs.Exception.Message + ":" + errorEventArgs.Message);
        }
    }

    void OnWsClose(object sender, System.EventArgs e)
    {
        CloseEventArgs ceargs = (CloseEventArgs) e;
        Debug.Log(ceargs.Reason + " Code: " + ceargs.Code + " WasClean: " + ceargs.WasClean);
    }

    void OnWsDisconnect(object sender, System.EventArgs e)
    {
    }

    void Stop()
    {
        wsUnity.OnDisable();
    }

    private void UpdateStatusText(string text)
    {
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
        if (_enabled)
        {
            if (_connectStartedTime != -1)
            {
                // Example: an attempt started at 20.0 s is retried once real time passes 30.0 s.
                if (Time.realtimeSinceStartup > _connectStartedTime + 10
                ) //превышен таймаут подключения повторяем попытку подключения
                {
                    _connectStartedTime = -1;
                    ReConnect();
                }
            }

            // Runs only after an open, message or retry has been counted; for example, a last
            // message at 100 s triggers a reconnect after 160 s.
            if (messagesRecieved > 0)
            {
                //если нет ответа от сервера за 60 секунд, переподключаемся
                if (Time.realtimeSinceStartup > _lastMessageTime + 60)
                {
                    _connectStartedTime = -1;
                    messagesRecieved = 0;
                    ReConnect();
                }
            }
        }
    }
}
