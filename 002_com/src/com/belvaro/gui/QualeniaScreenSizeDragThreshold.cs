/*
 * Sets the EventSystem's drag threshold to a share of the screen's average side length.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.belvaro.gui {
	public class QualeniaScreenSizeDragThreshold : MonoBehaviour {
		public float ScreenPct = 0.02f;

		void Awake() {
			var es = gameObject.GetComponent<EventSystem>();

			if (es != null) {
				var screenavg = (Screen.width + Screen.height)/2f;
				// e.g. 1920x1080 gives an average of 1500, and 2% of that is 30 pixels.
				var threshold = screenavg*ScreenPct;

				es.pixelDragThreshold = (int)threshold;
			}
		}
	}
}
