using UnityEngine;

/// <summary>
/// A menu of pictures, one a choice, over a card; the chosen index (or -1 when cancelled) goes to
/// the callback.
/// </summary>
public class CardMenuSystem : MonoBehaviour
{
   Texture2D[] mTextures;
   object mData;
   PromptCallback mCallback;
   bool mCancellable;

   public void ShowMenu(GameCard gc, object data, Texture2D[] textures, PromptCallback callback, bool cancellable)
   {
      mTextures = textures;
      mData = data;
      mCallback = callback;
      mCancellable = cancellable;
   }

   void Choose(int result)
   {
      var cb = mCallback;
      mTextures = null;
      mCallback = null;
      cb(mData, result);
   }

   void OnGUI()
   {
      if(mTextures == null)
         return;
      for(int i = 0; i < mTextures.Length; ++i)
      {
         if(GUI.Button(new Rect(100 + i * 220, 200, 200, 280), mTextures[i]))
         {
            Choose(i);
            return;
         }
      }
      if(mCancellable && GUI.Button(new Rect(100, 500, 200, 40), "Cancel"))
      {
         Choose(-1);
      }
   }
}
