using UnityEngine;
using System;

/// <summary>
/// Shows the stars earned in a mission; at the end of a game its button continues.
/// </summary>
public class AchievementPanel : MonoBehaviour
{
   int mStars;
   bool mEndOfGame;
   Action mOnClose;

   public void Show(int stars, bool endOfGame, Action onClose)
   {
      mStars = stars;
      mEndOfGame = endOfGame;
      mOnClose = onClose;
   }

   void OnGUI()
   {
      if(mOnClose == null)
         return;
      GUI.Label(new Rect(300, 200, 400, 40), "Stars earned: " + mStars);
      if(GUI.Button(new Rect(400, 300, 200, 40), mEndOfGame ? "Continue" : "Close"))
      {
         var cb = mOnClose;
         mOnClose = null;
         cb();
      }
   }
}
