using UnityEngine;

/// <summary>
/// A row of the online lobby: the game with the other player and its state; clicking it opens
/// that game (GameRowScript), or for an ended game the lobby's prompt. A row with no game draws
/// nothing.
/// </summary>
public class LobbyButton : GuiButton
{
    public GameItem gameItem;

    protected override void DrawElement(Rect r)
    {
        if (gameItem == null)
            return;
        text = gameItem.otherPlayer + " - " + gameItem.Subtitle + " (" + gameItem.LastTime + ")";
        base.DrawElement(r);
    }

    protected override void HandleButtonClick()
    {
        OnlineMainScript lobby = FindObjectOfType<OnlineMainScript>();
        if (gameItem.IsEnded)
            lobby.PromptEndedGame(gameItem);
        else
            GameRowScript.ExecGameItem(lobby, gameItem);
    }
}
