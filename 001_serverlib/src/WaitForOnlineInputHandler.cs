/// <summary>
/// Waits for the online opponent's turn, which may then be replayed on the board.
/// </summary>
public class WaitForOnlineInputHandler : CardInputHandler {
  public WaitForOnlineInputHandler(AppUi aui) : base(aui) {
  }

  public override bool AllowOnlineUpdate() {
    return true;
  }

  public override bool HasNextGame() {
    return true;
  }
}
