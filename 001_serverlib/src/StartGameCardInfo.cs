using System.Collections.Generic;

/// <summary>
/// One card of a saved game: its id, its name and what it has used this turn.
/// </summary>
public class StartGameCardInfo {
    public int CardId;
    public string CardName;
    public bool AllyAvailable;
    public bool AllyActivated;
    public bool ActionActivated;

    public StartGameCardInfo() {
    }

    public StartGameCardInfo(GameCard gc) {
        CardId = gc.CardId;
        CardName = gc.def.name;
        AllyAvailable = gc.allyAvailable;
        AllyActivated = gc.allyActivated;
        ActionActivated = gc.actionActivated;
    }

    public static List<StartGameCardInfo> FromCards(IEnumerable<GameCard> cards) {
        var lst = new List<StartGameCardInfo>();
        foreach (var gc in cards) {
            if (gc != null)
                lst.Add(new StartGameCardInfo(gc));
        }
        return lst;
    }

    /// <summary>
    /// Recreates the saved cards in a zone of the game, with their ids and turn state.
    /// </summary>
    public static void FillGameCard(GameState game, GamePlayer owner, List<GameCard> dest, List<StartGameCardInfo> cards, CardLoc loc) {
        foreach (var ci in cards) {
            var gc = game.CreateCard(owner, ci.CardId, dest, ci.CardName, loc);
            gc.allyAvailable = ci.AllyAvailable;
            gc.allyActivated = ci.AllyActivated;
            gc.actionActivated = ci.ActionActivated;
        }
    }

    /// <summary>
    /// Recreates cards that are only counted (bought and scrapped cards), outside any zone.
    /// </summary>
    public static void FillCardInfo(List<StartGameCardInfo> cards, List<GameCard> dest) {
        foreach (var ci in cards) {
            dest.Add(new GameCard(null, ci.CardId, null, CardDefs.Instance.GetDef(ci.CardName)));
        }
    }
}
