/*
 * Settings screen whose properties read and write the push-notification options through GCM.
 * Setting the master switch re-runs UpdateMenu, which enables the sound, vibration and light
 * toggles only while notifications are on.
 */
using UnityEngine;

public class PushNotifSettingsScreen : StartMenuScreen
{
    public GuiElement notif_vibrationToggle;
    public GuiElement notif_soundToggle;
    public GuiElement notif_lightToggle;

    public void Start()
    {
        UpdateMenu();
    }

    public void UpdateMenu()
    {
        bool enabled = GCM.IsNotificationEnabled();

        notif_soundToggle.enabled = enabled;
        notif_vibrationToggle.enabled = enabled;
        notif_lightToggle.enabled = enabled;
    }

    public bool IsNotify
    {
        get
        {
            return GCM.IsNotificationEnabled();
        }
        set
        {
            GCM.SetNotificationsEnabled(value);
            UpdateMenu();
        }
    }

    public bool IsNotifySound
    {
        get
        {
            return GCM.IsNotificationSoundEnabled();
        }
        // The sub-option setters do not refresh the menu; only IsNotify does.
        set
        {
            GCM.SetNotificationSound(value);
        }
    }

    public bool IsNotifyVibration
    {
        get
        {
            return GCM.IsNotificationVibrationEnabled();
        }
        set
        {
            GCM.SetNotificationVibration(value);
        }
    }

    public bool IsNotifyLights
    {
        get
        {
            return GCM.IsNotificationLightsEnabled();
        }
        set
        {
            GCM.SetNotificationLights(value);
        }
    }
}
