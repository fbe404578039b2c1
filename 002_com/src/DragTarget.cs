/*
 * Turns the drag phase calls that DragHandler makes on a draggable object into UnityEvents. The
 * methods are virtual, so a subclass can react to the zone it is given. activeDragHandler is set
 * only while a drag runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class DragTarget : MonoBehaviour {
    public UnityEvent onDragStarted, onDragStopped, onEnterDropZone, onExitDropZone, onDrop;
    public DragHandler activeDragHandler;

    public virtual void DraggingStarted()
    {
        onDragStarted.Invoke();
    }

    public virtual void DraggingStopped()
    {
        onDragStopped.Invoke();
    }

    public virtual void Dropped(GameObject dz)
    {
        onDrop.Invoke();
    }

    public virtual void DragEnterDropZone(GameObject dz)
    {
        onEnterDropZone.Invoke();
    }

    public virtual void DragExitDropZone(GameObject dz)
    {
        onExitDropZone.Invoke();
    }
}
