using UnityEngine;

/// <summary>
/// The board object of a card: where it rests, how it is tinted, whether its face is hidden, and
/// clicks on it, which go to the board's current input handler.
/// </summary>
public class CardScript : MonoBehaviour
{
   public GameCard card;
   public AppUi ui;
   public SaveTransform DestLoc;
   public bool Hidden;
   public bool CardEnabled = true;
   public CardTintStyle Tint;
   public Texture2D CardTexture;

   public static CardScript Get(GameCard gc)
   {
      if(gc == null || gc.gameObject == null)
         return null;
      return gc.gameObject.GetComponent<CardScript>();
   }

   /// <summary>
   /// Art that is missing is a blank placeholder.
   /// </summary>
   public void LoadCardTexture()
   {
      CardTexture = BundleManager.Instance.LoadAsset<Texture2D>("cards", card.def.name) ?? new Texture2D(2, 2);
      name = card.def.name + "(" + card.CardId + ")";
   }

   public void ResetLoc()
   {
      if(DestLoc != null)
         DestLoc.MoveTo(transform);
   }

   public void Detonate()
   {
      Debug.Log("[detonate] " + card.def.name);
   }

   void Update()
   {
      if(ui != null && ui.game != null && !ui.IsAnimating())
         Tint = ui.TopInputHandler.CardTint(this);
   }

   void OnMouseDown()
   {
      if(!CardEnabled || ui == null || ui.IsAnimating())
         return;
      ui.TopInputHandler.CardClicked(this);
   }
}
