/*
 * Start sets EndTime to duration seconds after the current time, and IsEnded becomes true once
 * Time.time reaches it; Tick and End do nothing. For example, duration 0.5 started at 3.0 ends at
 * 3.5. Before Start, EndTime is 0, so IsEnded already reads true.
 */
using UnityEngine;

public class SleepAnim : IQualeniaAnim {
    public float	EndTime = 0;
    public float	duration;

    public SleepAnim( float d ){
        duration = d;
    }

    public void Start () {
        EndTime = Time.time + duration;
    }

    public void Tick () {
    }

	public void End() {
	}

    public void CreateDebug(GameObject o) {
        o.name = "Sleep " + duration;
    }

    public bool IsEnded {
        get {
            return Time.time >= EndTime;
        }
    }

}
