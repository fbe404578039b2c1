/*
 * Hands all layout to one of several scrollers chosen by element count: scrollers[n] serves n
 * elements, and the last entry serves every larger count.
 */
using UnityEngine;

namespace com.belvaro.gui {
	public class NScroller: QualeniaBaseScroller {
		public QualeniaBaseScroller[] scrollers;
		
		public QualeniaBaseScroller currentScroller {
			get {
				// e.g. with three scrollers, counts 0 and 1 use their own entries, and counts of 2
				// or more use scrollers[2].
				if (elements.Count >= scrollers.Length)
					return scrollers[scrollers.Length - 1];
				
				return scrollers[elements.Count];
			}
		}
		
		public override int MaxScrollLoc {
			get {
				return currentScroller.MaxScrollLoc;
			}
		}
		
		public override bool IsInView(int idx) {
			return currentScroller.IsInView(idx);
		}
		
		public override void ScrollToVisible (int idx) {
			currentScroller.ScrollToVisible(idx);
		}
		
		public override TransformStruct GetLoc(int idx) {
			return currentScroller.GetLoc(idx);
		}
	}
}
