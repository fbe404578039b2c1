/// <summary>
/// While the online opponent plays: the board offers to go to the next game.
/// </summary>
public class NextGameInputHandler : CardInputHandler {
  public NextGameInputHandler(AppUi aui) : base(aui) {
  }

  public override bool HasNextGame() {
    return true;
  }
}
