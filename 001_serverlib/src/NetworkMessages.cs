/*
 * Defines the messages applied to a GameState. Each subclass carries its own fields and replays
 * itself through HandleMessage, while the base class does nothing and refuses coalescing. Cards
 * and players travel as integer ids and are resolved against the game when the message is handled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a string key with any value; the empty constructor leaves both null.
/// </summary>
public class StringValuePair {
    public string Key;
    public object Value;

    public StringValuePair()
    { }

    public StringValuePair(string akey, object aval)
    {
        Key = akey;
        Value = aval;
    }
}

public class NetworkMessage {
    public virtual void HandleMessage(GameState game) { }
    /// <summary>
    /// Returns true when msg may be merged with this message; the default never allows it.
    /// </summary>
    public virtual bool CanCoalesce(NetworkMessage msg) { return false; }
}

public class EndTurnNetworkMessage : NetworkMessage {
    public override void HandleMessage(GameState game) {
        game.RcvEndTurn();
    }
}

public class ShowTitleNetworkMessage : NetworkMessage {
    public string title;
    public int ctxCardId;
    public string ctxSrc;

    public override void HandleMessage(GameState game) {
        GameContext ctx = null;
        // A negative ctxCardId means no context card. Otherwise FindCard resolves it, and ctxSrc
        // names the source.
        if (ctxCardId >= 0) {
            ctx = new GameContext(game.FindCard(ctxCardId), ctxSrc, null);
        }
        game.RcvShowMessage(title, ctx);
    }
}

public class ClientReadyNetworkMessage : NetworkMessage {
    public override void HandleMessage(GameState game) {
        // Switches to the gameboard scene using the legacy scene loader.
        Application.LoadLevel("gameboard");
    }
}

public class SetPlayerVarNetworkMessage : NetworkMessage {
    public int ctxCardId;
    public string ctxSrc;
    public int playerId;
    public PlayerVar pv;
    public int v;
    public override void HandleMessage(GameState game) {
        GameContext ctx = null;
        // Same context rule as the title message: a negative card id sends no context.
        if (ctxCardId >= 0) {
            ctx = new GameContext(game.FindCard(ctxCardId), ctxSrc, null);
        }
        game.RcvSetPlayerVar(playerId, pv, v, ctx);
    }
}

public class ShuffleDiscardNetworkMessage : NetworkMessage {
    public int playerId;
    public List<int> order;
    public override void HandleMessage(GameState game) {
        game.RcvShuffleDiscard(playerId, order);
    }
}

public class StartGameNetworkMessage : NetworkMessage {
    public StartGameInfo info;
    public override void HandleMessage(GameState game) {
    }
}

public class DiscardPlayerCardsNetworkMessage : NetworkMessage {
    public int playerId;
    public int redraw;
    public override void HandleMessage(GameState game) {
        game.RcvDiscardPlayerCards(playerId, redraw);
    }
}

public class CardCreatedNetworkMessage : NetworkMessage {
    public int ownerId;
    public int cardId;
    public string cardName;
    public CardLoc loc;

    public override void HandleMessage(GameState game) {
        // Only explorer-row creations are handled, and other locations are ignored. A negative
        // ownerId creates the card with no owner.
        if (loc == CardLoc.ExplorerRow) {
            var row = game.explorerRow;
            var card = game.CreateCard(ownerId<0 ? null : game.players[ownerId],
                    cardId, row, cardName, loc);
            game.Ui.CardCreated(card);
        }
    }
}

public class CardMovedNetworkMessage : NetworkMessage {
    public int cardId;
    public CardMovedReason reason;
    public CardLoc prevLoc;
    public int prevIdx;
    public override void HandleMessage(GameState game) {
        game.ReceiveCardMoved(cardId, reason, prevLoc, prevIdx);
    }
    public override string ToString() {
        return string.Format("[CardMovedNetworkMessage cardid:{0} reason:{1} prevloc:{2} previdx:{3}]",
            cardId, reason, prevLoc, prevIdx);
    }
    /// <summary>
    /// Coalescing is allowed only between two Draw moves; any other reason on either side returns
    /// false.
    /// </summary>
    public override bool CanCoalesce(NetworkMessage msg) {
        if (reason == CardMovedReason.Draw)
            if (msg is CardMovedNetworkMessage) {
                var m = msg as CardMovedNetworkMessage;
                return m.reason == CardMovedReason.Draw;
            }

        return false;
    }
}

public class EffectNetworkMessage : NetworkMessage
{
    public int PlayerId;
    public GamePlayerEffect Effect;
    public override void HandleMessage(GameState game)
    {
        // PlayerId indexes game.players directly, so it must be a valid index.
        var player = game.players[PlayerId];
        game.PushEffect(player, Effect, false);
    }
    public override string ToString()
    {
        return string.Format("[EffectNetworkMessage pl:{0} eff:{1}]",
            PlayerId, Effect);
    }
}

public class PopEffectNetworkMessage : NetworkMessage
{
    public int PlayerId;
    public override void HandleMessage(GameState game)
    {
        var player = game.players[PlayerId];
        game.RcvPopEffect(player);
    }
    public override string ToString()
    {
        return string.Format("[PopEffectNetworkMessage pl:{0}]",
            PlayerId);
    }
}
