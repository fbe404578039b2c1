/*
 * Scroller with fixed slots taken from startLocs or, if that array is empty, from this object's
 * children. Each slot's transform is captured once at initialization, and element i is placed at
 * slot i.
 */
using UnityEngine;

namespace com.belvaro.gui {
	public class FixedScroller: QualeniaBaseScroller {
		public Transform[] startLocs;
		TransformStruct[] mLocs;
		
		public override void InitializeScroller() {
			if (startLocs.Length == 0)
				startLocs = QualeniaAnimUtils.GetChildren<Transform>(gameObject);
			
			mLocs = new TransformStruct[startLocs.Length];
			
			for (int i = 0; i < startLocs.Length; ++i)
				mLocs[i] = GetTrs(startLocs[i]);
		}
		
		public override TransformStruct GetLoc(int idx) {
			return mLocs[idx];
		}

		public override void AddElement(GameObject el, int idx, float scrollTimeOverride = -1f) {
			// A negative index appends; any other index replaces an entry that must already exist
			// in elements.
			if (idx < 0) 
				elements.Add(el);
			else
				elements[idx] = el;
			Refresh(scrollTimeOverride);
		}

		public override void RemoveElementAt(int idx) {
			// Clears the entry instead of removing it, so later elements keep their indices; no
			// refresh follows.
			elements[idx] = null;
		}
	}
}
