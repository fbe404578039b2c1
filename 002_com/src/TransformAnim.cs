/*
 * Moves a GameObject from its pose at Start to a destination TransformStruct over duration
 * seconds, with Tick interpolating by elapsed time through TransformStruct.Lerp. A duration of
 * zero snaps to the destination in Start and counts as ended at once. Start also records the
 * destination on the object's ITransformDestination component, if it has one, so GetDestination
 * reports where an object is heading. CreateDebug attaches a QualeniaTransformAnim that receives
 * the move's start pose and progress.
 */
using System;
using UnityEngine;

public class TransformAnim : IQualeniaAnim {
    public GameObject				target;
    public TransformStruct			destination;
    public float					duration;

    private float mStartTime;
    private TransformStruct mStartPos;
    public Transform reparent;

    private QualeniaTransformAnim debugAnim = null;

    /// <summary>
    /// A negative duration or a null target throws, so Start and Tick can use both without checks.
    /// </summary>
    public TransformAnim(GameObject target, TransformStruct dest, float t){
        if (t < 0) {
            throw new UnityException("time = " + t); 
        }

        if (target == null) {
            throw new ArgumentNullException("target");
        }

        this.target = target;
        this.destination = dest;
        this.duration = t;
    }

    /// <summary>
    /// Objects without an ITransformDestination component are left untouched.
    /// </summary>
    public static void RecordDestination(GameObject obj, TransformStruct dest) {
        var td = obj.GetComponent<ITransformDestination>();
        if (td != null) {
            td.Destination = dest;
        }
    }
    
    /// <summary>
    /// Returns the recorded destination when there is one and the current transform otherwise.
    /// </summary>
    public static TransformStruct GetDestination(GameObject obj) {
        var td = obj.GetComponent<ITransformDestination>();
        if (td != null) {
            return td.Destination;
        }

        return new TransformStruct(obj.transform);
    }

    /// <summary>
    /// reparent is applied only on the timed path; a zero-duration move never changes the parent.
    /// </summary>
    public void Start () {
        if (duration == 0) {
            destination.SetTransform(target.transform);
        } else {
            mStartTime = Time.time;
            mStartPos = new TransformStruct(target.transform);

            if (reparent != null) {
                target.transform.parent = reparent;
            }

            if (debugAnim != null) {
                debugAnim.startPos = mStartPos;
            }
        }

        // Recording happens in Start on both paths, so the destination can be read through
        // GetDestination from the moment the move begins.
        RecordDestination(target, destination);
    }

    public void Tick () {
        if (duration == 0) {
            return;
        }

        // For example, with duration 2 started at 10, t is 0.5 at time 11 and 1 at time 12.3.
        var t = IsEnded ? 1 : Mathf.Min(1, (Time.time - mStartTime) / duration);

        if (debugAnim != null) {
            debugAnim.time = t;
        }

        var res = TransformStruct.Lerp(mStartPos, destination, t);
        res.SetTransform(target.transform);
    }

    public bool IsEnded {
        get {
            if (duration == 0) {
                return true;
            }

            // Once this holds, Tick takes t as 1, so float rounding of a late clock can't leave the
            // target short of its destination.
            return Time.time >= mStartTime + duration;
        }
    }

	public void End() {
	}

    /// <summary>
    /// Adds a QualeniaTransformAnim to o whose child object holds the destination pose, with
    /// destroyDest false so that child is kept. Storing debugAnim lets Start and Tick write
    /// startPos and time into it.
    /// </summary>
    public void CreateDebug(GameObject o) {
        var da = o.AddComponent<QualeniaTransformAnim>();
        da.target = this.target;
        da.duration = this.duration;
        da.destroyDest = false;

        // create a child with the matrix
        var go = new GameObject();
        go.name = destination.position.ToString();
        destination.SetTransform(go.transform);
        go.transform.parent = o.transform;
        da.dest = go.transform;

        o.name = "Transform " + this.target.name + " to " + destination.position;

        debugAnim = da;
    }

}
