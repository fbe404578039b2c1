/*
 * Marks an object as a DragHandler drop zone, whose enter, exit and drop events fire from the
 * handler. With ClearColorOnWake, Awake makes the zone's material fully transparent.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class DropZone : MonoBehaviour {
    [Serializable]
    public class TargetEvent : UnityEvent<GameObject>{}

    public UnityEvent OnDragEnter, OnDragExit;
    public TargetEvent OnDrop;
    public bool ClearColorOnWake = true;

    public void Awake()
    {
        if(ClearColorOnWake)
        {
            GetComponent<Renderer>().material.color = Color.clear;
        }
    }

    public virtual void Dropped(GameObject target)
    {
        OnDrop.Invoke(target);
    }
}
