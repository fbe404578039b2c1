/*
 * Keeps asking a matchmaking server over HTTP for a match until its reply carries game details.
 * Connect reads the token and avatar from LoginInfo and starts a coroutine that posts them
 * together with the current matchid. From each reply it keeps Matchid, which goes back in the next
 * request, stores EstimatedTime, and turns GameDetails into a WsGameItem passed to onGameCreated.
 * While no game has arrived, Update starts a new request sendingDelta seconds after the last one
 * ended. A _connectEndTime of -1 means a request is in flight or no retry is due. Status messages
 * go to a UI Text that is found by name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class HTTPMatcherConnect : MonoBehaviour {

    public WwwCall serverCall;
    public float sendingTimeout;
    public float sendingDelta;

    [Serializable]
    public class WsGameUnityEvent : UnityEvent<WsGameItem> {}
    public WsGameUnityEvent onGameCreated;
    public UnityEvent onConnected;
    public UnityEvent onDisconnect;

    public UnityEvent SendingEvent;
    public UnityEvent StopSendingEvent;

    [HideInInspector]
    public int estimatedTime;

    WsGameItem wsGame;

    string userToken;
    string userAvatar;
    string matchid;

    /// <summary>
    /// -1 means there is no finished request waiting for a retry; Update checks for exactly -1, so
    /// a different sentinel would have to change there too.
    /// </summary>
    float _connectEndTime = -1;

    void Awake()
    {
        if (serverCall == null)
        {
            Debug.LogError("[HTTPMatcherConnect] ServerWwwCall is required");
            return;
        }
    }

    /// <summary>
    /// Cancelling is allowed only while the server has given no match id; null and empty both count
    /// as none.
    /// </summary>
    public bool CanCancel()
    {
        if (string.IsNullOrEmpty(matchid))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Connect()
    {
        userToken = LoginInfo.Instance.UserToken;
        userAvatar = LoginInfo.Instance.Profile.Avatar;
        StartNewRequest();
    }

    /// <summary>
    /// wsGame and the end time are cleared before the coroutine starts, so Update cannot start a
    /// second request while this one runs.
    /// </summary>
    private void StartNewRequest()
    {
        wsGame = null;
        _connectEndTime = -1f;
        StartCoroutine(SendRequest());
    }

    IEnumerator SendRequest()
    {
        var jsoncall = new Dictionary<string, object>();
        jsoncall.Add("token", userToken);
        jsoncall.Add("avatar", userAvatar);
        // On the first request this is null; after that it is whatever the previous reply set.
        jsoncall.Add("matchid", matchid);

        var sender = new HTTPSenderWithTimeout(serverCall.CreateJsonWWW(jsoncall), sendingTimeout);
        SendingEvent.Invoke();
        yield return StartCoroutine(sender.Send());
        StopSendingEvent.Invoke();
        // This is set on every outcome, including errors and unreadable replies below, so each of
        // them is retried sendingDelta seconds later.
        _connectEndTime = Time.realtimeSinceStartup;
        if (!string.IsNullOrEmpty(sender.error))
        {
            UpdateStatusText(sender.error);
            yield break;
        }

        // Анализ ответа сервера на запрос
        var data = JsonConvert.DeserializeObject<JObject>(sender.www.text);
        if (!data.HasValues)
        {
            Debug.LogError("[HTTPMatcherConnect] [SendRequest] cannot parse message from server");
            UpdateStatusText("Do not undertand server. Will try one more time...");
            yield break;
        }

        var result = data.Property("Result");
        if (result != null)
        {
            if (result.Value.Value<string>() != "OK")
            {
                Debug.LogError("[HTTPMatcherConnect] [SendRequest] RESULT IS NOT OK");
                UpdateStatusText(result.Value.Value<string>());
                yield break;
            }
        }
        else
        {
            Debug.LogError("[HTTPMatcherConnect] [SendRequest] NO RESULT FIELD");
            UpdateStatusText("Do not undertand server. Result not found. Will try one more time...");
            yield break;
        }


        // A missing Matchid resets the id to empty, which makes CanCancel true again and sends the
        // next request without a match.
        var matchidObj = data.Property("Matchid");
        if (matchidObj != null)
        {
            matchid = matchidObj.Value.Value<string>();
            onConnected.Invoke();
        }
        else
        {
            matchid = string.Empty;
            onDisconnect.Invoke();
        }

        // When the field is absent, estimatedTime keeps its previous value.
        var estimatedTimeObj = data.Property("EstimatedTime");
        if (estimatedTimeObj != null)
        {
            estimatedTime = estimatedTimeObj.Value.Value<int>();
        }

        var gameObj = data.Property("GameDetails");
        // Once wsGame is non-null, Update stops polling, so this is the last request in the cycle.
        if (gameObj != null)
        {
            Debug.Log("gameObj.ToString() = " + gameObj.ToString());
            var gameData = JsonConvert.DeserializeObject<JObject>(gameObj.Value.ToString());
            wsGame = new WsGameItem();
            wsGame.WsGameId = gameData["Id"].Value<string>();
            wsGame.MoveToken = gameData["MoveToken"].ToString();
            wsGame.CurrentPlayerIdx = gameData["CurrentPlayerIdx"].Value<int>();
            wsGame.TimerValue = gameData["TimerValue"].Value<float>();
            wsGame.Seed = gameData["Seed"].Value<int>();
            wsGame.P1 = gameData["P1"].ToString();
            wsGame.P2 = gameData["P2"].ToString();
            wsGame.P1Avatar = gameData["A1"].ToString();
            wsGame.P2Avatar = gameData["A2"].ToString();
            wsGame.HttpUrl = gameData["HttpUrl"].ToString();
            wsGame.WsUrl = gameData["WsUrl"].ToString();

            Debug.Log("this.wsGame.HttpUrl = " + wsGame.HttpUrl);
            Debug.Log("this.wsGame.WsUrl = " + wsGame.WsUrl);
            onGameCreated.Invoke(wsGame);
        }
        // The status is cleared only when the reply passed every check above.
        UpdateStatusText(string.Empty);
    }

    void UpdateStatusText(string text)
    {
        // The object is looked up by name on every call, so a Text created or renamed later is
        // still picked up.
        var obj = GameObject.Find("MatherConnectorText");
        if (obj != null)
        {
            var uiText = obj.GetComponent<Text>();
            if (uiText != null)
            {
                uiText.text = text;
            } else
            {
                Debug.LogWarning("[HTTPMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'");
            }
        }
        else
        {
            Debug.LogWarning("[HTTPMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'");
        }
    }

    void Update()
    {
        // Example: with sendingDelta 2 and a request that ended at 10.0, the next request starts
        // on the first frame after 12.0.
        if (wsGame == null && _connectEndTime != -1 && Time.realtimeSinceStartup > _connectEndTime + sendingDelta)
        {
            _connectEndTime = -1f;
            StartNewRequest();
        }
    }

}
