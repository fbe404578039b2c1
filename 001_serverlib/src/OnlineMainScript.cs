/*
 * Lobby screen that fetches the player's game list, shows it a page at a time in a fixed set of
 * rows, and opens games. The fetch is a WWW polled in Update. RefreshList starts it, and Update
 * both consumes the reply and restarts fetches that were skipped while the online manager was busy
 * or after a message arrived. Static InitNextGame and InitLoadGame leave arguments in InitArgs.
 * With them, the next list that arrives opens the first game where it is the player's turn, or one
 * chosen game, instead of showing the list.
 */
using System;
using System.Collections;
using UnityEngine;

public class OnlineMainScript : StartMenuScreen
{
    public GuiLabel headerLabel;
    public GuiLabel waitLabel;
    public GameObject nextBtn;
    public GameObject prevBtn;
    public GuiButton profileBtn;


    /// <summary>
    /// Index in the game list of the item shown in the first row; it moves by whole pages.
    /// </summary>
    int mScrollIdx = 0;

    /// <summary>
    /// False when a refresh was skipped because the manager was busy; Update's retry depends on
    /// this flag.
    /// </summary>
    bool mHasFetched;

    /// <summary>
    /// Non-null while a list request is in flight; Update clears it once the reply is handled.
    /// </summary>
    WWW mListWww;

    public LobbyButton[] rows;

    public FlashingGuiElementScript flashNewGameBtn;

    bool mNextGameMode;
    /// <summary>
    /// Game id to open when the next list arrives; -1, or any value not above zero, means none.
    /// </summary>
    int mLoadGameId;

    GameList mGameList = new GameList();

    public GameObject PromptEndedGameMsgBox;
    public GuiLabel PromptEndedGameLabel;
    /// <summary>
    /// Game remembered by PromptEndedGame for the replay and rechallenge buttons.
    /// </summary>
    GameItem mEndedGameItem;

    /// <summary>
    /// Must be called before this screen starts, because Start reads these arguments.
    /// </summary>
    public static void InitNextGame()
    {
        Hashtable args = new Hashtable();

        args.Add("nextGameMode", true);
        args.Add("loadGameId", -1);

        InitArgs.Set(typeof(OnlineMainScript), args);
    }

    public static void InitLoadGame(int gid)
    {
        Hashtable args = new Hashtable();

        args.Add("nextGameMode", false);
        args.Add("loadGameId", gid);

        InitArgs.Set(typeof(OnlineMainScript), args);
    }


    public void Start()
    {
        base.Start();

        // The defaults leave both modes off when no arguments were set.
        Hashtable args = InitArgs.Get(typeof(OnlineMainScript), true, new Hashtable 
        {
            { "nextGameMode", false },
            { "loadGameId", -1 }
        });

        mNextGameMode = Convert.ToBoolean(args["nextGameMode"]);
        mLoadGameId = Convert.ToInt32(args["loadGameId"]);

        RefreshList();
    }

    /// <summary>
    /// When the app resumes from pause, the list is fetched again so games that changed in the
    /// background appear.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            OnlineInfoManager.Instance.CheckMsgReceived();        

