/*
 * Routes notifications to every QualeniaNotificationHandler in the scene, highest priority first,
 * and can show an alert pop-up on the canvas. A received notification goes to all handlers. A
 * click goes down the list until one handler reports it handled. Each shown alert is animated
 * through the assigned QualeniaAnim, and a step that destroys the alert is added to its
 * controller.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class QualeniaNotificationManager : MonoBehaviour {
	public GameObject notifyPrefab;
	public string targetParameter = "target";
	public QualeniaAnim animator;
	public Canvas canvas;

	public static void SetBadgeNumber(int num) {

	}

	/// <summary>
	/// Searched again on every use, so handlers added or removed at runtime are picked up; equal
	/// priorities keep the order FindObjectsOfType returns.
	/// </summary>
	System.Collections.Generic.IEnumerable<QualeniaNotificationHandler> handlers {
		get {
			var list = FindObjectsOfType<QualeniaNotificationHandler>().ToList();
			return list.OrderByDescending(x => x.priority);
		}
	}

	public void ClickNotification(QualeniaNotification notify) {
		foreach (var handler in handlers) {
			// Stops at the first handler that returns true; a handler with no inspector click
			// listeners returns false and is skipped.
			if (handler.ClickNotification(notify))
				break;
		}
	}

	public void ReceiveNotification(QualeniaNotification notify) {
		foreach (var handler in handlers) {
			handler.ReceiveNotification(notify);
		}

        if (notify.ShowAlert)
		    ShowNotification (notify);
	}

	public void ShowNotification(QualeniaNotification notify) {
		var notification = Instantiate (notifyPrefab);
		var info = notification.GetComponent<QualeniaNotificationAlert> ();

		info.notification = notify;
		info.text.text = notify.message;
		info.manager = this;
		// false keeps the prefab's local layout under the canvas.
		notification.transform.SetParent(canvas.transform, false);

		// The animation targets the new alert through the named object parameter before it plays.
		animator.SetObjectParameter (targetParameter, notification);
		animator.PlayAnim ();

		animator.controller.Add (new DelegateAnim (() => Destroy (notification), "Destroy notification"));
	}

	public void TestNotification() {
		ReceiveNotification (new QualeniaNotification { message = "Hello World!" });
	}

	public void TestNotification(string msg) {
		ReceiveNotification (new QualeniaNotification { message = msg });
	}

}
