using UnityEngine;

/// <summary>
/// Faction names are matched as exact strings against card definitions.
/// </summary>
public class Factions
{
    public const string TradeFederation = "Federation";
    public const string MachineCult = "Machine Cult";
    public const string StarEmpire = "Star Empire";
    public const string Blob = "Blob";
}
