/*
 * Spaces numLocs slots evenly between two marker transforms and shows a window of elements in
 * them. Elements before or after the window are stacked beyond the start or end pose using offset1
 * and offset2. locIsTop picks between two formulas for those stacked positions. LerpMiddle spreads
 * a short list between the ends instead of packing it into the first slots.
 */
using UnityEngine;

public class StackScroller : QualeniaBaseScroller {
	public Transform startLoc;
	public Transform endLoc;
	public int numLocs;

	public Vector3 offset1 = new Vector3(-0.1f, -0.1f, -0.1f);
	public Vector3 offset2 = new Vector3(+0.1f, +0.1f, +0.1f);

	public TransformStruct mStartPos;
	public TransformStruct mEndPos;
	public bool LerpMiddle;

	private TransformStruct[] mLocs;
	
	public bool locIsTop = true;

	public override void InitializeScroller()
	{
		mLocs = new TransformStruct[numLocs];
		mStartPos = GetTrs(startLoc);
		mEndPos = GetTrs(endLoc);

		for (int i = 0; i < numLocs; i++) {
			// Each slot i sits at the fraction i/(numLocs-1) from start to end, so 5 slots sit at
			// 0, 0.25, 0.5, 0.75 and 1.
			mLocs[i] = TransformStruct.Lerp(mStartPos, mEndPos, (float)i / (float)(numLocs - 1));
		}
	}

	public override int MaxScrollLoc {
		get {
			// With 8 elements and 5 slots, the offset can reach 3; a list no longer than the slots
			// cannot scroll.
			return Mathf.Max(0, elements.Count - mLocs.Length);
		}
	}

	public override bool IsInView(int idx) {
		return idx >= scrollLoc && idx < scrollLoc + mLocs.Length;
	}

	public override void ScrollToVisible(int idx) {
		// Shifts the window as little as needed. With 5 slots, scrollLoc 0 and idx 7, scrollLoc
		// becomes 3, so the window covers 3 to 7.
		if(IsInView(idx)) return;

		if(idx < scrollLoc) {
			scrollLoc = idx;
		} else {
			scrollLoc = idx - mLocs.Length + 1;
		}
	}

	public TransformStruct GetCenterLoc(int idx) {
		if(LerpMiddle) {
			if(elements.Count >= mLocs.Length) return mLocs[idx];

			// For fewer elements than slots, the ends are left empty: 2 elements sit at 1/3 and
			// 2/3 of the way.
			float pct = ((float)idx + 1) / ((float)elements.Count + 1);
			return TransformStruct.Lerp(mStartPos, mEndPos, pct);
		}

		return mLocs[idx];
	}

	public override TransformStruct GetLoc(int idx) {
		int relativeIdx = idx - scrollLoc;

		if(mLocs.Length == 1) {
			// With a single slot, each element sits offset1 times its absolute index from the
			// start pose, whatever scrollLoc is.
			return mStartPos.Translate(offset1 * idx);

		}

		if(locIsTop) {
			// With 5 slots and scrollLoc 2, element 0 (relative -2) gets offset1 times 2 from the
			// start. Element 8 (relative 6) gets offset2 times 2 from the end.
			if(relativeIdx < 0) {
				// way up top, offset further toward the front
				return mStartPos.Translate(offset1 * -relativeIdx);
			} else if(relativeIdx >= mLocs.Length) {
				// offset toward the back
				return mEndPos.Translate(offset2 * (relativeIdx - mLocs.Length + 1));
			}
			// else normal position
			return GetCenterLoc(relativeIdx);
		} else {
			// This mode uses the absolute index. Once scrolled, the first window slot also goes to
			// the start stack, and the last window slot goes to the end stack. There, the last
			// element gets offset2 times 0, which is the end pose itself.
			if(scrollLoc > 0 && relativeIdx <= 0) {
				// way up top, offset further toward the front
				return mStartPos.Translate(offset1 * -idx);
			} else if(relativeIdx >= mLocs.Length - 1) {
				// offset toward the back
				return mEndPos.Translate(offset2 * (idx - elements.Count + 1));
			} 
			// else normal
			return GetCenterLoc(relativeIdx);
		}
	}
}
