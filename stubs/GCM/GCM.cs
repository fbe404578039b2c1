// Stand-in for the GCM push-notification plugin (Android): a plain stand-in. Registering gives this
// device a registration id at once; the notification settings are kept in PlayerPrefs. No message
// ever arrives through it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
    static Action<string> registered;

    public static void Initialize() { }
    public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { }
    public static void SetRegisteredCallback(Action<string> callback) => registered = callback;
    public static void SetErrorCallback(Action<string> callback) { }
    public static void Register(string[] senderIds) =>
        registered?.Invoke("gcm-" + SystemInfo.deviceUniqueIdentifier.GetHashCode().ToString("x8"));

    static bool Get(string key) => PlayerPrefs.GetInt("gcm." + key, 1) != 0;
    static void Set(string key, bool value) => PlayerPrefs.SetInt("gcm." + key, value ? 1 : 0);
    public static bool IsNotificationEnabled() => Get("enabled");
    public static void SetNotificationsEnabled(bool value) => Set("enabled", value);
    public static bool IsNotificationSoundEnabled() => Get("sound");
    public static void SetNotificationSound(bool value) => Set("sound", value);
    public static bool IsNotificationVibrationEnabled() => Get("vibration");
    public static void SetNotificationVibration(bool value) => Set("vibration", value);
    public static bool IsNotificationLightsEnabled() => Get("lights");
    public static void SetNotificationLights(bool value) => Set("lights", value);
}
