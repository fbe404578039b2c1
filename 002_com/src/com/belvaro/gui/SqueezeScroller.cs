/*
 * Spreads elements evenly along a path from startLoc through midLoc to endLoc. The first locinfo
 * whose numLocs is at least the element count is used, or the last one if none is large enough.
 * InitializeScroller captures the three transforms of every locinfo, and GetLoc reads them.
 */
using System;
using UnityEngine;

namespace com.belvaro.gui {
	[Serializable]
	public class SqueezeScrollerLocInfo {
		public Transform startLoc;
		public Transform endLoc;
		public Transform midLoc;
		
		public int numLocs;
		
		[NonSerialized]
		public TransformStruct mStartPos;
		[NonSerialized]
		public TransformStruct mEndPos;
		[NonSerialized]
		public TransformStruct mMidPos;

		public TransformStruct Lerp(float t) {
			// Maps 0..0.5 onto the start-to-mid part and 0.5..1 onto the mid-to-end part, e.g. t =
			// 0.75 lies halfway from mid to end.
			if (t >= 0.5f)
				return TransformStruct.Lerp(mMidPos, mEndPos, (t - 0.5f)*2f);
			
			return TransformStruct.Lerp(mStartPos, mMidPos, t*2f);
		}
	}
	
	public class SqueezeScroller : QualeniaBaseScroller {
		public SqueezeScrollerLocInfo[] locinfo;
		
		public override void InitializeScroller() {
			foreach (var loc in locinfo) {
				loc.mStartPos = GetTrs(loc.startLoc);
				loc.mEndPos = GetTrs(loc.endLoc);
				loc.mMidPos = GetTrs(loc.midLoc);
			}
		}
		
		public override TransformStruct GetLoc(int idx) {
			// A single element sits at the midpoint, which also avoids the 0 / 0 below.
			if (elements.Count == 1)
				return locinfo[0].Lerp(0.5f);
			
			foreach (var loc in locinfo) {
				if (elements.Count <= loc.numLocs) {
					
					// e.g. 5 elements give 0, 0.25, 0.5, 0.75 and 1, so the first and last
					// elements sit on the end points.
					var pct = (idx / (elements.Count - 1f));
					return loc.Lerp(pct);
				}
			}
			
			var lastLoc = locinfo[locinfo.Length - 1];
			return lastLoc.Lerp(idx / (elements.Count - 1f));
		}
	}
}
