using System.Collections.Generic;

/// <summary>
/// Helpers the AI behaviours share.
/// </summary>
public static class AiLib
{
    /// <summary>
    /// The cards the current player could buy at a cost from minCost to maxCost: the trade row,
    /// and the explorer row when explorers is true.
    /// </summary>
    public static List<GameCard> BuildConsiders(GameState gs, int minCost, int maxCost, bool explorers)
    {
        List<GameCard> list = new List<GameCard>();
        foreach (GameCard gc in gs.CenterRowCardList)
        {
            if (gc.def.cardType != CardType.SrEvent && gc.def.tradeCost >= minCost && gc.def.tradeCost <= maxCost)
                list.Add(gc);
        }
        if (explorers)
        {
            foreach (GameCard gc in gs.explorerRow)
            {
                if (gc.def.tradeCost >= minCost && gc.def.tradeCost <= maxCost)
                    list.Add(gc);
            }
        }
        return list;
    }
}
