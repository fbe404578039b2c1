/*
 * Lays elements out in a window of gridWidth columns and gridHeight rows starting at startLoc0,
 * scrolled by whole rows. Elements inside the window get column and row offsets. Those before the
 * window stack beyond the first row using offset1, and those after it stack past the last row
 * using offset2.
 */
using System;
using UnityEngine;

namespace com.belvaro.gui {
	public class GridScroller : QualeniaBaseScroller {
		[Header("Grid Setup")]
		public int gridWidth;
		public int gridHeight;
		public Transform startLoc0;
		[Header("Scroll Setup")]
		public Vector3 offset1 = new Vector3(-0.1f, -0.1f, -0.1f);
		public Vector3 offset2 = new Vector3(0.1f, 0.1f, 0.1f);
		public Vector3 offsetX = new Vector3(5, 0, 0);
		public Vector3 offsetY = new Vector3(0, -2, 0);
		public bool offsetsAreLocal = true;
		TransformStruct loc0;
		
		/// <summary>
		/// Modulo kept within 0..m-1 for negative x, e.g. negmod(-1, 4) = ((-1 % 4) + 4) % 4 = 3.
		/// </summary>
		static int negmod(int x, int m) {
			return ((x%m)+m)%m;
		}
		
		/// <summary>
		/// Rounds down for negative a, e.g. negdiv(-1, 4) = (-1 - 4 + 1) / 4 = -1 and negdiv(-5, 4)
		/// = -8 / 4 = -2.
		/// </summary>
		static int negdiv(int a, int b) {
			return (a-b+1)/b;
		}
		
		public override void InitializeScroller() {
			loc0 = GetTrs(startLoc0);
		}
		
		public override int MaxScrollLoc {
			get {
				// e.g. width 3, height 2 and 8 elements: (8 - 6) / 3 = 0, plus 1 because 8 % 3 is
				// not 0, so scrolling stops at row 1.
				if (elements.Count <= gridWidth*gridHeight)
					return 0;
				
				int factor = (elements.Count - gridWidth*gridHeight)/gridWidth;
				factor += elements.Count % gridWidth == 0 ? 0 : 1;
				
				return Mathf.Max(0, factor);
			}
		}
		
		public override bool IsInView(int idx) {
			// Visible indices run from scrollLoc*gridWidth up to, but not including, (scrollLoc +
			// gridHeight)*gridWidth.
			return idx >= scrollLoc*gridWidth && idx < (scrollLoc + gridHeight)*gridWidth;
		}
		
		public override void ScrollToVisible(int idx) {
			if (!IsInView(idx)) {
				// Scrolls only as far as needed: moving up makes idx's row the first row, moving
				// down makes it the last, e.g. width 3, height 2, idx 10 gives 3 - 2 + 1 = 2.
				if (idx < scrollLoc*gridWidth)
					scrollLoc = idx/gridWidth;
				else
					scrollLoc = (idx/gridWidth) - gridHeight + 1;
			}
		}
		
		TransformStruct OffsetLoc(Vector3 v) {
			// Local offsets are added in this object's space and turned back into a world-space
			// difference for Translate.
			if (offsetsAreLocal) {
				var trans = gameObject.transform;
				var pos0 = trans.InverseTransformPoint(loc0.position);
				var pos1 = pos0 + v;
				return loc0.Translate(trans.TransformPoint(pos1) - loc0.position);
			}
			else 
				return loc0.Translate(v);
		}
		
		public override TransformStruct GetLoc(int idx) {
			int fromidx = idx - scrollLoc*gridWidth;
			
			// Before the window, e.g. width 4 and fromidx -1 give w = 3 and h = |-1| + 1 = 2.
			if (fromidx < 0) {
				int w = Mathf.Abs(negmod(fromidx, gridWidth));
				int h = Mathf.Abs(negdiv(fromidx, gridWidth)) + 1;
				
				return OffsetLoc(offsetX * w + offset1 * h);
			} else if (fromidx >= gridWidth*gridHeight) {
				
				// After the window, e.g. width 3, height 2 and fromidx 7 give w = 1 and h = (7 -
				// 6) / 3 + 1 = 1.
				int w = (fromidx % gridWidth);
				int h = ((fromidx - gridWidth*gridHeight)/gridWidth) + 1;
				
				return OffsetLoc((offsetX * w) + (offsetY * (gridHeight - 1)) + (offset2 * h));
			}
			
			// Inside the window, an element moves one offsetX step per column and one offsetY step
			// per row.
			int column = fromidx % gridWidth;
			int row = fromidx / gridWidth;
			
			return OffsetLoc((offsetX * column) + (offsetY * row));
		}
	}
}
