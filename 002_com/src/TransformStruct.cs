/*
 * Snapshot of a transform's world position and rotation and its local scale that can be blended,
 * offset, written back or tweened with DOTween.
 */
using UnityEngine;
using System;
using DG.Tweening;

[Serializable]
public class TransformStruct
{
  public Vector3 position;
  public Quaternion rotation;
  public Vector3 localScale;

  public TransformStruct ()
  {
  }

  public  TransformStruct (Transform t)
  {
    position = t.position;
    rotation = t.rotation;
    localScale = t.localScale;
  }

  /// <summary>
  /// Each part is blended on its own; t is clamped to 0..1 by the Unity Lerp calls.
  /// </summary>
  public static TransformStruct Lerp (TransformStruct a, TransformStruct b, float t)
  {
    return new TransformStruct () {
      position = Vector3.Lerp (a.position, b.position, t),
      rotation = Quaternion.Lerp (a.rotation, b.rotation, t),
      localScale = Vector3.Lerp (a.localScale, b.localScale, t)
    };
  }

  public TransformStruct Translate (Vector3 d)
  {
    return new TransformStruct () {
      position = position + d,
      rotation = rotation,
      localScale = localScale
    };
  }

  public void SetTransform (Transform t)
  {
    t.position = position;
    t.rotation = rotation;
    t.localScale = localScale;
  }

  /// <summary>
  /// The three tweens are inserted at time 0, so they run together for timing seconds; rotation
  /// goes through Euler angles.
  /// </summary>
  public Tween Tween (Transform t, float timing)
  {
    var s = DOTween.Sequence ();
    s.Insert(0.0f, t.DOMove(position, timing));
    s.Insert(0.0f, t.DORotate(rotation.eulerAngles, timing));
    s.Insert(0.0f, t.DOScale(localScale, timing));
    return s;
  }

  public override string ToString ()
  {
    return string.Format ("[pos:{0} rot:{1} scale:{2}", position, rotation, localScale);
  }
}
