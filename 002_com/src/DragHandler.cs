/*
 * Runs pointer drags over a set of 3D drop zones and reports each phase through UnityEvents and
 * through any DragTarget or DropZone component on the objects involved. OnBeginDrag records the
 * dragged object and shows the zones. OnDrag casts the pointer ray at zone colliders and keeps at
 * most one zone active. OnEndDrag leaves any active zone, hides the zones and ends with either
 * OnDrop or OnNoDrop. lastDragTarget and activeDropZone carry the drag state between these calls
 * and are cleared at the end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using com.belvaro;

public class DragHandler : MonoBehaviour, IFlexDrag {
    [Serializable]
    public class TargetEvent : UnityEvent<GameObject>{}

    [Serializable]
    public class DraggingEvent : UnityEvent<Vector2>{}

    public GameObject[] dropZones;
    public TargetEvent OnDragStarted, OnDragStopped, OnEnterDropzone, OnExitDropzone, OnDrop;
    public UnityEvent OnNoDrop;
    public DraggingEvent OnDragging;

    public GameObject lastDragTarget;
    public GameObject activeDropZone;

    /// <summary>
    /// When false, turning the zones on and off is left to other code.
    /// </summary>
    public bool ManageDropZoneActive = true;

    public virtual void HandleDrop()
    {
        if(activeDropZone != null)
        {
            OnDrop.Invoke(lastDragTarget);
            return;
        }
        else
            OnNoDrop.Invoke();
    }

    void SetDropZoneActive(bool active)
    {
        if(ManageDropZoneActive)
        {
            foreach(GameObject zone in dropZones)
            {
                zone.SetActive(active);
            }
        }
    }

    public void Awake()
    {
        SetDropZoneActive(false);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // OnDrag and OnEndDrag return early while this is null, so they act only after a drag has
        // begun here.
        lastDragTarget = eventData.pointerDrag;
        activeDropZone = null;
        OnDragStarted.Invoke(lastDragTarget);
        SetDropZoneActive(true);
        DragTarget dr = eventData.pointerDrag.GetComponent<DragTarget>();
        if(dr != null)
        {
            dr.activeDragHandler = this;
            dr.DraggingStarted();
        }
    }

	/// <summary>
	/// Called only while activeDropZone is set. Both the Dropped and the exit notifications run
	/// here, whether the pointer moved off the zone during OnDrag or the drag ended over it.
	/// </summary>
	private void ExitDropzone()
	{
        DragTarget dr = lastDragTarget.GetComponent<DragTarget>();
        DropZone dz = activeDropZone.GetComponent<DropZone>();
        if(dr != null)
        {
			dr.Dropped(activeDropZone);
			dr.DragExitDropZone(activeDropZone);
        }

        if(dz != null)
        {
            dz.Dropped(lastDragTarget);
			dz.OnDragExit.Invoke();
        }

        QualeniaLogger.Log("Exit DropZone " + activeDropZone.name);
        OnExitDropzone.Invoke(activeDropZone);
	}

	public virtual void OnDragEnd()
	{
		DragTarget dr = lastDragTarget.GetComponent<DragTarget>();

		if(activeDropZone != null) {
			ExitDropzone();
		}

		SetDropZoneActive(false);

		if(dr != null) {
			dr.DraggingStopped();
			dr.activeDragHandler = null;
		}
		OnDragStopped.Invoke(lastDragTarget);
		// activeDropZone is still set here, so HandleDrop picks OnDrop for a release over a zone;
		// the field is cleared only afterwards.
		HandleDrop();
		activeDropZone = null;
        lastDragTarget = null;
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		if(lastDragTarget == null)
			return;
		OnDragEnd();
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if(lastDragTarget == null)
			return;
		Ray ray = Camera.main.ScreenPointToRay(eventData.position);
		RaycastHit hit;
		// The current zone stays active while the ray still hits its collider; only a miss lets
		// the search below pick a new one.
		if(activeDropZone != null)
		{
			if(!activeDropZone.GetComponent<Collider>().Raycast(ray, out hit, float.MaxValue))
			{
				ExitDropzone();
				activeDropZone = null;
			}
		}
		if(activeDropZone == null)
		{
			// The first zone in array order whose collider the ray hits becomes active, even if
			// several overlap.
			foreach(GameObject dz in dropZones)
			{
				Collider col = dz.GetComponent<Collider>();
				if(col.Raycast(ray, out hit, float.MaxValue))
				{
					activeDropZone = dz;
					DropZone dropZone = activeDropZone.GetComponent<DropZone>();
					if(dropZone != null) {
						dropZone.OnDragEnter.Invoke();
					}
					DragTarget dr = eventData.pointerDrag.GetComponent<DragTarget>();
					if(dr != null) {
						dr.DragEnterDropZone(activeDropZone);
					}
					OnEnterDropzone.Invoke(dz);
                    QualeniaLogger.Log("Entered DropZone " + dz.name);
					break;
				}
			}
		}
        OnDragging.Invoke(eventData.position);
	}
}
