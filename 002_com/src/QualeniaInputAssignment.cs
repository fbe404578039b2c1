/*
 * Sets up input for one card state. When a card's state matches, Assign replaces the target's
 * FlexEventTrigger handler list with flexEvents and then raises OnAssignTarget with the target. By
 * default Awake sets the state key to this object's name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class QualeniaInputAssignment : MonoBehaviour {
    [Serializable]
    public class TargetEvent : UnityEvent<GameObject> {}

    public string			InputState;
    public bool				InputStateIsName = true;
    public MonoBehaviour[] 	flexEvents;
    public TargetEvent		OnAssignTarget;
    [Header("Internal")]
    public GameObject		target;

    public void Awake() {
        if (InputStateIsName) {
            InputState = this.name;
        }
    }

    /// <summary>
    /// A target without a FlexEventTrigger still raises OnAssignTarget. target must be set before
    /// the call, as QualeniaInputMode.Apply does.
    /// </summary>
    public virtual void Assign() {
        var trigger = target.GetComponent<FlexEventTrigger>();
        if (trigger != null) {
            trigger.triggers = flexEvents;
        }

        OnAssignTarget.Invoke(target);
    }
}
