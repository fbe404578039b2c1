using System.Collections.Generic;

/// <summary>
/// Picks the best of a list of objects by a rating, like GameCardConsiderRec does for cards.
/// </summary>
public static class ObjectConsiderRec
{
    /// <summary>
    /// The object with the highest rating, the first of them on a tie; a negative rating rules an
    /// object out, and null comes back when every one is ruled out or there is none.
    /// </summary>
    public static object ConsiderObjects(List<object> objects, ObjectRatingDelegate rating)
    {
        object best = null;
        float bestRating = 0f;
        if (objects == null)
            return null;
        foreach (object obj in objects)
        {
            float r = rating(obj);
            if (r < 0f)
                continue;
            if (best == null || r > bestRating)
            {
                best = obj;
                bestRating = r;
            }
        }
        return best;
    }
}
