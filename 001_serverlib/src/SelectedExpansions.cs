using System.Collections.Generic;

/// <summary>
/// The expansions chosen for a game, kept as a bit field whose bits are the StarRealmsExpansion
/// ordinals, so the number stored in saves and sent online stays the same.
/// </summary>
public class SelectedExpansions {
    public int BitField;

    public SelectedExpansions() {
    }

    public SelectedExpansions(int bitField) {
        BitField = bitField;
    }

    bool Get(StarRealmsExpansion e) {
        return (BitField & (1 << (int)e)) != 0;
    }

    void Set(StarRealmsExpansion e, bool value) {
        if (value)
            BitField |= 1 << (int)e;
        else
            BitField &= ~(1 << (int)e);
    }

    public bool GambitsCardsOnly { get { return Get(StarRealmsExpansion.GambitCardsOnly); } set { Set(StarRealmsExpansion.GambitCardsOnly, value); } }
    public bool GambitsShipsOnly { get { return Get(StarRealmsExpansion.GambitShipsOnly); } set { Set(StarRealmsExpansion.GambitShipsOnly, value); } }
    public bool CrisisBasesAndShips { get { return Get(StarRealmsExpansion.CrisisBasesAndShips); } set { Set(StarRealmsExpansion.CrisisBasesAndShips, value); } }
    public bool CrisisEvents { get { return Get(StarRealmsExpansion.CrisisEvents); } set { Set(StarRealmsExpansion.CrisisEvents, value); } }
    public bool CrisisHeroes { get { return Get(StarRealmsExpansion.CrisisHeroes); } set { Set(StarRealmsExpansion.CrisisHeroes, value); } }
    public bool CrisisFleets { get { return Get(StarRealmsExpansion.CrisisFleets); } set { Set(StarRealmsExpansion.CrisisFleets, value); } }

    /// <summary>
    /// The names of the chosen expansions joined by '+', or "None": the analytics send this.
    /// </summary>
    public override string ToString() {
        var names = new List<string>();
        for (var e = StarRealmsExpansion.GambitCardsOnly; e <= StarRealmsExpansion.CrisisFleets; e++) {
            if (Get(e))
                names.Add(e.ToString());
        }
        return names.Count == 0 ? "None" : string.Join("+", names.ToArray());
    }
}
