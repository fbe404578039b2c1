/*
 * Moves a card's object from its pose at Start to a saved transform over mTime seconds, blending
 * along animCurve, and places it exactly there in End. The caller runs Start once, then Tick each
 * frame until IsEnded, then End. Start records the start time and pose that Tick blends from. Each
 * step does nothing once the card has no game object.
 */
using UnityEngine;

/// <summary>
/// Moves a card's object to a place on the board over time, along animCurve. The place becomes
/// the card's resting place as soon as the move is queued.
/// </summary>
public class CardAnim : ICardAnim
{
   public static readonly AnimationCurve LINEAR_ANIMATION_CURVE = AnimationCurve.Linear(0, 0, 1, 1);
   public AnimationCurve animCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

   SaveTransform mDest;
   GameCard mCard;
   float mTime;
   float mStartTime;
   Vector3 mFromPos;
   Quaternion mFromRot;

   public CardAnim(SaveTransform dest, GameCard gc, float time)
   {
      mDest = dest;
      mCard = gc;
      mTime = time;
      CardScript cs = CardScript.Get(gc);
      if(cs != null)
      {
         cs.DestLoc = dest;
      }
   }

   Transform Target
   {
      get { return mCard.gameObject != null ? mCard.gameObject.transform : null; }
   }

   public void Start()
   {
      mStartTime = Time.time;
      if(Target != null)
      {
         mFromPos = Target.position;
         mFromRot = Target.rotation;
      }
   }

   public void Tick()
   {
      if(Target == null || mTime <= 0)
         return;
      // Elapsed time over mTime is capped at 1 before it goes through the curve. With mTime 0.5
      // and 0.25 s gone, the curve gets 0.5, and the ease-in-out curve returns 0.5, so the card is
      // halfway.
      float t = animCurve.Evaluate(Mathf.Min(1, (Time.time - mStartTime) / mTime));
      Target.position = Vector3.LerpUnclamped(mFromPos, mDest.position, t);
      Target.rotation = Quaternion.Lerp(mFromRot, mDest.rotation, t);
   }

   public bool IsEnded
   {
      // With mTime zero or less this is true at once and Tick never moves the card, so End alone
      // places it.
      get { return Target == null || Time.time >= mStartTime + mTime; }
   }

   public void End()
   {
      if(Target != null)
      {
         mDest.MoveTo(Target);
      }
   }

   public void CreateDebug(GameObject o)
   {
      o.name = "CardAnim " + mCard + " to " + mDest;
   }
}
