/*
 * Describes a card animation for moves between scrollers. IsApplicable matches the source and
 * destination against the fromScroller and toScroller lists. Apply binds the card to the
 * animation's target parameter and plays it through the controller's Buffer.
 */
using UnityEngine;

public class QualeniaScrollerTransition : MonoBehaviour {
	public QualeniaBaseScroller[] fromScroller;
	public QualeniaBaseScroller[] toScroller;
	public bool endTransition = false;
	public QualeniaAnim anim;
	public string targetParameter = "target";
	public float finalScrollTime = -1f;

	public bool Contains(QualeniaBaseScroller[] scrollers, QualeniaBaseScroller scroller) {
		// An empty array matches every scroller, so an empty fromScroller or toScroller acts as a
		// wildcard.
		if(scrollers.Length == 0) return true;
		foreach(QualeniaBaseScroller candidate in scrollers) {
			if(candidate == scroller) return true;
		}
		return false;
	}

	public virtual bool IsApplicable(QualeniaBaseScroller from, QualeniaBaseScroller to) {
		return Contains(fromScroller, from) && Contains(toScroller, to);
	}

	public void Apply(GameObject card, SeqAnim buffer = null) {
		// A null or empty targetParameter skips binding, and the animation keeps its existing
		// target.
		if(!string.IsNullOrEmpty(targetParameter)) {
			anim.SetObjectParameter(targetParameter, card);
		}

		// buffer defaults to null. PlayAnim runs inside the callback that Buffer is given, not
		// right away.
		anim.controller.Buffer(buffer, () => {
			anim.PlayAnim();
		});
	}
}
