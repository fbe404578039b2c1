/*
 * Polls one web request for an online game's saved data and then settles on either the server copy
 * or the locally saved copy. Callers poll Complete until it is true, then read Error or Response.
 * Each property runs the completion check first, so reading any of them moves the fetch forward.
 */
using UnityEngine;
using System;

public class FetchGameInfo {

    private WWW mWww;
    private string mError;
    private GameDat mDat;
    private int mGameId;
    private bool mUseLocal;

    public FetchGameInfo(int gameid, bool uselocal) {
        mGameId = gameid;
        mUseLocal = uselocal;
        Debug.Log("Fetching game info for g" + gameid);
        mWww = OnlineInfoManager.Instance.GetFetchGameInfoWww(gameid);

    }

    /// <summary>
    /// Does nothing until the request is done. It then parses the server text, loads the local save
    /// for the same game and player, and chooses between the two.
    /// </summary>
    void CheckComplete() {
        if (mWww == null) return;
        if (mWww.isDone) {
            if (mWww.error != null) {
                Debug.Log("Fetching error fetching game info " + mWww.error);
                mError = mWww.error;
            }
            else {
                try {
                    var dat = GameDat.Deserialize(mWww.text);
                    var localDat = SaveGameManager.LoadOnlineGame(mGameId, OnlineInfoManager.Instance.PlayerName);
                    // The local save is used only when the caller allowed it and both copies are
                    // at the same turn. For example, remote turn 7 against local turn 6 loads the
                    // remote copy.
                    if (localDat != null && mUseLocal && dat.start.CurrentTurn == localDat.start.CurrentTurn) {
                        Debug.Log("Loading local dat");
                        mDat = localDat;
                    }
                    else {
                        Debug.Log("Loading remote dat");
                        mDat = dat;
                    }
                }
                catch(Exception ex) {
                    Debug.LogException(ex);
                    // A parse or load failure leaves Response null, and this message replaces the
                    // exception text in Error.
                    mError = "Error reading online information";
                }
            }
            // Clearing the request marks the fetch finished. The result is therefore processed
            // once, and Complete turns true on success and on failure alike.
            mWww = null;
        }

    }

    public bool Complete { get { CheckComplete(); return mWww == null; } }
    public string Error { get { CheckComplete(); return mError; } }
    public GameDat Response { get { CheckComplete(); return mDat; } }

}
