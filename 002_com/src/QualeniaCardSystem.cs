/*
 * Holds the named card locations (scrollers) and a stack of input modes, and routes card and mode
 * changes through animController so they take effect in queue order with the animations. Awake
 * indexes scrollers by GameObject name, and GetScroller resolves location strings against that
 * index. The top of mInputModeStack is the current mode: Update hands it key polling, and new
 * cards get its per-card assignment at once. Each push, pop or set queues a step that deactivates
 * the previous mode and activates the new one on all cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using com.belvaro;

public class QualeniaCardSystem : MonoBehaviour {
    public QualeniaBaseScroller[]				scrollers;
    public QualeniaAnimHelper                    animController;
    public QualeniaScrollerTransition[]			transitions;
    public UnityEvent                       preDeactivateInputMode;

    /// <summary>
    /// Index of scrollers keyed by name; two scrollers with the same GameObject name leave only the
    /// later one reachable.
    /// </summary>
    private Dictionary<string, QualeniaBaseScroller> mScrollerLookup = new Dictionary<string, QualeniaBaseScroller>();

    public void Awake() {
        // Empty inspector arrays are filled with QualeniaAnimUtils.GetChildren on this object, so
        // scrollers and transitions assigned explicitly take precedence.
        if (scrollers.Length == 0) {
            scrollers = QualeniaAnimUtils.GetChildren<QualeniaBaseScroller>(gameObject);
        }

        if (transitions.Length == 0) {
            transitions = QualeniaAnimUtils.GetChildren<QualeniaScrollerTransition>(gameObject);
        }

        foreach (var s in scrollers) {
            mScrollerLookup[s.gameObject.name] = s;
        }
    }


    /// <summary>
    /// Unknown names log an error and return null, so callers that use the result directly, like
    /// AddCard and ResetLocation, need the name to exist.
    /// </summary>
    public QualeniaBaseScroller GetScroller(string name) {
        if (!mScrollerLookup.ContainsKey(name)) {
            Debug.LogError("[QualeniaCardSystem] [GetScroller] scroller '" + name + "' not found");
            return null;
        }

        return mScrollerLookup[name];
    }

    /// <summary>
    /// Null entries in a scroller's elements, such as destroyed cards, are skipped.
    /// </summary>
    public void EachCard(Action<GameObject> act) {
        foreach (var s in scrollers) {
            foreach (var card in s.elements) {
                if (card == null) {
                    continue;
                }

                act(card);
            }
        }
    }

    // Send input mode to the queue.  If there are no waits, it should execute the next SetInputMode.
    public void BufferInputMode(QualeniaInputMode m) {
        // The stack is not touched at this call; SetInputMode runs only when the lambda does, and
        // it then queues a further step of its own.
        animController.Add(new DelegateAnim(() => {
            SetInputMode(m);
        }, 
        "SetInputMode " + m.name));
    }

    public void DestroyCards() {
        EachCard((x) => {
            GameObject.Destroy(x);
        });
    }

    public void ResetLocation(string location, GameObject[] cards) {
        GetScroller(location).ResetElements(cards);
    }

    /// <summary>
    /// A card added while a mode is current is assigned at once. Cards added before any mode exists
    /// get their assignment at the next RefreshInputMode.
    /// </summary>
    public void AddCard(GameObject go, string loc) {
        GetScroller(loc).AddElement(go, -1);

        if (CurrentInputMode != null) {
            CurrentInputMode.Apply(go);
        }
    }

    void Update() {
        if (CurrentInputMode != null) {
            CurrentInputMode.HandleKeys();
        }
    }

    /// <summary>
    /// The last element is the top. SetInputMode replaces the whole stack with one mode,
    /// PushInputMode adds on top, and PopInputMode never removes the bottom one.
    /// </summary>
    List<QualeniaInputMode>                      mInputModeStack = new List<QualeniaInputMode>();
    public QualeniaInputMode CurrentInputMode {
        get {
            if (mInputModeStack.Count == 0) {
                return null;
            }

            return mInputModeStack[mInputModeStack.Count - 1];
        }
    }

    /// <summary>
    /// The stack changes at the call, but deactivating oldm and activating newm are queued, so
    /// CurrentInputMode can already be newm while oldm is still active. preDeactivateInputMode
    /// fires only when there is an old mode.
    /// </summary>
    void ChangeInput(QualeniaInputMode oldm, QualeniaInputMode newm) {
        animController.Add(new DelegateAnim(() => {
            if (oldm != null) {
                preDeactivateInputMode.Invoke();
                QualeniaLogger.Log("Deactivating " + oldm.name);
                oldm.Deactivate();
            }

            QualeniaLogger.Log("Activating " + newm.name);
            RefreshInputMode(newm);
        }, string.Format("Setting {0} to {1}", oldm, newm))); 
    }

    public void SetInputMode(QualeniaInputMode m) {
        var oldm = CurrentInputMode;
        mInputModeStack.Clear();
        mInputModeStack.Add(m);
        ChangeInput(oldm, m);
    }

    /// <summary>
    /// Activates m, then runs Apply on every non-null card, so each card's trigger gets the
    /// handlers for its current state under m.
    /// </summary>
    public void RefreshInputMode(QualeniaInputMode m = null) {
        if (m == null) {
            m = CurrentInputMode;
        }

        QualeniaLogger.Log("Activating input mode " + m.name);
        m.Activate();

        EachCard((x) => {
           m.Apply(x);
        });
    }

    public void PushInputMode(QualeniaInputMode m) {
        // Pushing the current top again throws; the same mode lower in the stack may still be
        // pushed.
        if (m == CurrentInputMode) {
            throw new UnityException("Same input mode pushed!");
        }

        var oldm = CurrentInputMode;
        mInputModeStack.Add(m);
        ChangeInput(oldm, m);
    }

    public void PopInputMode() {
        // The bottom mode is never popped; the call only logs a warning.
        if (mInputModeStack.Count <= 1) {
            QualeniaLogger.LogWarning("Unable to pop as input mode count <= 1");
            return;
        }

        var oldm = CurrentInputMode;
        mInputModeStack.RemoveAt(mInputModeStack.Count - 1);
        ChangeInput(oldm, CurrentInputMode);
    }
}
