/*
 * Lays a list of GameObjects into slots and animates them into place. Subclasses supply the layout
 * by overriding InitializeScroller (run from Awake), MaxScrollLoc, IsInView, GetLoc and
 * ScrollToVisible; the base treats everything as in view with no scrolling, and its GetLoc throws.
 * Refresh clamps scrollLoc, hands animController one SeqAnim holding each element's move and
 * optional scroll-in or scroll-out animation, then runs PostRefresh. PostRefresh updates the
 * scroll buttons, the FlexEventTrigger states and the test colours, and fires PostRefreshEvent.
 * ResetElements places elements at once, while RefreshElements, AddElement and ScrollBy animate
 * them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class QualeniaBaseScroller : MonoBehaviour {
	/// <summary>
	/// When true, GetTrs destroys each marker transform's GameObject after reading its pose.
	/// </summary>
	public bool DestroyStartLocs = true;

	public QualeniaAnimHelper animController;

	public float scrollTime = 0.5f;
	public bool flexEventIntegration = true;

	public GameObject upScrollButon;
	public GameObject downScrollButton;

	public QualeniaAnim ScrollInAnim;
	public QualeniaAnim ScrollOutAnim;
	public string scrollAnimParameter = "target";

	public bool reparent = true;

	[Header("Internal")]
	public bool testInView;
	public int scrollLoc;
	public List<GameObject> elements = new List<GameObject>();
	public UnityEvent PostRefreshEvent;

	/// <summary>
	/// Builds the TransformStruct before the optional Destroy, so the pose is taken while the
	/// marker still exists.
	/// </summary>
	protected TransformStruct GetTrs(Transform t) {
		TransformStruct result = new TransformStruct(t);

		if(DestroyStartLocs) {
			Destroy(t.gameObject);
		}

		return result;
	}

	/// <summary>
	/// Clamps x into a to b: between(7, 0, 4) gives 4 and between(-2, 0, 4) gives 0.
	/// </summary>
	private static int between(int x, int a, int b) {
		if(x < a) return a;
		if(x > b) return b;
		return x;
	}

	public bool IsScrollableUp {
		get {
			return scrollLoc < MaxScrollLoc;
		}
	}

	public bool IsScrollableDown {
		get {
			return scrollLoc > 0;
		}
	}

	public virtual int MaxScrollLoc {
		get {
			return 0;
		}
	}

	public virtual bool IsInView(int idx) {
		return true;
	}

	/// <summary>
	/// The base version throws, so any scroller used with Refresh or ResetElements must override
	/// it.
	/// </summary>
	public virtual TransformStruct GetLoc(int idx) {
		throw new UnityException("Not handled");
	}

	public virtual void InitializeScroller() {}

	public void Awake() {
		// Runs in Awake so subclass slot data exists before other components call Refresh from
		// Start.
		InitializeScroller();
	}

	public void Start() {
	}

	public virtual void Refresh(float scrollTimeOverride = -1f) {
		// A negative override, such as the default -1, falls back to scrollTime. Clamping comes
		// before any GetLoc call, so positions use a valid scroll offset.
		float st = scrollTimeOverride < 0f ? scrollTime : scrollTimeOverride;
		scrollLoc = between(scrollLoc, 0, MaxScrollLoc);

		SeqAnim seq = new SeqAnim(SeqAnim.Mode.Parallel, 0.0f);

		for(int i = 0; i < elements.Count; i++) {

			// Null entries are skipped but keep their index, so the slots of the other elements do
			// not shift.
			if(elements[i] == null) continue;

			TransformStruct dest = GetLoc(i);
			TransformAnim anim = new TransformAnim(elements[i], dest, st);
			if(reparent) anim.reparent = this.gameObject.transform;

			bool inView = IsInView(i);
			if(ScrollInAnim != null && inView) {
				// The same ScrollInAnim and ScrollOutAnim objects are reused for every element.
				// SetObjectParameter must come right before CreateAnim so each created animation
				// targets the current element.
				ScrollInAnim.SetObjectParameter(scrollAnimParameter, elements[i]);
				seq.Add(ScrollInAnim.CreateAnim());
			} else if(ScrollOutAnim != null && !inView) {
				ScrollOutAnim.SetObjectParameter(scrollAnimParameter, elements[i]);
				seq.Add(ScrollOutAnim.CreateAnim());
			}
				

			seq.Add(anim);
		}
		animController.Add(seq);

		// PostRefresh runs as soon as the animations are queued, so buttons and triggers reflect
		// the new scrollLoc while elements are still moving.
		PostRefresh();
	}

	void InternalPostRefresh() {
		RefreshScrollButtons();

		if(testInView) {
			for(int i = 0; i < elements.Count; i++) {
				if(elements[i] == null) continue;
				// In test mode, in-view elements turn white and others red; every non-null element
				// needs a Renderer here.
				elements[i].GetComponent<Renderer>().material.color = IsInView(i) ? Color.white : Color.red;
			}
		}

		if(flexEventIntegration) {
			for(int i = 0; i < elements.Count; i++) {
				if(elements[i] == null) continue;
				FlexEventTrigger fet = elements[i].GetComponent<FlexEventTrigger>();
				
				if(fet != null) {
					// eventsEnabled follows IsInView, so only in-view elements keep their
					// FlexEventTrigger events on.
					fet.eventsEnabled = IsInView(i);
				}
			}
		}

		PostRefreshEvent.Invoke();
	}

	public virtual void PostRefresh() {
		InternalPostRefresh();
	}

	protected virtual void RefreshScrollButtons() {
		if(upScrollButon != null) {
			upScrollButon.SetActive(IsScrollableUp);
		}
		if(downScrollButton != null) {
			downScrollButton.SetActive(IsScrollableDown);
		}
	}

	public virtual void ScrollToVisible(int idx) {}

	/// <summary>
	/// Places elements instantly, with no animation. The scroll offset is reset toward index 0
	/// before GetLoc, and each pose is recorded as the TransformAnim destination and then applied.
	/// Unlike Refresh, this loop expects every entry to be non-null.
	/// </summary>
	public virtual void ResetElements(GameObject[] els) {
		elements = new List<GameObject>(els);

		ScrollToVisible(0);

		for(int i = 0; i < elements.Count; i++) {
			if(reparent) elements[i].transform.parent = this.gameObject.transform;
			TransformStruct loc = GetLoc(i);
			TransformAnim.RecordDestination(elements[i], loc);
            loc.SetTransform(elements[i].transform);
		}

		PostRefresh();
	}

	public virtual void RefreshElements(GameObject[] els, int visidx = -1, float scrollTimeOverride = -1f) {
		elements = new List<GameObject>(els);
        
		// The default visidx of -1 keeps the current scrollLoc, which Refresh then clamps.
		if(visidx >= 0) {
			ScrollToVisible(visidx);
		}
		Refresh(scrollTimeOverride);
	}

	public void AddElement(GameObject el) {
		AddElement(el, -1, -1f);
	}

	public void AddElement(GameObject el, int idx) {
		AddElement(el, idx, -1f);
	}

	public virtual void AddElement(GameObject el, int idx, float scrollTimeOverride) {
		// A null element throws. An index of -1 appends, so with 3 elements the new one lands at
		// index 3 and that index is scrolled into view.
		if(el == null) throw new ArgumentNullException("el");

		if(idx < 0) {
			elements.Add(el);
		} else {
			elements.Insert(idx, el);
		}

		// The new element is scrolled into view and animated into its slot, and the others shift.
		ScrollToVisible(idx < 0 ? elements.Count - 1 : idx);

		Refresh(scrollTimeOverride);
	}

	public void RemoveElement(GameObject el) {
		// Only the first matching entry is removed.
		int idx = elements.FindIndex(x => x == el);
		if(idx >= 0) {
			RemoveElementAt(idx);
		}
	}

	/// <summary>
	/// Only the list changes: there is no Refresh and the GameObject is untouched, so the layout
	/// updates on the next Refresh.
	/// </summary>
	public virtual void RemoveElementAt(int idx) {
		elements.RemoveAt(idx);
	}

	public virtual void ScrollBy(int dx) {
		// Overshoot is clamped by Refresh: with scrollLoc 3 and MaxScrollLoc 4, ScrollBy(5) gives
		// 8, which becomes 4.
		scrollLoc += dx;
		Refresh();
	}
}
