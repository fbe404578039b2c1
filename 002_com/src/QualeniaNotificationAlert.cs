/*
 * Pop-up for one notification. The manager that creates it fills in the notification, the text and
 * the manager, and a click is passed back to that manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualeniaNotificationAlert : MonoBehaviour {
	public Text text;
	public QualeniaNotification notification;

	public QualeniaNotificationManager manager;
	public UiNavManager navManager;

	public void OnClick() {
		manager.ClickNotification(notification);
	}
}
