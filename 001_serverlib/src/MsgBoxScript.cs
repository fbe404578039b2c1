using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Modal message box for the menus: the text and an "OK" button, which closes the box and then
/// calls its callback. A box shown while another is open waits its turn. While a box is open the
/// GuiElement widgets take no input. Boxes belong to the scene: a scene load drops them.
/// </summary>
public class MsgBoxScript : MonoBehaviour
{
    class Message
    {
        public string text;
        public Action onClose;
    }

    static MsgBoxScript mInstance;

    List<Message> mMessages = new List<Message>();

    public static void Show(string msg)
    {
        Show(msg, null);
    }

    public static void Show(string msg, Action onClose)
    {
        if (mInstance == null)
        {
            mInstance = new GameObject("MsgBox").AddComponent<MsgBoxScript>();
        }

        mInstance.mMessages.Add(new Message { text = msg, onClose = onClose });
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
        GUI.Label(new Rect(box.x + 20, box.y + 20, w - 40, h - 100), mMessages[0].text, textStyle);
        bool ok = GUI.Button(new Rect(box.x + (w - 160) / 2, box.yMax - 70, 160, 50), "OK");

        GUI.enabled = oldEnabled;
        GUI.color = oldColor;
        GUI.matrix = oldMatrix;

        if (ok)
        {
            Message closed = mMessages[0];
            mMessages.RemoveAt(0);

            if (closed.onClose != null)
            {
                closed.onClose();
            }
        }
    }
}
