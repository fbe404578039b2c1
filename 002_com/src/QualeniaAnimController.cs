/*
 * Runs queued animations one at a time in first-in first-out order. Add starts an animation at
 * once when idle, calling Start and its first Tick in the same call; otherwise it queues it. Each
 * Update ticks the current one and then starts queued ones until one stays running. An animation
 * that throws in Start, Tick or End is logged and dropped, and its debug object destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public class QualeniaAnimController : MonoBehaviour 
{
  List<IQualeniaAnim> mAnimQueue = new List<IQualeniaAnim>();
  IQualeniaAnim mExecutingAnim;
  public bool IsPrimary = true;
  public bool IsAnimating {
    get {
      return mAnimQueue.Count > 0 || mExecutingAnim != null;
    }
  }

  public bool debugAnim;
  Dictionary<IQualeniaAnim, GameObject> mDebugObjects = new Dictionary<IQualeniaAnim, GameObject>();
  QualeniaLog mLog = QualeniaLogger.GetLog ("anim");

  void StartExecutingAnim ()
  {
    try {
      mExecutingAnim.Start ();
    }
    catch (System.Exception e) {
      // A dropped animation's debug object goes too.
      GameObject debugObj;
      if (mDebugObjects.TryGetValue(mExecutingAnim, out debugObj)) Destroy(debugObj);
      mDebugObjects.Remove(mExecutingAnim);
      mExecutingAnim = null;
    mLog.LogWarning ("animation failed to start");
      mLog.LogException (e);
    }
    if (mExecutingAnim != null) {
      TickAnim ();
    }
  }

  void TickAnim ()
  {
    try {
      mExecutingAnim.Tick ();
      if (mExecutingAnim.IsEnded) {
        GameObject debugObj;
        // On a normal end the debug object is removed only while debugAnim is still on.
        if (debugAnim && mDebugObjects.TryGetValue(mExecutingAnim, out debugObj)) {
          Destroy(debugObj);
          mDebugObjects.Remove(mExecutingAnim);
        }
        mExecutingAnim.End ();
        mExecutingAnim = null;
      }
    }
    catch (System.Exception e) {
      // A throwing Tick or End abandons the animation without calling End; its debug object goes.
      GameObject debugObj;
      if (mDebugObjects.TryGetValue(mExecutingAnim, out debugObj)) Destroy(debugObj);
      mDebugObjects.Remove(mExecutingAnim);
      mExecutingAnim = null;
    mLog.LogWarning ("TickAnim() failed");
      mLog.LogException (e);
    }
  }

  void Update ()
  {
    if (mExecutingAnim != null) {
      TickAnim ();
    }  
    // A loop, so steps that end in their first Tick, such as a DelegateAnim without time, all run
    // within one Update.
    while (mExecutingAnim == null && mAnimQueue.Count > 0) {
      mExecutingAnim = mAnimQueue [0];
      mAnimQueue.RemoveAt (0);
      StartExecutingAnim ();
    }
  }

  public void Add (IQualeniaAnim anim)
  {
    // Debug objects are made only while debugAnim is on and are keyed by the animation instance.
    if (debugAnim) {
      mLog.Log ("Adding Animation: {0}", anim.ToString());
      GameObject o = new GameObject ();
      anim.CreateDebug (o);
      o.transform.parent = this.transform;
      mDebugObjects [anim] = o;
    }
    if (mAnimQueue.Count == 0 && mExecutingAnim == null) {
      mExecutingAnim = anim;
      StartExecutingAnim ();
    }
    else {
      mAnimQueue.Add (anim);
    }
  }
}
