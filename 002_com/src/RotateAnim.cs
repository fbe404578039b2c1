/*
 * Time-based rotation of a target's local rotation toward a fixed quaternion, plus a component
 * that builds it from Euler angles and an optional named target parameter. Start captures the
 * current local rotation, and each Tick interpolates by the elapsed fraction of duration.
 */
using UnityEngine;
using System;

public class RotateAnim : IQualeniaAnim
{

  public GameObject target;
  public Quaternion destination;
  public float duration;
  float mStartTime;
  Quaternion mStartRotation;

  public RotateAnim (GameObject target, Quaternion dest, float t)
  {
    if (t <= 0f) {
      throw new UnityException ("time = " + t);
    }
    this.target = target;
    destination = dest;
    duration = t;
  }

  public void Start ()
  {
    mStartTime = Time.time;
    mStartRotation = target.transform.localRotation;
  }

  public void Tick ()
  {
    // Pinned to 1 once time is up; e.g. duration 0.5 and 0.25 s elapsed gives the halfway
    // rotation.
    float p = IsEnded ? 1.0f : Mathf.Min (1.0f, (Time.time - mStartTime) / duration);
    var rot = Quaternion.Lerp (mStartRotation, destination, p);
    target.transform.localRotation = rot;
  }

  public bool IsEnded {
    get {
      return Time.time >= mStartTime + duration;
    }
  }

  public void End ()
  {
  }

  public void CreateDebug (GameObject o)
  {
    var c = o.AddComponent<QualeniaRotateAnim> ();
    c.targetRotation = destination.eulerAngles;
    c.duration = duration;
    c.target = target;
  }
}

public class QualeniaRotateAnim : QualeniaAnim
{
  public GameObject target;
  public string targetParameter;
  public Vector3 targetRotation;
  public float duration = 0.5f;

  public void SetTarget (GameObject t)
  {
    target = t;
  }

  public override IQualeniaAnim CreateAnim ()
  {
    // A named parameter, when given, replaces the target field each time an animation is created.
    if (!String.IsNullOrEmpty (targetParameter)) {
      target = GetObjectParameter (targetParameter);
    }
    return new RotateAnim (target, Quaternion.Euler (targetRotation), duration);
  }
}
