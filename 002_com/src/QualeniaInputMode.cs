/*
 * Activating an input mode turns its activer's list on and raises OnActivated; deactivating does
 * the reverse. Apply gives a single card the handlers for its current state. The state is a string
 * from the evaluator, or the name of the card's parent when there is no evaluator, and is matched
 * against each assignment's InputState. The card system calls HandleKeys from its Update while
 * this mode is on top, and HandleKeys fires the first matching key binding.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// OnKeyPress fires on key down; with ControlKey set, it fires only while a Control key is held.
/// </summary>
[Serializable]
public class QualeniaInputModeKeyHandler {
    public KeyCode      key;
    public UnityEvent   OnKeyPress;
    public bool         ControlKey;
}

public class QualeniaInputMode : MonoBehaviour {
    public QualeniaInputAssignment[]				assignments;
    public QualeniaInputAssignment				defaultAssignment;
    public QualeniaInputStateEvaluator			evaluator;
    public GameObjectActiver				activer;
    public UnityEvent						OnActivated;
    public UnityEvent						OnDeactivated;

    public QualeniaInputModeKeyHandler[]         keyHandlers;

    public void Awake() {
        if (activer == null) {
            activer = base.gameObject.GetComponent<GameObjectActiver>();
        }

        // Empty assignments are filled with QualeniaAnimUtils.GetChildren, and a missing activer
        // is taken from this object.
        if (assignments.Length == 0) {
            assignments = QualeniaAnimUtils.GetChildren<QualeniaInputAssignment>(gameObject);
        }
    }

    public virtual void Activate() {
        if (activer != null) {
            activer.SetListActive(true);
        }
        OnActivated.Invoke();
    }
    public virtual void Deactivate() {
        if (activer != null) {
            activer.SetListActive(false);
        }
        OnDeactivated.Invoke();
    }

    /// <summary>
    /// Without an evaluator, a card whose parent is named Hand gives the state "Hand", and a card
    /// with no parent gives "NoParent".
    /// </summary>
    public virtual string EvaluateState(GameObject o) {
        if (evaluator == null) {
            if (o.transform.parent == null) {
                return "NoParent";
            }
            return o.transform.parent.gameObject.name;
        }

        return evaluator.EvaluateState(o);
    }

    public void Apply(GameObject o) {
        if (o == null) {
            throw new ArgumentNullException("o");
        }

        var state = EvaluateState(o);
        // The first assignment whose InputState equals the state wins, and the method returns.
        // defaultAssignment is used only when none matches; with no default, the card keeps the
        // handlers it had.
        foreach (var a in assignments) {
            if (a.InputState == state) {
                a.target = o;
                a.Assign();
                return;
            }
        }

        if (defaultAssignment != null) {
            defaultAssignment.target = o;
            defaultAssignment.Assign();
        }
    }

    /// <summary>
    /// Looks up the QualeniaCardSystem in the scene at each call instead of holding a reference.
    /// </summary>
    public void PushInputMode() {
        var cs = GameObject.FindObjectOfType<QualeniaCardSystem>();
        cs.PushInputMode(this);
    }

    public void PopInputMode() {
        var cs = GameObject.FindObjectOfType<QualeniaCardSystem>();
        cs.PopInputMode();
    }

	public virtual void StartInput() {
	}

    /// <summary>
    /// A handler without ControlKey matches whether or not Control is down.
    /// </summary>
    private bool ControlKeyMatches(bool controlkey) {
        if (!controlkey) {
            return true;
        }

        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    public virtual void HandleKeys() {
        // At most one handler fires per frame: the loop stops, in array order, at the first key
        // pressed this frame that passes the Control check.
        foreach (var h in keyHandlers) {
            if (Input.GetKeyDown(h.key) && ControlKeyMatches(h.ControlKey)) {
                h.OnKeyPress.Invoke();
                break;
            }
        }
    }
}
