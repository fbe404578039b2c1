/*
 * Moves the main camera over a target and tweens the target to a flat pose in front of it. Zoom
 * and Rezoom record the target's TransformAnim destination, then InternalZoom computes the camera
 * distance from the target's bounds and starts both tweens. ZoomOut tweens the camera back to the
 * pose taken at Start and snaps the target back to its recorded pose. mZoomedIn lets ZoomTarget
 * tell a first zoom from a switch of target.
 */
using UnityEngine;
using DG.Tweening;
using com.belvaro;

public class ZoomCameraHandler : MonoBehaviour {
	public QualeniaAnimHelper animController;
	public GameObject target;
	[Range(0.0f, 1.0f)]
	public float zoomPct = 0.8f;

	public float timing;
	[System.NonSerialized]
	private TransformStruct oldTargetPos;
	[System.NonSerialized]
	private Tween mTargetTween;

	public Vector3 cameraDelta;
	public Vector3 targetDelta;
	public QualeniaSound clip;

	[System.NonSerialized]
	private TransformStruct originalCameraPos;
	private bool mZoomedIn = false;

	private void Start() {
		// Captured once, so ZoomOut always returns to the camera pose from Start.
		originalCameraPos = new TransformStruct(Camera.main.transform);
	}

	private void KillTargetTween() {
		if(mTargetTween != null) {
			// Passing false to DOTween's Kill stops the tween without jumping to its end value.
			mTargetTween.Kill(false);
		}
		mTargetTween = null;
	}

	private void SaveTargetPos() {
		// Uses the recorded TransformAnim destination rather than the current transform, so a
		// target that is mid-animation is restored to its resting pose.
		oldTargetPos = TransformAnim.GetDestination(target);
	}

	private void InternalZoom() {
		TransformStruct targetTrs = oldTargetPos.Translate(this.targetDelta);
		targetTrs.rotation = Quaternion.Euler(Vector3.zero);

		// The target is briefly moved to the zoomed pose to read its renderer bounds there, then
		// put back so the tween starts from where it was.
		TransformStruct oldState = new TransformStruct(target.transform);
		targetTrs.SetTransform(target.transform);

		Bounds bounds = target.GetComponent<Renderer>().bounds;
		oldState.SetTransform(target.transform);

		float height = bounds.size.z; // Height to encompass (adjust for camera angle!)
		Vector3 heightDir = Vector3.up;

		Camera cam = Camera.main; // get correct camera
		// The view height at distance d is 2·d·tan(fov/2); setting that equal to height/zoomPct
		// gives d. With height 1, zoomPct 0.5 and a 60 degree FOV, d is 1/tan(30°), about 1.73.
		float distance = (height/zoomPct)*0.5f / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		
		Vector3 finalTargetDelta = heightDir * distance;

		Vector3 targetScale = target.transform.localScale;
		float avgScale = (targetScale.x + targetScale.y + targetScale.z) / 3;

		TransformStruct cameraFinal = targetTrs.Translate(finalTargetDelta).Translate(cameraDelta * distance);
		// Rotating 90 degrees about X turns the camera's forward to point straight down at the
		// target.
		cameraFinal.rotation = Quaternion.Euler(Vector3.right * 90);
		cameraFinal.Tween(Camera.main.transform, timing);
		// The camera tween is not stored, but the target tween is, so the previous target tween is
		// killed before a new one starts.
		KillTargetTween();
		mTargetTween = targetTrs.Tween(target.transform, timing);
	}

	public void ReleaseTargetPos() {
		// With this cleared, the next Rezoom or ZoomOut leaves the previous target where it is
		// instead of snapping it back.
		oldTargetPos = null;
	}

	public void Rezoom(GameObject newTarget) {
		if(oldTargetPos != null) {
			// Restores the previous target before switching, then records the new one.
			oldTargetPos.SetTransform(target.transform);
		}
		target = newTarget;
		SaveTargetPos();
		InternalZoom();
	}

	public void ZoomTarget(GameObject g) {
		if(mZoomedIn) {
			Rezoom(g);
		} else {
			target = g;
			Zoom();
		}
	}

	public void Zoom() {
		if(target == null) return;

		// The clip plays only on a first zoom, not when Rezoom switches targets.
		if(clip!=null) AudioSource.PlayClipAtPoint(clip.clip, Camera.main.transform.position);
		SaveTargetPos();
		mZoomedIn = true;
		InternalZoom();
	}

	public void ZoomOut() {
		// Does nothing unless a zoom is active and a target is set.
		if(target == null || !mZoomedIn) return;

		originalCameraPos.Tween(Camera.main.transform, timing);
		KillTargetTween();
		if(oldTargetPos != null) {
			oldTargetPos.SetTransform(target.transform);
		}

		target = null;
		mZoomedIn = false;
	}
}
