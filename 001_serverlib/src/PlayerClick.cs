/*
 * Holds a board player's name, avatar and authority, and shows the authority on its text mesh.
 * Setting a name also makes the portrait visible. A mouse click is ignored when there is no AppUi
 * or the UI is animating; otherwise it goes to the top input handler as the local or the remote
 * player.
 */
using UnityEngine;

/// <summary>
/// A player's portrait on the board: name, avatar and authority. Clicking the opponent's portrait
/// attacks that player.
/// </summary>
public class PlayerClick : MonoBehaviour
{
   public TextMesh authorityText;
   public string PlayerName;
   public string Avatar;
   public int Authority;

   public bool Visible
   {
      get { return gameObject.activeSelf; }
      set { gameObject.SetActive(value); }
   }

   public void SetName(string aname)
   {
      PlayerName = aname;
      Visible = true;
   }

   public void SetAvatar(string avatar)
   {
      Avatar = avatar;
   }

   public void SetAuthority(int authority)
   {
      Authority = authority;
      if(authorityText != null)
         authorityText.text = authority.ToString();
   }

   public void Detonate()
   {
      Debug.Log("[detonate] " + PlayerName);
   }

   public void BigDetonate()
   {
      Debug.Log("[big detonate] " + PlayerName);
   }

   public void Explode()
   {
      Debug.Log("[explode] " + PlayerName);
   }

   void OnMouseDown()
   {
      AppUi ui = AppUi.Find();
      if(ui == null || ui.IsAnimating())
         return;
      // Only the portrait that is the UI's LocalPlayerScript maps to the local player; any other
      // maps to the remote one.
      GamePlayer pl = ui.LocalPlayerScript == this ? ui.game.localPlayer : ui.game.remotePlayer;
      ui.TopInputHandler.PlayerClicked(pl);
   }
}
