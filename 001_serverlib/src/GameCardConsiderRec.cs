using System.Collections.Generic;

/// <summary>
/// Picks the best card of a list by a rating. A negative rating rules a card out, so the answer
/// is null when every card is ruled out or there is none.
/// </summary>
public static class GameCardConsiderRec
{
    /// <summary>
    /// The card with the highest rating; the first of them on a tie.
    /// </summary>
    public static GameCard Consider(this IEnumerable<GameCard> cards, GameCardRatingDelegate rating)
    {
        GameCard best = null;
        float bestRating = 0f;
        if (cards == null)
            return null;
        foreach (GameCard gc in cards)
        {
            if (gc == null)
                continue;
            float r = rating(gc);
            if (r < 0f)
                continue;
            if (best == null || r > bestRating)
            {
                best = gc;
                bestRating = r;
            }
        }
        return best;
    }

    /// <summary>
    /// The card with the highest first rating; a tie goes to the higher second rating, and so on,
    /// then to the first card. A negative first rating rules a card out.
    /// </summary>
    public static GameCard ConsiderTies(List<GameCard> cards, GameCardRatingDelegate[] ratings)
    {
        GameCard best = null;
        float[] bestRatings = null;
        if (cards == null || ratings == null || ratings.Length == 0)
            return null;
        foreach (GameCard gc in cards)
        {
            if (gc == null)
                continue;
            float[] r = new float[ratings.Length];
            for (int i = 0; i < ratings.Length; i++)
                r[i] = ratings[i](gc);
            if (r[0] < 0f)
                continue;
            if (best == null || IsBetter(r, bestRatings))
            {
                best = gc;
                bestRatings = r;
            }
        }
        return best;
    }

    private static bool IsBetter(float[] a, float[] b)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] > b[i])
                return true;
            if (a[i] < b[i])
                return false;
        }
        return false;
    }
}
