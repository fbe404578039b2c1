/*
 * Outcome codes: success, two size failures, or unknown.
 */
using UnityEngine;

public enum SGT_PackerResult
{
    Success,
    AtlasTooSmall,
    NotEnoughAtlases,
    Unknown
}
