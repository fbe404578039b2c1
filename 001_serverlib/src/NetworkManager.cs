using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Records what the local player does in an online game as messages for the turn's data; in a
/// game on this device (Mode None) and while a turn is being replayed nothing is recorded.
/// </summary>
public class NetworkManager {
    static NetworkManager mInstance;

    public static NetworkManager Instance {
        get {
            if (mInstance == null)
                mInstance = new NetworkManager();
            return mInstance;
        }
    }

    public GameState Game;
    public NetworkManagerMode Mode = NetworkManagerMode.None;
    public List<NetworkMessage> MessageQueue = new List<NetworkMessage>();
    public bool ReplayMode;

    public void Disconnect() {
        Game = null;
        Mode = NetworkManagerMode.None;
    }

    public void SendRpcMsg(NetworkMessage msg) {
        if (Mode == NetworkManagerMode.None || ReplayMode)
            return;
        MessageQueue.Add(msg);
    }

    static int CardId(GameContext ctx) {
        return ctx == null || ctx.card == null ? -1 : ctx.card.CardId;
    }

    public void SendCardMoved(GameCard gc, CardMovedReason reason, CardLoc prevLoc, int prevIdx, GameContext ctx) {
        SendRpcMsg(new CardMovedNetworkMessage { cardId = gc.CardId, reason = reason, prevLoc = prevLoc, prevIdx = prevIdx });
    }

    public void SendShowMessage(string title, GameContext ctx) {
        SendRpcMsg(new ShowTitleNetworkMessage { title = title, ctxCardId = CardId(ctx), ctxSrc = ctx == null ? null : ctx.source });
    }

    public void SendSetPlayerVar(GamePlayer pl, PlayerVar pv, int v, GameContext ctx) {
        SendRpcMsg(new SetPlayerVarNetworkMessage { playerId = pl.PlayerId, pv = pv, v = v, ctxCardId = CardId(ctx), ctxSrc = ctx == null ? null : ctx.source });
    }

    public void SendShuffleDiscard(GamePlayer pl) {
        SendRpcMsg(new ShuffleDiscardNetworkMessage { playerId = pl.PlayerId, order = pl.deck.Select(c => c.CardId).ToList() });
    }

    public void SendDiscardPlayerCards(GamePlayer pl, int redraw) {
        SendRpcMsg(new DiscardPlayerCardsNetworkMessage { playerId = pl.PlayerId, redraw = redraw });
    }

    public void SendCardCreated(GameCard gc) {
        SendRpcMsg(new CardCreatedNetworkMessage { ownerId = gc.owner == null ? -1 : gc.owner.PlayerId, cardId = gc.CardId, cardName = gc.def.name, loc = gc.loc });
    }

    public void SendEndTurn() {
        SendRpcMsg(new EndTurnNetworkMessage());
        SubmitTurn();
    }

    /// <summary>
    /// The end of a game needs no message of its own: the last change of authority carries it, in
    /// the turn that is submitted now.
    /// </summary>
    public void SendEndGame() {
        SubmitTurn();
    }

    // An online turn goes up with its start state and its messages; the next turn starts a new queue.
    void SubmitTurn() {
        if (Mode != NetworkManagerMode.Online || ReplayMode)
            return;
        OnlineInfoManager.Instance.EndTurn(Game.OnlineGameId, Game.StartTurnState, MessageQueue, Game);
        MessageQueue = new List<NetworkMessage>();
    }
}
