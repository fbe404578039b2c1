using System.Collections.Generic;

public static class CardUtils {
    /// <summary>
    /// Fisher-Yates shuffle with the game's generator, so the same seed gives the same order on
    /// every side of a game.
    /// </summary>
    public static void Shuffle<T>(this List<T> list, RandGen rand) {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = rand.Next(i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
