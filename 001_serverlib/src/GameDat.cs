using System.Collections.Generic;

/// <summary>
/// One online turn: the state at its start, the messages the turn produced and, when saved
/// locally, the state it reached.
/// </summary>
public class GameDat {
    public StartGameInfo start;
    public List<NetworkMessage> messages;
    public StartGameInfo end;

    public GameDat() {
    }

    public GameDat(StartGameInfo start, List<NetworkMessage> messages) {
        this.start = start;
        this.messages = messages;
    }

    public GameDat(StartGameInfo start, List<NetworkMessage> messages, StartGameInfo end) : this(start, messages) {
        this.end = end;
    }

    public string Serialize() {
        return MySerializer.SerializeObject(this);
    }

    public static GameDat Deserialize(string text) {
        return MySerializer.DeserializeObject<GameDat>(text);
    }
}
