/*
 * Wraps steps in a sequence that lasts at least t seconds: a start marker records the time, the
 * steps run in order, and an end marker holds until t has passed since the marker. With t 2 and
 * steps taking 0.5 s it waits 1.5 s more; steps taking 3 s end it at once.
 */
using UnityEngine;
using System;

public static class WaitAnim
{
  public static SeqAnim Wait (float t, Action<SeqAnim> act)
  {
    SeqAnim sa = new SeqAnim (SeqAnim.Mode.Sequential);
    WaitStartAnim start = new WaitStartAnim ();
    sa.Add (start); 
    act (sa);
    sa.Add (new WaitEndAnim (t, start));
    return sa;
  }
}

public class WaitStartAnim : IQualeniaAnim
{
  public float StartTime;

  public  void Start ()
  {
    StartTime = Time.time;
  }

  public void Tick ()
  {
  }

  public void End ()
  {
  }

  public void CreateDebug (GameObject o)
  {
    o.name = "WaitStart";
  }

  public bool IsEnded {
    get {
      return true;
    }
  }
}

public class WaitEndAnim : IQualeniaAnim
{
  float duration;
  WaitStartAnim startAnim;

  public WaitEndAnim (float t, WaitStartAnim a)
  {
    duration = t;
    startAnim = a;
  }

  public  void Start ()
  {
  }

  public void Tick ()
  {
  }

  public void End ()
  {
  }

  public void CreateDebug (GameObject o)
  {
    o.name = "WaitEnd " + duration;
  }

  public bool IsEnded {
    get {
      return Time.time >= startAnim.StartTime + duration;
    }
  }
}
