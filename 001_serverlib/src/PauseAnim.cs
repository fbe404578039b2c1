using UnityEngine;

/// <summary>
/// Holds a sequence of card moves for a moment, so a shown card can be seen.
/// </summary>
public class PauseAnim : ICardAnim
{
   const float Duration = 1.0f;
   float mEndTime;

   public void Start()
   {
      mEndTime = Time.time + Duration;
   }

   public void Tick()
   {
   }

   public bool IsEnded
   {
      get { return Time.time >= mEndTime; }
   }

   public void End()
   {
   }

   public void CreateDebug(GameObject o)
   {
      o.name = "Pause " + Duration;
   }
}
