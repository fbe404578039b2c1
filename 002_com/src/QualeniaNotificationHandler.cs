/*
 * Scene component that reacts to received and clicked notifications through inspector events,
 * ranked by priority.
 */
using UnityEngine;
using UnityEngine.Events;

public class QualeniaNotificationHandler : MonoBehaviour {
	[System.Serializable]
	public class NotificationEvent : UnityEvent<QualeniaNotification> {
	}

	public int priority;
	public bool ClickHandled = true;
	
	public NotificationEvent OnReceive;
	public NotificationEvent OnClick;

	public virtual void ReceiveNotification(QualeniaNotification notify) {
		OnReceive.Invoke(notify);
	}

	public virtual bool ClickNotification(QualeniaNotification notify) {
		// Only inspector-added listeners count, so with none the click is reported as unhandled.
		if (OnClick.GetPersistentEventCount() == 0)
			return false;
		
		// Reset before invoking, so a listener can set it false to pass the click on.
		ClickHandled = true;
		OnClick.Invoke(notify);
		return ClickHandled;
	}
}
