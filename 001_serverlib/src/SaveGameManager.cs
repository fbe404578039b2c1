using UnityEngine;

/// <summary>
/// The saved games, kept in PlayerPrefs: one single-player game, one pass-and-play game, and the
/// current turn of each online game per player.
/// </summary>
public static class SaveGameManager {
    const string SaveKey = "savegame";
    const string PassAndPlayKey = "passandplay.savegame";

    static void Save(string key, object o) {
        PlayerPrefs.SetString(key, MySerializer.SerializeObject(o));
        PlayerPrefs.Save();
    }

    static void Cancel(string key) {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    public static bool HasSaveGame { get { return PlayerPrefs.HasKey(SaveKey); } }
    public static void SaveGame(StartGameInfo info) { Save(SaveKey, info); }
    public static StartGameInfo LoadGame() { return MySerializer.DeserializeObject<StartGameInfo>(PlayerPrefs.GetString(SaveKey)); }
    public static void CancelSaveGame() { Cancel(SaveKey); }

    public static bool HasPassAndPlaySaveGame { get { return PlayerPrefs.HasKey(PassAndPlayKey); } }
    public static void SavePassAndPlayGame(StartGameInfo info) { Save(PassAndPlayKey, info); }
    public static StartGameInfo LoadPassAndPlayGame() { return MySerializer.DeserializeObject<StartGameInfo>(PlayerPrefs.GetString(PassAndPlayKey)); }
    public static void CancelPassAndPlaySaveGame() { Cancel(PassAndPlayKey); }

    static string OnlineKey(int gameId, string player) {
        return "online." + player + "." + gameId;
    }

    public static void SaveOnlineGame(GameDat dat, string player) {
        PlayerPrefs.SetString(OnlineKey(dat.start.OnlineGameId, player), dat.Serialize());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Null when this player has no saved turn of that game.
    /// </summary>
    public static GameDat LoadOnlineGame(int gameId, string player) {
        string key = OnlineKey(gameId, player);
        return PlayerPrefs.HasKey(key) ? GameDat.Deserialize(PlayerPrefs.GetString(key)) : null;
    }
}
