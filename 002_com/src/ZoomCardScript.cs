/*
 * An input mode that zooms on one card and steps through its neighbours. The ZoomTarget overloads
 * set the target and its source: a one-card list, a scroller's live elements, or a given list.
 * Zoom then pushes this input mode. Activate and Deactivate forward to the ZoomCameraHandler on
 * the same GameObject. ScrollCard moves the target by delta within the source list. When the next
 * card is outside the scroller's view, it scrolls first and queues the zoom on the scroller's
 * animController.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

public class ZoomCardScript : QualeniaInputMode {
	[System.Serializable]
	public class TargetEvent : UnityEvent<GameObject> {}

	public QualeniaBaseScroller scroller;
	public IList<GameObject> elements;

	public GameObject target;
	public TargetEvent OnActivatedTarget;

	/// <summary>
	/// Focuses and gives game object to activate event.
	/// </summary>
	/// <param name="t">The Target.</param>
	public void ZoomTarget(GameObject t) {
		target = t;
		scroller = null;
		// A one-card list means ScrollCard and CanScroll find no neighbour.
		elements = new List<GameObject>();
		elements.Add(t);
		Zoom();
	}

	public void ZoomTarget(GameObject t, QualeniaBaseScroller scroll) {
		target = t;
		scroller = scroll;
		// With elements null, GetCardList reads scroller.elements each time, so the list always
		// matches the scroller.
		elements = null;
		
		Zoom();
	}

	public void ZoomTarget(GameObject t, IList<GameObject> items) {
		target = t;
		scroller = null;
		elements = items;

		Zoom();
	}

	public void Zoom() {
		if(target == null) return;

		PushInputMode();
	}

	public override void Activate() {
		base.Activate();
		// Needs a ZoomCameraHandler on this GameObject.
		GetComponent<ZoomCameraHandler>().ZoomTarget(target);
		OnActivatedTarget.Invoke(target);
	}

	public override void Deactivate() {
		base.Deactivate();
		GetComponent<ZoomCameraHandler>().ZoomOut();
		// Clearing target makes a later ZoomOut on this script do nothing until a new target is
		// set.
		target = null;
	}

	public void ZoomOut() {
		if(target == null) return;
		
		PopInputMode();
	}

	public void Rezoom(GameObject t) {
		target = t;
		GetComponent<ZoomCameraHandler>().ZoomTarget(target);
		OnActivatedTarget.Invoke(target);

	}

	private IList<GameObject> GetCardList(out QualeniaBaseScroller outscroller) {
		// A scroller, when set, takes precedence over elements.
		outscroller = scroller;
		if(scroller != null) {
			return scroller.elements;
		}
		return elements;
	}

	public void ScrollCard(int delta) {
		QualeniaBaseScroller scroll;
		IList<GameObject> list = GetCardList(out scroll);

		// A target not in the list gives IndexOf -1, so a delta of 1 lands on index 0.
		int nidx = list.IndexOf(target) + delta;
		if(nidx < 0 || nidx >= list.Count) {
			//do nothing
		} else {
			if(scroll != null && !scroll.IsInView(nidx)) {
				// Releasing first means the later ZoomTarget, which reaches Rezoom, does not snap
				// the old card back over the scroller's movement.
				GetComponent<ZoomCameraHandler>().ReleaseTargetPos();

				scroll.ScrollBy(delta);
				target = list[nidx];
				OnActivatedTarget.Invoke(target);
				// The zoom is queued on the same animController after the animations added by
				// ScrollBy's Refresh.
				scroll.animController.Add(new DelegateAnim(delegate {
					GetComponent<ZoomCameraHandler>().ZoomTarget(target);
				}));
			} else {
				Rezoom(list[nidx]);
			}

		}
	}

	public void ScrollNext() {
		ScrollCard(1);
	}

	public void ScrollPrev() {
		ScrollCard(-1);
	}

	public bool CanScroll(int delta) {
		QualeniaBaseScroller scroll;
		IList<GameObject> list = GetCardList(out scroll);
		
		int idx = list.IndexOf(target);
		int nidx = idx + delta;
		if(nidx < 0 || nidx >= list.Count) {
			return false;
		} else {
			if(scroll != null && !scroll.IsInView(nidx)) {
				// Mirrors ScrollCard: a neighbour outside the scroller's view depends on whether
				// the scroller can move that way. A delta of 0 falls through to true.
				if(delta > 0) {
					return scroll.IsScrollableUp;
				} else if(delta < 0) {
					return scroll.IsScrollableDown;
				}
			}
			return true;
		}
	}
}
