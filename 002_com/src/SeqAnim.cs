/*
 * Groups animations into one step that runs its children either one after another or in parallel,
 * optionally staggered by delay. Children wait in mAnimQueue and move to mExecQueue when started.
 * They leave it, with End called, once their IsEnded turns true, and the group ends when both
 * lists are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqAnim : ICardAnim
{
  public enum Mode
  {
    Sequential,
    Parallel
  }
  Mode mMode;
  public float delay;

  float mStartTime;
  List<IQualeniaAnim> mAnimQueue = new List<IQualeniaAnim> ();
  List<IQualeniaAnim> mExecQueue = new List<IQualeniaAnim> ();

  public SeqAnim (Mode mode = SeqAnim.Mode.Parallel, float d = 0.0f)
  {
    mMode = mode;
    delay = d;
  }

  /// <summary>
  /// A negative interval runs the children one after another; otherwise they start interval
  /// seconds apart.
  /// </summary>
  public SeqAnim (float interval) : this (interval < 0 ? Mode.Sequential : Mode.Parallel, Mathf.Max (0, interval))
  {
  }

  public float interval { get { return delay; } set { delay = value; } }

  public bool IsEmpty { get { return IsEnded; } }

  public void Add (IQualeniaAnim anim)
  {
    mAnimQueue.Add (anim);
  }

  public void AddAnim (ICardAnim anim)
  {
    Add (anim);
  }

  void StartAnim (int idx)
  {
    var anim = mAnimQueue [idx];
    mExecQueue.Add (anim);
    mAnimQueue.RemoveAt (idx);
    anim.Start ();
  }

  public void Start ()
  {
    mStartTime = Time.time;
    if (mAnimQueue.Count == 0) {
      return;
    }
    // Parallel with no delay starts every child now; otherwise only the first starts here.
    if (mMode == Mode.Parallel && delay <= 0.0f) {
      foreach (var a in mAnimQueue) {
        a.Start ();
      }
      mExecQueue.AddRange (mAnimQueue);
      mAnimQueue.Clear ();
    }
    else {
      StartAnim (0);
    }
  }

  static bool CheckEnd (IQualeniaAnim x)
  {
    if (!x.IsEnded) {
      return false;
    }
    x.End ();
    return true;
  }


  public void Tick ()
  {
    // The next sequential child starts on the Tick after the previous one was removed; delay is
    // not used in this mode.
    if (mMode == Mode.Sequential && mExecQueue.Count == 0 && mAnimQueue.Count > 0) {
      StartAnim (0);
    }
    // Staggered start: with delay 0.3 children start at 0, then after more than 0.3 s, then 0.3 s
    // later again, one per Tick.
    if (mMode == Mode.Parallel && mAnimQueue.Count > 0 && Time.time - mStartTime > delay ) {
        StartAnim (0);
        mStartTime = Time.time;
    }
    // Tick animations
    foreach (var a in mExecQueue) {
      a.Tick ();
    }
    // Remove ended
    mExecQueue.RemoveAll (x => CheckEnd (x));
  }

  public bool IsEnded {
    get {
      return mAnimQueue.Count == 0 && mExecQueue.Count == 0;
    }
  }

  public void End ()
  {
  }

  public void CreateDebug (GameObject o)
  {
    var s = o.AddComponent<QualeniaSeqAnim> ();
    o.name = mMode + " " + delay;
    s.animMode = mMode;
    s.delay = delay;
    // Only children not yet started are shown.
    foreach (var anim in mAnimQueue) {
      GameObject c = new GameObject ();
      c.transform.parent = o.transform;
      anim.CreateDebug (c);
    }
  }
}
