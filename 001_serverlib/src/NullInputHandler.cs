/// <summary>
/// Takes no input: the board waits (for animations, the computer's turn or a replay).
/// </summary>
public class NullInputHandler : InputHandler {
}
