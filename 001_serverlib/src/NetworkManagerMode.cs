/// <summary>
/// Modes a network manager can be in: none, interface or online.
/// </summary>
public enum NetworkManagerMode {
    None,
    Interface,
    Online,
}
