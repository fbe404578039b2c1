/*
 * Shows a ThreePointLine only while a DragHandler drag runs. During the drag the line goes from
 * the dragged object to the hovered drop zone, or else to where the pointer ray meets dragPlane.
 * If that ray misses the plane, the line keeps its last points.
 */
using UnityEngine;

public class DragArrowHelper : MonoBehaviour {
	public InfinitePlane dragPlane;
	public ThreePointLine line;
	public DragHandler dragHandler;
	public bool autoInit = true;

	public void Start() {
		if(autoInit) {
			dragHandler.OnDragStarted.AddListener(x => OnDragStarted());
			dragHandler.OnDragging.AddListener(x => OnDragging(x));
			dragHandler.OnDragStopped.AddListener(x => OnDragStopped());
		}
		line.gameObject.SetActive(false);
	}

	public void OnDragStarted() {
		line.gameObject.SetActive(true);
	}

	public void OnDragStopped() {
		line.Clear();
		line.gameObject.SetActive(false);
	}

	public void OnDragging(Vector2 pos) {
		if(dragHandler.activeDropZone != null) {
			line.SetPoints(dragHandler.lastDragTarget.transform.position, dragHandler.activeDropZone.transform.position);
		}
		else {
			Vector3 hit;
			if(dragPlane.Raycast(pos, out hit)) {
			    line.SetPoints(dragHandler.lastDragTarget.transform.position, hit);
			}
		}
	}
}
