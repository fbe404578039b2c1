/*
 * Start reads the destination pose from dest or the first child, keeps it in destStruct, and by
 * default destroys that marker object. CreateAnim returns a TransformAnim that moves target to
 * that pose over duration seconds. TransformAnim writes time and startPos into this component when
 * it uses it for debugging.
 */
using System;
using UnityEngine;

public class QualeniaTransformAnim : QualeniaAnim {
    public Transform                dest;
    public GameObject				target;
    public string					targetParameter;
	public float					duration = 0.5f;
	public bool						destroyDest = true;
	public TransformStruct			destStruct;

	[Header("Internal")]
	public float 					time;
	public TransformStruct			startPos;


    public void Start () {
        // destStruct is captured before the marker is destroyed, so the pose survives the loss of
        // dest.
        if (dest == null && this.transform.childCount > 0) {
			dest = this.transform.GetChild(0);
        }

		if (dest != null) {
			destStruct = new TransformStruct(dest);
		}

		// With no destination and no child, there is no marker to destroy.
		if (destroyDest && dest != null) {
        	Destroy(dest.gameObject);
			dest = null;
		}
    }

    public void SetTarget(GameObject t) {
        target = t;
    }

   public override IQualeniaAnim CreateAnim() {
       // A non-empty targetParameter replaces target with GetObjectParameter's result at each
       // CreateAnim, so the moved object can differ between plays.
       if (!String.IsNullOrEmpty(targetParameter)) {
           this.target = GetObjectParameter(targetParameter);
       }
        return new TransformAnim(target, destStruct, duration);
    }

}
