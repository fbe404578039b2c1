/*
 * Receives Unity's pointer and drag events for its object and forwards each one to every component
 * in triggers that implements the matching interface (IFlexPointer, IFlexClick or IFlexDrag) and
 * is active in the hierarchy. Forwarding is held back while eventsEnabled is false, while this
 * object is inactive, or while disableDuringAnimation reports it is animating; pointer exit and
 * end drag skip that check. A left press held for LongPressTiming seconds, with no release, exit
 * or drag start, is reported as a right click. The left click that follows its release is then
 * swallowed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class FlexEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
    public MonoBehaviour[]          triggers;
    public bool                     eventsEnabled = true;
    public float                    LongPressTiming = 1.0f;
    public QualeniaAnimController        disableDuringAnimation;

    delegate void ActDlg<in T>(T obj);
    /// <summary>
    /// Calls act on each trigger that implements T and whose object is active in the hierarchy;
    /// other entries are skipped silently, so one array can mix handlers of different kinds.
    /// </summary>
    void ForEach<T>(ActDlg<T> act) where T : class {
        foreach (var trigger in triggers) {
            if (trigger is T && trigger.gameObject.activeInHierarchy) {
                act(trigger as T);
            }
        }
    }

    /// <summary>
    /// The animation check comes first, so nothing fires while the linked controller animates, even
    /// with eventsEnabled true. A null disableDuringAnimation means there is no animation gate.
    /// </summary>
    bool IsEventsFiring {
        get {
            if (disableDuringAnimation != null && disableDuringAnimation.IsAnimating) {
                return false;
            }

            return eventsEnabled && this.gameObject.activeInHierarchy;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!IsEventsFiring) {
            return;
        }

        ForEach((IFlexPointer x) => {
            x.OnPointerEnter(eventData);
        });
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Leaving the object cancels a pending long press, and the exit is forwarded without the
        // IsEventsFiring check.
        EndLongPressRecognize();

        ForEach((IFlexPointer x) => {
            x.OnPointerExit(eventData);
        });
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (!IsEventsFiring) {
            return;
        }

        // Only the left button starts long-press timing; right presses are forwarded directly.
        if (eventData.button == PointerEventData.InputButton.Left) {
            StartLongPressRecognize(eventData);
            ForEach((IFlexClick x) => {
                x.OnLeftDown(eventData);
            });
        } else if (eventData.button == PointerEventData.InputButton.Right) {
            ForEach((IFlexClick x) => {
                x.OnRightDown(eventData);
            });
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        // Release cancels the long press before the gate, so the cancel happens even while events
        // are off.
        EndLongPressRecognize();

        if (!IsEventsFiring) {
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Left) {
            ForEach((IFlexClick x) => {
                x.OnLeftUp(eventData);
            });
        } else if (eventData.button == PointerEventData.InputButton.Right) {
            ForEach((IFlexClick x) => {
                x.OnRightUp(eventData);
            });
        }
    }

    public void OnPointerClick(PointerEventData eventData) {

        if (!IsEventsFiring) {
            return;
        }

        // A release at the end of a drag is not treated as a click.
        if (eventData.dragging) {
            return;
        }

        // A press that fired as a long press (a right click) is not also a left click.
        if (mLongPressFired && eventData.button == PointerEventData.InputButton.Left) {
            mLongPressFired = false;
            return;
        }

        // Only single clicks are forwarded; a click with clickCount 2 or more sends nothing.
        if (eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Left) {
            ForEach((IFlexClick x) => {
                x.OnLeftClick(eventData);
            });
        } else if (eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Right) {
            ForEach((IFlexClick x) => {
                x.OnRightClick(eventData);
            });
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Starting a drag cancels the long press, so a drag lasting longer than LongPressTiming
        // does not turn into a right click.
        EndLongPressRecognize();

        if (!IsEventsFiring) {
            return;
        }

        ForEach((IFlexDrag x) => {
            x.OnBeginDrag(eventData);
        });
    }

    public void OnEndDrag(PointerEventData eventData) {
        // End drag is always forwarded, even when events went off during the drag, so a drag
        // cannot stay stuck; drag handlers ignore the end of a drag they never began.
        ForEach((IFlexDrag x) => {
            x.OnEndDrag(eventData);
        });
    }


    public void OnDrag(PointerEventData eventData) {
        if (!IsEventsFiring) {
            return;
        }

        ForEach((IFlexDrag x) => {
            x.OnDrag(eventData);
        });
    }

    // long press
    [System.NonSerialized]
    private PointerEventData mLongPressEvent;
    /// <summary>
    /// Set when a long press fires, and cleared at the next left press or by the left click it
    /// suppresses, so at most one following left click is swallowed.
    /// </summary>
    [System.NonSerialized]
    private bool mLongPressFired;

    /// <summary>
    /// A LongPressTiming of 0 or less turns long press off: no coroutine starts. Otherwise each
    /// left press starts its own waiting coroutine.
    /// </summary>
    void StartLongPressRecognize(PointerEventData eventData) {
        mLongPressFired = false;
        if (LongPressTiming > 0) {
            mLongPressEvent = eventData;
            StartCoroutine(WaitForLongPress());
        }
    }

    /// <summary>
    /// Clearing mLongPressEvent is how a pending long press is stopped; the coroutine sees null at
    /// its next frame check and exits.
    /// </summary>
    void EndLongPressRecognize() {
        mLongPressEvent = null;
    }

    /// <summary>
    /// Polls once per frame, counting from the press time. For example, with LongPressTiming 1 and
    /// a press at time 10, a release at 10.6 nulls the event and the loop ends quietly. If the
    /// press is held to 11, each IFlexClick trigger gets OnRightClick with the stored press data.
    /// </summary>
    IEnumerator WaitForLongPress() {
        var start = Time.time;
        for(;;) {
            if (mLongPressEvent == null) {
                yield break;
            }
            if (Time.time >= start + LongPressTiming) {
                mLongPressFired = true;
                ForEach((IFlexClick x) => {
                    x.OnRightClick(mLongPressEvent);
                });
                yield break;
            }
            yield return 0;
        }
    }
}
