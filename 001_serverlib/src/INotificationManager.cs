/*
 * Notification source with start, stop, login, logout and a next-message call.
 */
using UnityEngine;


public interface INotificationManager {
    void Startup();
    void Shutdown();

    PubservMessage NextMessage();

    void Login();
    void Logout();
}
