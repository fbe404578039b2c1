using UnityEngine;

/// <summary>
/// Shows a short message over an object of the board when its turn in the queue comes.
/// </summary>
public class ScoreFlashAnim : ICardAnim
{
   ScoreFlash mFlash;
   GameObject mTarget;
   string mText;
   GUIStyle mStyle;

   public ScoreFlashAnim(ScoreFlash flash, GameObject target, string text, GUIStyle style)
   {
      mFlash = flash;
      mTarget = target;
      mText = text;
      mStyle = style;
   }

   public void Start()
   {
      mFlash.PushLocal(mText, mStyle);
   }

   public void Tick()
   {
   }

   public bool IsEnded
   {
      get { return true; }
   }

   public void End()
   {
   }

   public void CreateDebug(GameObject o)
   {
      o.name = "ScoreFlash " + mText + " at " + (mTarget != null ? mTarget.name : "-");
   }
}