            RefreshList();
        }
    }

    void SetBadgeCount(int count)
    {
    }

    public void RefreshList()
    {
        // The rows are cleared even when the fetch below is skipped; a call skipped while busy is
        // retried by Update.
        SetWaitLabel("Refreshing...");

        Debug.Log("mListWww = " + mListWww + " busy=" + OnlineInfoManager.Instance.IsBusy);

        if (mListWww != null)
        {
            // Already in progress...
            return;
        }

        if (OnlineInfoManager.Instance.IsBusy)
        {
            mHasFetched = false;
            return;
        }

        Debug.Log("Start fetching games list");

        mHasFetched = true;

        mListWww = OnlineInfoManager.Instance.GetListGamesWww();
    }

    private void SetWaitLabel(string text)
    {
        Debug.Log("SetWaitLabel");

        waitLabel.text = text;
        waitLabel.enabled = true;

        for (int j = 0; j < rows.Length; j++)
        {
            rows[j].gameItem = null;
        }

        nextBtn.SetActive(false);
        prevBtn.SetActive(false);
    }

    /// <summary>
    /// The auto-open modes are tried first, and each is switched off when no game fits, so later
    /// refreshes show the list.
    /// </summary>
    void SetupGameList(GameList list)
    {
        Debug.Log("SetupGameList");

        mGameList = list;
        OnlineInfoManager.Instance.PlayerAvatar.Value = list.Avatar;

        if (mNextGameMode)
        {
            for (int i = 0; i < mGameList.Count; i++)
            {
                if (mGameList[i].IsMyTurn)
                {
                    GameRowScript.ExecGameItem(this, mGameList[i]);
                    return;
                }
            }

            // Didn't find any, we're done
            mNextGameMode = false;
        }

        // With mLoadGameId 42, game 42 opens only if it is in the list and it is the player's
        // turn; otherwise the id becomes -1 and the list is shown.
        if (mLoadGameId > 0)
        {
            // Privileged load means only my turn games
            for (int i = 0; i < mGameList.Count; i++)
            {
                if (mGameList[i].IsMyTurn && mGameList[i].GameId == mLoadGameId)
                {
                    GameRowScript.ExecGameItem(this, mGameList[i]);
                    return;
                }
            }

            // Not found
            mLoadGameId = -1;
        }

        waitLabel.enabled = false;

        // With 5 rows, mScrollIdx 5 and 8 games, rows 0–2 show games 5–7 and rows 3–4 are blank.
        // Next is hidden because 10 < 8 fails, and prev shows because 5 > 0.
        for (int j = 0; j < rows.Length; j++)
        {
            int itemIdx = j + mScrollIdx;
            rows[j].gameItem = itemIdx >= mGameList.Count ? null : mGameList[itemIdx];
        }

        profileBtn.text = string.Format("<color=yellow>{0}</color>\nLevel {1}     {2} / {3} wins",
            OnlineInfoManager.Instance.PlayerName, mGameList.Level, mGameList.Stars, mGameList.StarsNeeded);

        nextBtn.SetActive(mScrollIdx + rows.Length < mGameList.Count);
        prevBtn.SetActive(mScrollIdx > 0);

        // The new-game button flashes only when the list is empty.
        flashNewGameBtn.enabled = (mGameList.Count == 0);
    }


    new public void Update()
    {
        base.Update();

        // Exactly one branch runs each frame: consume a finished reply, retry a skipped fetch, or
        // poll for a new message.
        if (mListWww != null && mListWww.isDone)
        {
            if (mListWww.error == null)
            {
                // A reply starting with "EX" carries a server message, which is shown in place of
                // the rows.
                if (mListWww.text.StartsWith("EX"))
                {
                    SetWaitLabel(mListWww.text.Substring(2).Trim());
                }
                else
                {
                    GameList list = new GameList(mListWww.text);
                    SetBadgeCount(list.ActiveCount);

                    SetupGameList(list);
                }
            }
            else
            {
                SetWaitLabel(mListWww.error);
            }

            mListWww = null;
        }
        else if (mListWww == null && !OnlineInfoManager.Instance.IsBusy && !mHasFetched)
        {
            // Reached only when nothing is in flight, the manager is idle, and the last
            // RefreshList was skipped.
            RefreshList();
        }
        else if (OnlineInfoManager.Instance.CheckMsgReceived())
        {
            RefreshList();
        }
    }

    /// <summary>
    /// Neither scroll method clamps the index; SetupGameList shows each button only when a further
    /// page exists in that direction.
    /// </summary>
    public void ScrollNext()
    {
        mScrollIdx += rows.Length;
        SetupGameList(mGameList);
    }

    public void ScrollPrev()
    {
        mScrollIdx -= rows.Length;
        SetupGameList(mGameList);
    }

    public void StartGame()
    {
        LoadMenu("OnlineStartGameMenu");
    }

    public void ChangePassword()
    {
        LoadMenu("OnlineChangePasswordScreen");
    }

    public void PromptEndedGame(GameItem item)
    {
        mEndedGameItem = item;

        PromptEndedGameMsgBox.SetActive(true);
        PromptEndedGameLabel.text = "Your game with " + item.otherPlayer + " has ended.";
    }

    public void EndedGame_Replay()
    {
        GameRowScript.ExecGameItem(this, mEndedGameItem);
    }

    public void EndedGame_Rechallenge()
    {
        // The opponent's name goes to prefs before the challenge screen loads.
        OnlineStartChallengeScript.SetChallenged(mEndedGameItem.otherPlayer);
        LoadMenu("OnlineStartChallengeScreen");
    }

    public void EndedGame_Close()
    {
        PromptEndedGameMsgBox.SetActive(false);
    }

    public void Open_Leaderboard()
    {
        LoadMenu("LeaderboardScreen");
    }
}
