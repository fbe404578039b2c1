using UnityEngine;

/// <summary>
/// A row of the online lobby: the game with the other player and its state; clicking it opens
/// that game (GameRowScript). A row with no game draws nothing.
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
        GameRowScript.ExecGameItem(FindObjectOfType<OnlineMainScript>(), gameItem);
    }
}
