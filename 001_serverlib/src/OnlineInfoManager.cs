/*
 * Acts as a single scene-persistent hub for online play. It keeps login state in player prefs and
 * builds the WWW requests for the game server and for the newer API. Each frame it drains push
 * messages from a platform notification manager and advances its queued WwwPlus requests. Start
 * picks the notification manager by platform, and the Platform* methods and the Token setter all
 * reach that manager, so they depend on Start having run. Most request builders hand the WWW back
 * for the caller to poll. EndTurn and AcquireAvatar instead queue theirs here, which shows the
 * busy indicator until they finish.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Text;

using UnityEngine;

using com.belvaro;

public class OnlineInfoManager : MonoBehaviour {

    // The servers' addresses can be set from the environment; these defaults are the game's own.
    public static readonly string HOST = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "app.cardgame.example";
    /// <summary>
    /// With no environment override, the game-server base URL is built from HOST over https.
    /// </summary>
    public static readonly string CONNECT_STRING = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://" + HOST;
    public static readonly string NEWSERV_CONNECT_STRING = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api.cardgame.example";
    /// <summary>
    /// A non-numeric override makes int.Parse throw while the class's static fields are
    /// initialised.
    /// </summary>
    public static readonly int PUBSERV_PORT = int.Parse(Environment.GetEnvironmentVariable("GAME_PUBSERV_PORT") ?? "5712");

    public GameObject busyIndicator;
    public GuiAnimatedTextPusher TextPusher;

    private static OnlineInfoManager GlobalInstance;

    public INotificationManager mNotifyManager;

    /// <summary>
    /// One-shot flag: set whenever a message is taken from the notification manager and cleared by
    /// CheckMsgReceived.
    /// </summary>
    private bool mMsgReceived = false;
    /// <summary>
    /// Only this foreground queue drives IsBusy and the busy indicator. The background queue is
    /// processed the same way but stays invisible.
    /// </summary>
    private List<WwwPlus> mWwws = new List<WwwPlus>();
    private List<WwwPlus> mBkgWwws = new List<WwwPlus>();

    /// <summary>
    /// Each of these values is stored in player prefs under its key, so login state survives
    /// restarts.
    /// </summary>
    private PrefBackedVar mToken = new PrefBackedVar("player.token4");
    private PrefBackedVar mSecondaryToken = new PrefBackedVar("player.secondtoken1");

    private PrefBackedVar mPlayerName = new PrefBackedVar("player.name4");
    private PrefBackedVar mPlayerEmail = new PrefBackedVar("player.email4");
    public PrefBackedVar PlayerAvatar = new PrefBackedVar("player.avatar", "Scout");
    /// <summary>
    /// A non-null body makes WWW send a POST. GetSteamSyncDlc uses it because it has no fields to
    /// send.
    /// </summary>
    private static byte[] EMPTY_POST = new byte[] { 65 };

    /// <summary>
    /// First access loads and instantiates the prefab and caches its component. Start then keeps
    /// that object alive across scene loads.
    /// </summary>
    public static OnlineInfoManager Instance {
        get {
            if (GlobalInstance == null) {
                GlobalInstance = ((GameObject)GameObject.Instantiate(Resources.Load("prefabs/OnlineIndicator"))).GetComponent<OnlineInfoManager>();
            }
            return GlobalInstance;
        }
    }

    public void UpdateTelemetry() {
        if (IsLoggedIn) {
            com.belvaro.Telemetry.Instance.SetProp("UserId", PlayerName);
            com.belvaro.Telemetry.Instance.SetProp("LoggedIn", "LoggedIn");
        }
        else {
            com.belvaro.Telemetry.Instance.SetProp("UserId", null);
            com.belvaro.Telemetry.Instance.SetProp("LoggedIn", "LoggedOut");
        }
    }

    /// <summary>
    /// The Token setter already calls PlatformLogin, so a login reaches the notification manager's
    /// Login twice.
    /// </summary>
    public void Login(string email, string name, string token, string secondaryToken) {
        PlayerName = name;
        Token = token;
        PlayerEmail = email;
        SecondaryToken = secondaryToken;
        UpdateTelemetry();

        PlatformLogin();
    }

    /// <summary>
    /// Assigning a null Token here also runs PlatformLogin before PlatformLogout is called.
    /// </summary>
    public void Logout() {
        PlayerName = null;
        PlayerEmail = null;
        Token = null;
        SecondaryToken = null;
        UpdateTelemetry();

        PlatformLogout();
    }

    /// <summary>
    /// The order matters: the manager must exist before PlatformStart, and PlatformLogin only
    /// follows for a saved login. AwardAvatars runs last and needs IsLoggedIn to send anything.
    /// </summary>
    public void Start() {
        DontDestroyOnLoad(gameObject);
        UpdateTelemetry();
        if (Application.platform == RuntimePlatform.Android) {
            mNotifyManager = new AndroidNotificationManager();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            mNotifyManager = new IosNotificationManager();
        }
        else {
            mNotifyManager = new PubservNotificationManager();
        }

        PlatformStart();
        if (IsLoggedIn) {
            PlatformLogin();
        }
        AwardAvatars();
    }

    /// <summary>
    /// Only the pubserv manager reports real connection state. The Android and iOS managers are
    /// treated as always connected.
    /// </summary>
    public bool IsConnected {
        get {
            if (mNotifyManager is PubservNotificationManager) {
                return (mNotifyManager as PubservNotificationManager).IsConnected;
            }
            return true;
        }
    }

    /// <summary>
    /// Read-and-clear: only the first caller after a message arrives sees true.
    /// </summary>
    public bool CheckMsgReceived() {
        if (mMsgReceived) {
            mMsgReceived = false;
            return true;
        }
        return false;
    }

    public void GoOnlineLobby(int gameid) {
        SoundManager.Find().StopNarratorAudio();
        OnlineMainScript.InitLoadGame(gameid);
        GuiNavManager.Instance.ResetNav("s:OnlineMainMenu");
    }

    /// <summary>
    /// A message for the game the open UI is showing goes straight to that UI. Otherwise it becomes
    /// a pushed text message. A negative GameId, such as -1, never matches a game and gets no
    /// GoOnlineLobby target, only the text.
    /// </summary>
    public void HandleMessage(PubservMessage msg) {
        mMsgReceived = true;

        AppUi ui = AppUi.Find();
        if (ui != null && ui.game.OnlineGameId == msg.GameId && msg.GameId >= 0) {
            ui.HandlePubservMessage(msg);
        } else {
            AnimatedTextMessage amsg = new AnimatedTextMessage();
            amsg.message = msg.Msg;

            if (msg.GameId >= 0) {
                amsg.target = this.gameObject;
                amsg.targetMessage = "GoOnlineLobby";
                amsg.targetParam = msg.GameId;
            }

            TextPusher.PushMessage(amsg);
        }
    }

    public bool IsBusy {
        get { return mWwws.Count > 0; }
    }

    public void AddBkgWww(WwwPlus www) {
        mBkgWwws.Add(www);
    }

    /// <summary>
    /// All pending push messages are handled before either request queue is advanced this frame.
    /// </summary>
    public void Update() {
        busyIndicator.SetActive(IsBusy);

        for (;;) {
            PubservMessage msg = NextPubservMessage();
            if (msg == null) break;
            HandleMessage(msg);
        }

        ProcessWwws(mWwws);
        ProcessWwws(mBkgWwws);
    }

    /// <summary>
    /// Removing an entry breaks the foreach, because continuing after Remove would invalidate the
    /// enumerator, and the scan restarts. The loop ends only when a full pass finds nothing done.
    /// Earlier entries get PeriodicUpdate again on each restart. A failed request is dropped
    /// without its callback.
    /// </summary>
    private void ProcessWwws(List<WwwPlus> queue) {
        for (;;) {
            bool retry = false;
            foreach (WwwPlus www in queue) {
                www.PeriodicUpdate();
                if (www.isDone) {
                    if (!www.isError && www.OnCompleteDelegate != null) {
                        www.OnCompleteDelegate.Invoke();
                    }
                    queue.Remove(www);
                    retry = true;
                    break;
                }
            }
            if (!retry) break;
        }
    }

    /// <summary>
    /// Authority comes from the end-of-turn state for players 0 and 1, while the turn number comes
    /// from the start state. The turn's messages are serialised into a GameDat and sent as UTF-8
    /// binary data.
    /// </summary>
    public void EndTurn(int onlineid, StartGameInfo start, List<NetworkMessage> messages, GameState end) {
        WWWForm form = new WWWForm();
        form.AddField("p1auth", end.players[0].authority);
        form.AddField("p2auth", end.players[1].authority);
        form.AddField("gameturn", start.CurrentTurn);
        form.AddField("token", Instance.Token);
        form.AddField("id", onlineid);
        GameDat gdat = new GameDat(start, messages);

        form.AddBinaryData("gamedat", Encoding.UTF8.GetBytes(gdat.Serialize()));
        Debug.Log("Submitting EndTurn GameDat");
        WwwPlus www = new WwwPlus(string.Format("{0}/games/update", CONNECT_STRING), form);
        www.retryCount = -1;

        mWwws.Add(www);
    }

    public bool IsAvatarAcquired(string avatar) {
        return PlayerPrefs.GetInt("avatar-acquired." + avatar, 0) > 0;
    }

    public void MarkAvatarAcquired(string avatar) {
        PlayerPrefs.SetInt("avatar-acquired." + avatar, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Grants an avatar only once its level is complete and it is not already marked as acquired.
    /// </summary>
    private void AwardAvatar(string level, string avatar) {
        if (LevelManager.IsLevelComplete(level) && !IsAvatarAcquired(avatar)) {
            AcquireAvatar(avatar);
        }
    }

    public void AwardAvatars() {
        AwardAvatar("levels/level3-hard", "Blob Fighter");
        AwardAvatar("levels/pirates-hard", "Pirates");
        AwardAvatar("levels/nemesis-hard", "Nemesis Beast");
        AwardAvatar("levels/kingsbounty-hard", "Battle Barge");
        AwardAvatar("levels/sardius-hard", "Battle Screecher");
        AwardAvatar("levels/c6boss-hard", "Black Hole");
        AwardAvatar("levels/c7boss-hard", "Ram Pilot");
    }

    /// <summary>
    /// Logged-out calls return after the log line. The prefs mark is written only in the success
    /// callback, so a failed request leaves the avatar unmarked and the next AwardAvatars tries
    /// again.
    /// </summary>
    public void AcquireAvatar(string avatar) {
        Debug.Log("Acquiring avatar " + avatar);
        if (!IsLoggedIn) return;
        
        WWWForm form = new WWWForm();
        form.AddField("avatar_name", avatar);
        form.AddField("token", Token);
        WwwPlus www = new WwwPlus(string.Format("{0}/games/achieve_avatar", CONNECT_STRING), form);
        www.retryCount = 3;
        www.OnCompleteDelegate = delegate() {
            MarkAvatarAcquired(avatar);
        };
        mWwws.Add(www);
    }

    /// <summary>
    /// Setting it logs that account in.
    /// </summary>
    public OnlineInfo LoginData {
        set { Login(value.Email, value.UserName, value.Token, value.SecondaryToken); }
    }

    public string PlayerEmail {
        get { return mPlayerEmail.Value; }
        set { mPlayerEmail.Value = value; }
    }
    public string PlayerName {
        get { return mPlayerName.Value; }
        set { mPlayerName.Value = value; }
    }
    public string Token {
        get { return mToken.Value; }
        set { 
            mToken.Value = value;
            PlatformLogin();
        }
    }

    public string SecondaryToken {
        get { return mSecondaryToken.Value; }
        set { mSecondaryToken.Value = value; }
    }

    /// <summary>
    /// Both a non-empty token and a non-empty player name are required.
    /// </summary>
    public bool IsLoggedIn {
        get { 
            return (Token != null && Token.Length > 0 && PlayerName != null && PlayerName.Length > 0); 
        }
    }
    public string PlatformStr {
        get { return Application.platform.ToString(); }
    }


    /// <summary>
    /// The value is local time to the second as 14 digits, followed by a random number from 0 to
    /// 9999. Passed as t=, it gives each request URL a distinct query string.
    /// </summary>
    public string Timestamp {
        get { return System.DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(0,10000); }
    }

    public WWW GetConvertTokenWWW(string oldToken) {
        WWWForm form = new WWWForm();
        form.AddField("oldToken", oldToken);
        return new WWW(string.Format("{0}/Account/ConvertToken", NEWSERV_CONNECT_STRING), form);
    }

    public WWW GetChangeAvatarWww(string name) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("avatar_name", name);
        return new WWW(string.Format("{0}/games/choose_avatar", CONNECT_STRING), form);
    }

    public WWW GetFetchGameInfoWww(int gameid) {
        return new WWW(string.Format("{0}/games/{1}?token={2}&t={3}", CONNECT_STRING, gameid, Token, Timestamp));
    }

    public WWW GetRejectChallengeWww(int gameid) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("id", gameid);

        return new WWW(string.Format("{0}/games/reject_challenge", CONNECT_STRING), form);
    }

    public WWW getLoginWww(string login, string pwd) {
        WWWForm form = new WWWForm();
        form.AddField("username", login);
        form.AddField("password", pwd);
        return new WWW(string.Format("{0}/Account/Login", NEWSERV_CONNECT_STRING), form);
    }

    public WWW getResetPasswordWww(string login) {
        WWWForm form = new WWWForm();
        form.AddField("login", login);
        return new WWW(string.Format("{0}/reset_password", CONNECT_STRING), form);
    }
    public WWW getChangePasswordWww(string pwd) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("pwd", pwd);        
        return new WWW(string.Format("{0}/change_password", CONNECT_STRING), form);
    }

    public WWW getCheckPurchaseWww(string method, string code) {
        WWWForm form = new WWWForm();
        form.AddField("reg_method", method);
        form.AddField("reg_code", code);

        return new WWW(string.Format("{0}/check_purchase", CONNECT_STRING), form);
    }

    public WWW getRegisterWww(string name, string pwd, string login, string method, string code, string device_identifier, string device_info, string receipt) {
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("pwd", pwd);
        if (!string.IsNullOrEmpty(login)) {
            form.AddField("login", login);
        }
        form.AddField("reg_method", method);
        form.AddField("reg_code", code);
        form.AddField("device_identifier", device_identifier);
        form.AddField("device_info", device_info);
        if (receipt != null)
            form.AddField("receipt_dat", receipt);

        return new WWW(string.Format("{0}/games/register_user", CONNECT_STRING), form);
    }

    public WWW getRegisterPurchaseWww(string purchase, string method, string code, string receipt) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("purchase", purchase);
        form.AddField("reg_method", method);
        form.AddField("reg_code", code);
        form.AddField("device_identifier", SystemInfo.deviceUniqueIdentifier);
        form.AddField("device_info", AppUtils.DeviceInfo);

        if (receipt != null)
            form.AddField("receipt_dat", receipt);

        return new WWW(string.Format("{0}/games/register_purchase", CONNECT_STRING), form);
    }

    public WWW getCodeValidationWww(string reg_code) {
        return new WWW(string.Format("{0}/games/validate_code?reg_code={1}&t={2}", CONNECT_STRING, reg_code, Timestamp));
    }

    public WWW getActivateDeviceWww(string device_identifier, string device_info) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("device_identifier", device_identifier);
        form.AddField("device_info", device_info);

        return new WWW(string.Format("{0}/games/activate_purchases", CONNECT_STRING), form);
    }

    /// <summary>
    /// Authenticates with the secondary token in an Auth header rather than with a token form
    /// field.
    /// </summary>
    public WWW GetSteamSyncDlc() {
        var form = new WWWForm();
        var url = string.Format("{0}/Steam/SyncDlcs", NEWSERV_CONNECT_STRING);
        var headers = new Dictionary<string,string>();
        headers["Auth"] = Instance.SecondaryToken;
        var www = new WWW(url, EMPTY_POST, headers);
        return www;
    }

    public WWW getStartGameWww(OnlineGameTurnTime time, int expbits) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        // Long is sent as 1 and Short as 2, the encoding GameList reads back from turn_time.
        form.AddField("turn_time", (time == OnlineGameTurnTime.Long ? 1 : 2));
        form.AddField("exp", expbits);

        return new WWW(string.Format("{0}/games/start_game", CONNECT_STRING), form);
    }

    public WWW GetStartChallengeWww(string opp, SelectedExpansions exp) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("opp", opp);
        form.AddField("exp", exp.BitField);
        return new WWW(string.Format("{0}/games/start_challenge", CONNECT_STRING), form);
    }

    public WWW GetAcceptChallengeWww(int gameid) {
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("id", gameid);
        return new WWW(string.Format("{0}/games/accept_challenge", CONNECT_STRING), form);
    }

    public WWW GetRegistrationIdWww() {
        var url = string.Format("{0}/Notification/CreateRegistrationId", NEWSERV_CONNECT_STRING);
        return new WWW(url);
    }

    public WWW GetNewRegisterDeviceWww(string platform, string oldToken, string newToken) {
        WWWForm form = new WWWForm();
        form.AddField("platform", platform);
        form.AddField("oldDeviceToken", oldToken);
        form.AddField("newDeviceToken", newToken);

        var headers = new Dictionary<string, string>();
        headers["Auth"] = SecondaryToken;
        var url = string.Format("{0}/Notification/RegisterUser", NEWSERV_CONNECT_STRING);

        return new WWW(url, form.data, headers);
    }

    public WWW GetListGamesWww() {
        string url = string.Format("{0}/games/list?token={1}&version={2}&platform={3}&t={4}", CONNECT_STRING, Instance.Token, QualeniaVersionNumber.Instance, Instance.PlatformStr, Timestamp);
        return new WWW(url);
    }
    /// <summary>
    /// This overload asks for a single game by id and sends no version or platform.
    /// </summary>
    public WWW GetListGamesWww(int gameid) {
        string url = string.Format("{0}/games/list?token={1}&t={2}&gameid={3}", CONNECT_STRING, Instance.Token, Timestamp, gameid);
        return new WWW(url);
    }
    public WWW GetUserInfoWww(string user) {
        return new WWW(string.Format("{0}/games/user_profile?user_name={1}&t={2}", CONNECT_STRING, Uri.EscapeDataString(user), Timestamp));
    }
    public WWW GetFullUserInfoWww(string user) {
        return new WWW(string.Format("{0}/games/user_profile_full?user_name={1}&t={2}", CONNECT_STRING, Uri.EscapeDataString(user), Timestamp));
    }
    public WWW ChooseAvatar(string avatar_name) {
        return new WWW(string.Format("{0}/games/choose_avatar?avatar_name={1}&token={2}&t={3}",
            CONNECT_STRING, avatar_name, Instance.Token, Timestamp));
    }

    /// <summary>
    /// The username parameter is left out when userName is null. Otherwise it is escaped and
    /// spliced between board and page_size.
    /// </summary>
    public WWW GetLeaderboardList(string board, string userName, int start, int count) {
        string username = string.Empty;
        if (userName != null) username = "&username=" + Uri.EscapeDataString(userName);
        string url = string.Format("{0}/leaderboard?board={1}{2}&page_size={3}&start={4}&t={5}", CONNECT_STRING, board, username, count, start, Timestamp);
        Debug.Log("Fetching " + url);
        return new WWW(url);
    }

    /// <summary>
    /// The file name is the lower-cased platform name followed by "2.txt". For example, Android
    /// gives "latest-android2.txt".
    /// </summary>
    public WWW GetVersionForDevice() {
        string url = string.Format("{0}/latest-{1}2.txt", CONNECT_STRING, Application.platform.ToString().ToLower());
        Debug.Log("Fetching " + url);
        return new WWW(url);
    }

    /// <summary>
    /// Unlike the other builders, this one uses a fixed URL rather than the configurable connect
    /// strings.
    /// </summary>
    public WWW GetAdData() {
        return new WWW(string.Format("https://www.cardgame.example/ad.xml?t={0}", Timestamp));
    }

    public WWW FetchSyncData() {
        Debug.Log("Fetching data");

        return new WWW(CONNECT_STRING + "/load_singledat?token=" + Instance.Token);
    }

    public WWW PushSyncedData(string data) {
        Debug.Log("Pushing data to server");
        WWWForm form = new WWWForm();
        form.AddField("token", Instance.Token);
        form.AddField("dat", data);

        return new WWW(CONNECT_STRING + "/save_singledat", form);
    }

    /// <summary>
    /// A present key is parsed from its string form, so a non-numeric value throws rather than
    /// returning the default.
    /// </summary>
    int get_android_msg_int(Dictionary<string, object> msg, string key, int def) {
        if (msg.ContainsKey(key)) {
            return int.Parse(msg[key].ToString());
        }
        return def;
    }

    /// <summary>
    /// Reads the notifData extra from the current Android activity's launch intent and parses it as
    /// JSON. The extra is then removed so the same notification is not reported twice. A payload
    /// without game_id still returns true, with gameId set to -1.
    /// </summary>
    public bool CheckNotificationData(out int gameId) {
        var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
        var jIntent = activity.Call<AndroidJavaObject>("getIntent");
        var payload = jIntent.Call<string>("getStringExtra", new object[] { "notifData" });
        if (!string.IsNullOrEmpty(payload)) {
            var result = MiniJSON.Json.Deserialize(payload) as Dictionary<string, object>;
            gameId = get_android_msg_int(result, "game_id", -1);
            jIntent.Call("removeExtra", new object[] { "notifData" });
            return true;
        }
        gameId = -1;
        return false;
    }

    /// <summary>
    /// These Platform* methods forward to the notification manager that Start assigns.
    /// </summary>
    public void PlatformStart() {
        mNotifyManager.Startup();
    }

    public void PlatformLogin() {
        mNotifyManager.Login();
    }

    public void OnApplicationQuit() {
        mNotifyManager.Shutdown();
    }

    public void PlatformLogout() {
        mNotifyManager.Logout();
    }

    /// <summary>
    /// Taking a message also raises the flag that CheckMsgReceived reports.
    /// </summary>
    public PubservMessage NextPubservMessage() {
        PubservMessage msg = mNotifyManager.NextMessage();
        if (msg != null) {
            mMsgReceived = true;
        }
        return msg;
    }
}
