/*
 * Stacks elements from startLoc, moving each one by offset times its index.
 */
using UnityEngine;

namespace com.belvaro.gui {
	public class PileScroller : QualeniaBaseScroller {
        public enum ViewPolicy {
            TopIsInView,
            AllAreInView,
            NoneAreInView
        }

		TransformStruct mLoc;
		
        public bool TopIsInView = false;
		public Transform startLoc;
		public Vector3 offset;
		
		public override void InitializeScroller() {
			mLoc = GetTrs(startLoc);
		}

        public override bool IsInView(int idx) {
            // With TopIsInView only the last element counts as visible; otherwise every index
            // does.
            if (TopIsInView) 
                return idx == (elements.Count - 1);

            return true;
        }
		
		public override TransformStruct GetLoc(int idx) {
			return mLoc.Translate(offset*idx);
		}
	}
}
