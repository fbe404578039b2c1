/*
 * Callback types in serverlib for game messages, matchmaking results and plain notifications.
 */
using UnityEngine;

namespace serverlib {
    public delegate void SrGameMsgCallback(SrGameConnection game, string gamemsg);
    public delegate void SrMatchmakeCallback(SrGameConnection game);

    public delegate void SrCallback();
}
