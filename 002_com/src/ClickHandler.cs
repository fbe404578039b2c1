/*
 * Turns click callbacks into UnityEvents that inspector listeners can bind: each of the six
 * IFlexClick methods invokes its matching TargetEvent with eventData.pointerPress. In this
 * document FlexEventTrigger is the caller, so it decides which button, press, release or click
 * gets reported, and when a long press counts as a right click.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ClickHandler : MonoBehaviour, IFlexClick {

    /// <summary>
    /// Serializable subclass so a UnityEvent with a GameObject argument can be shown and wired in
    /// the inspector.
    /// </summary>
    [Serializable]
    public class TargetEvent : UnityEvent<GameObject> {}

    public TargetEvent      LeftClick;
    public TargetEvent      RightClick;
    public TargetEvent      LeftDown;
    public TargetEvent      RightDown;
    public TargetEvent      LeftUp;
    public TargetEvent      RightUp;

    public void OnLeftDown(PointerEventData eventData) {
        LeftDown.Invoke(eventData.pointerPress);
    }
     
    public void OnLeftUp(PointerEventData eventData) {
        LeftUp.Invoke(eventData.pointerPress);
    }

    public void OnRightDown(PointerEventData eventData) {
        RightDown.Invoke(eventData.pointerPress);
    }
     
    public void OnRightUp(PointerEventData eventData) {
        RightUp.Invoke(eventData.pointerPress);
    }

    public void OnLeftClick(PointerEventData eventData) {
        LeftClick.Invoke(eventData.pointerPress);
    }

    public void OnRightClick(PointerEventData eventData) {
        RightClick.Invoke(eventData.pointerPress);
    }
}
