using UnityEngine;
using System.Xml.Serialization;
using Holoville.HOTween;


/// <summary>
/// Computes a new transform from a source transform.
/// </summary>
public delegate SaveTransform ComputeTransformDelegate( SaveTransform src );

/// <summary>
/// A place on the board that cards move to: the pose of a named scene object, or an offset or
/// turned copy of one. TweenTo queues the move on the board's animations.
/// </summary>
public class SaveTransform
{
   AppUi mUi;
   public string name;
   public Vector3 position;
   public Quaternion rotation;

   public SaveTransform(AppUi ui, Transform t, string aname)
   {
      mUi = ui;
      name = aname;
      position = t.position;
      rotation = t.rotation;
   }

   SaveTransform(SaveTransform src, Vector3 pos, Quaternion rot)
   {
      mUi = src.mUi;
      name = src.name;
      position = pos;
      rotation = rot;
   }

   /// <summary>
   /// The scene object of that name marks the place; it must exist.
   /// </summary>
   public static SaveTransform SaveLoc(AppUi ui, string locname)
   {
      GameObject go = GameObject.Find(locname);
      if(go == null)
      {
         throw new UnityException("Missing board location " + locname);
      }
      return new SaveTransform(ui, go.transform, locname);
   }

   public SaveTransform Offset(float dx, float dy, float dz)
   {
      return new SaveTransform(this, position + new Vector3(dx, dy, dz), rotation);
   }

   public SaveTransform OffsetY(float dy)
   {
      return Offset(0, dy, 0);
   }

   public SaveTransform Rotate(float x, float y, float z)
   {
      return new SaveTransform(this, position, rotation * Quaternion.Euler(x, y, z));
   }

   public SaveTransform RotateY(float y)
   {
      return Rotate(0, y, 0);
   }

   public void MoveTo(Transform t)
   {
      t.position = position;
      t.rotation = rotation;
   }

   public void TweenTo(GameCard gc, float time)
   {
      mUi.AddAnim(new CardAnim(this, gc, time));
   }

   /// <summary>
   /// Moves the object here at once, outside the board's queue of animations.
   /// </summary>
   public Tweener CreateTweener(GameObject go, float time)
   {
      HOTween.To(go.transform, time, "rotation", rotation);
      return HOTween.To(go.transform, time, "position", position);
   }

   public override string ToString()
   {
      return name + position;
   }
}
