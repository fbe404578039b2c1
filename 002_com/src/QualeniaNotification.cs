/*
 * Holds a notification's message and extra data; ShowAlert decides whether the manager shows a
 * pop-up.
 */
using System.Collections;

public class QualeniaNotification {
	public string message;
	public IDictionary userData;

    public bool ShowAlert = true;
}
