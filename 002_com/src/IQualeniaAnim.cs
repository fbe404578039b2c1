/*
 * Defines the animation step contract and two steps built on it. DelegateAnim runs a callback when
 * started and can stay open for a fixed real-time span. SpawnAnim defers creating its inner
 * animation until it is started, then forwards each call to it.
 */
using UnityEngine;

/// <summary>
/// Contract used by the controller and SeqAnim: Start once, Tick each frame until IsEnded, then End
/// once.
/// Members cover starting, ticking, checking and forcing the end, and debug output.
/// </summary>
public interface IQualeniaAnim
{
  void Start ();

  void Tick ();

  void End ();

  void CreateDebug (GameObject o);

  bool IsEnded {
    get;
  }
}

public class DelegateAnim : ICardAnim
{
  public delegate void PerformDelegate ();
  public PerformDelegate perform;
  bool mPerformed;
  public string description;
  float _time;
  float _finishTime;

  public DelegateAnim (PerformDelegate perform)
  {
    this.perform = perform;
    description = "-";
  }

  public DelegateAnim (DelegateAnimHandler handler, object data) : this (() => handler (data))
  {
  }

  public DelegateAnim (PerformDelegate perform, string desc)
  {
    this.perform = perform;
    description = desc;
  }

  public DelegateAnim (PerformDelegate perform, string desc, float time)
  {
    this.perform = perform;
    description = desc;
    _time = time;
  }

  /// <summary>
  /// The callback runs at Start; with no positive time the step ends at once, otherwise on the
  /// first Tick at or after start plus time in unscaled real time, e.g. 12.0 for time 2 started at
  /// 10.0.
  /// </summary>
  public void Start ()
  {
    perform ();
    if (_time > 0f) {
      _finishTime = Time.realtimeSinceStartup + _time;
    } else {
      mPerformed = true;
    }

  }

  public void Tick ()
  {
    if (_finishTime > 0f && Time.realtimeSinceStartup >= _finishTime) {
      mPerformed = true;
    }
  }

  public void End ()
  {
  }

  public bool IsEnded {
    get {
    return mPerformed;
    }
  }

  public void CreateDebug (GameObject o)
  {
    o.name = description + " DelegateAnim";
  }
}

public class SpawnAnim : IQualeniaAnim
{
  public delegate IQualeniaAnim SpawnDelegate();
  public SpawnDelegate dlg;
  public IQualeniaAnim spawn;
  public string description;

  public SpawnAnim (SpawnDelegate create, string desc)
  {
    dlg = create;
    description = desc;
  }

  public void Start ()
  {
    // Built at Start, so the delegate sees state as of when this step is reached; Tick, End and
    // IsEnded need Start first.
    spawn = dlg();
    spawn.Start ();
  }

  public void Tick ()
  {
    spawn.Tick ();
  }

  public void End ()
  {
    spawn.End ();
  }

  public bool IsEnded {
    get {
      return spawn.IsEnded;
    }
  }

  public void CreateDebug (GameObject o)
  {
    o.name = description + " SpawnAnim";
  }
}
