/*
 * Exposes IFlexPointer enter and exit as UnityEvents taking a GameObject, bindable in the
 * inspector. Enter passes the object hit by the pointer's current raycast, while exit passes
 * eventData.pointerEnter rather than the raycast result.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerHandler : MonoBehaviour, IFlexPointer {
    [System.Serializable]
    public class TargetEvent : UnityEvent<GameObject> {}

    public PointerHandler.TargetEvent       pointerEnter;
    public PointerHandler.TargetEvent       pointerExit;

    public void OnPointerEnter(PointerEventData eventData) {
        pointerEnter.Invoke(eventData.pointerCurrentRaycast.gameObject);
    }

    public void OnPointerExit(PointerEventData eventData) {
        pointerExit.Invoke(eventData.pointerEnter);
    }
}
