using UnityEngine;

/// <summary>
/// Counts the time spent on the board and reports it when the board is left.
/// </summary>
public class GameboardTimeTracker : MonoBehaviour
{
   float mStartTime;

   void Start()
   {
      mStartTime = Time.realtimeSinceStartup;
   }

   public void SendTime()
   {
      SrAnalytics.Track("GameboardTime", "Seconds", Time.realtimeSinceStartup - mStartTime);
      mStartTime = Time.realtimeSinceStartup;
   }
}
