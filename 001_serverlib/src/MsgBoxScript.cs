using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Modal message box for the menus: the text and an "OK" button, or a button for each choice, which
/// closes the box and then calls that button's callback. A box shown while another is open waits its
/// turn. While a box is open the GuiElement widgets take no input. Boxes belong to the scene: a scene
/// load drops them.
/// </summary>
public class MsgBoxScript : MonoBehaviour
{
    class Message
    {
        public string text;
        public string[] buttons;
        public Action[] onClose;
    }

    static MsgBoxScript mInstance;

    List<Message> mMessages = new List<Message>();

    public static void Show(string msg)
    {
        Show(msg, null);
    }

    public static void Show(string msg, Action onClose)
    {
        Show(msg, new[] { "OK" }, new[] { onClose });
    }

    public static void Show(string msg, string[] buttons, Action[] onClose)
    {
        if (mInstance == null)
        {
            mInstance = new GameObject("MsgBox").AddComponent<MsgBoxScript>();
        }

        mInstance.mMessages.Add(new Message { text = msg, buttons = buttons, onClose = onClose });
    }

    internal static bool IsShowing
    {
        get { return mInstance != null && mInstance.mMessages.Count > 0; }
    }

    void OnGUI()
    {
        if (mMessages.Count == 0)
        {
            return;
        }

        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color;
        bool oldEnabled = GUI.enabled;

        // Drawn in front of every widget, in screen pixels.
        GUI.depth = -1000;
        GUI.matrix = Matrix4x4.identity;
        GUI.color = Color.white;
        GUI.enabled = true;

        float w = Screen.width * 0.6f;
        float h = Screen.height * 0.4f;
        Rect box = new Rect((Screen.width - w) / 2, (Screen.height - h) / 2, w, h);

        GUIStyle textStyle = new GUIStyle(GUI.skin.label);
        textStyle.wordWrap = true;
        textStyle.alignment = TextAnchor.MiddleCenter;

        GUI.Box(box, string.Empty);
        Message shown = mMessages[0];
        GUI.Label(new Rect(box.x + 20, box.y + 20, w - 40, h - 100), shown.text, textStyle);
        int clicked = -1;
        float left = box.x + (w - 170 * shown.buttons.Length + 10) / 2;
        for (int i = 0; i < shown.buttons.Length; i++)
        {
            if (GUI.Button(new Rect(left + 170 * i, box.yMax - 70, 160, 50), shown.buttons[i]))
            {
                clicked = i;
            }
        }

        GUI.enabled = oldEnabled;
        GUI.color = oldColor;
        GUI.matrix = oldMatrix;

        if (clicked >= 0)
        {
            mMessages.RemoveAt(0);

            if (shown.onClose[clicked] != null)
            {
                shown.onClose[clicked]();
            }
        }
    }
}
