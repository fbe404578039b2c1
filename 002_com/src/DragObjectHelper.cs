/*
 * Moves a DragHandler's dragged object to where the pointer ray meets dragPlane. If the drag ends
 * with no drop, the object returns to the pose captured in startPosition when the drag began. A
 * ray that misses the plane leaves the object where it is.
 */
using UnityEngine;

public class DragObjectHelper : MonoBehaviour {
    public InfinitePlane dragPlane;
    public TransformStruct startPosition;
    public DragHandler dragHandler;
    public bool autoInit = true;

    public void Start()
    {
        if(autoInit) {
            dragHandler.OnDragStarted.AddListener(x => OnBeginDrag());
            dragHandler.OnDragging.AddListener(x => OnDragging(x));
            dragHandler.OnNoDrop.AddListener(() => ResetDragTarget());
        }
    }

    public void ResetDragTarget()
    {
        startPosition.SetTransform(dragHandler.lastDragTarget.transform);
    }

    public void OnBeginDrag()
    {
        startPosition = new TransformStruct(dragHandler.lastDragTarget.transform);
    }

    public void OnDragging(Vector2 pos)
    {
        GameObject dragTarget = dragHandler.lastDragTarget;
        Vector3 hit;
        if(dragPlane.Raycast(pos, out hit)) {
            dragTarget.transform.position = hit;
        }
    }
}
