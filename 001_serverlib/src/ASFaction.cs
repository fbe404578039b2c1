/*
 * Faction names as plain strings, compared with card definitions' faction fields; Federation is an
 * alias of TradeFederation, so both hold one value.
 */
using UnityEngine;

public class ASFaction
{
    public const string TradeFederation = "Federation";
    public const string Federation = TradeFederation;
    public const string MachineCult = "Machine Cult";
    public const string StarEmpire = "Star Empire";
    public const string Blob = "Blob";
    public const string Unaligned = "Unaligned";
    public const string Gambit = "Gambit";
    public const string Event = "Event";
}
