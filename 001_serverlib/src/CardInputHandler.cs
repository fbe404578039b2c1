/// <summary>
/// An input handler of the board, which it holds as ui.
/// </summary>
public class CardInputHandler : InputHandler {
  public AppUi ui;

  public CardInputHandler(AppUi aui) {
    ui = aui;
  }
}
