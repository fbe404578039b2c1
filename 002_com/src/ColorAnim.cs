/*
 * Time-based colour tween for one material slot of a MeshRenderer, plus a component wrapper that
 * builds it from inspector values. Start records the start time and the current colour, and each
 * Tick lerps from it toward destColor by the elapsed fraction of duration.
 */
using UnityEngine;
using System;

public class ColorAnim : IQualeniaAnim
{

  public GameObject target;
  public Color destColor;
  public float duration;
  float mStartTime;
  Color mStartColor;
  MeshRenderer mRenderer;
  public int materialIndex = 0;
  public string colorProperty = "_Color";

  public ColorAnim (GameObject target, Color destColor, float duration)
  {
    // A zero duration would divide by zero in Tick, so it is refused.
    if (duration <= 0f) {
      throw new UnityException ("time = " + duration);
    }
    this.target = target;
    this.destColor = destColor;
    this.duration = duration;
  }

  public void Start ()
  {
    mStartTime = Time.time;
    mRenderer = target.GetComponent<MeshRenderer> ();
    mStartColor = mRenderer.materials [materialIndex].GetColor (colorProperty);
  }

  public void Tick ()
  {
    // Once the time is up p is pinned to 1 so the last tick lands exactly on destColor; e.g.
    // duration 2 and 0.5 s elapsed gives p = 0.25.
    float p = IsEnded ? 1.0f : Mathf.Min (1.0f, (Time.time - mStartTime) / duration);
    var color = Color.Lerp (mStartColor, destColor, p);
    mRenderer.materials [materialIndex].SetColor (colorProperty, color);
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
    var c = o.AddComponent<QualeniaColorAnim> ();
    c.finalColor = destColor;
    c.duration = duration;
    c.target = target;
  }
}

public class QualeniaColorAnim : QualeniaAnim
{
  public Color finalColor;
  public GameObject target;
  public string targetParameter;
  public float duration = 0.5f;

  public void Start ()
  {
  }

  public override IQualeniaAnim CreateAnim ()
  {
    if (!String.IsNullOrEmpty (targetParameter)) {
      target = GetObjectParameter (targetParameter);
    }
    return new ColorAnim (target, finalColor, duration);
  }
}
