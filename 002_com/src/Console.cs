/*
 * Works as an in-game log console: Awake subscribes to Application.logMessageReceived, and each
 * message is appended to a UI Text as a color-tagged rich-text line. The text is trimmed to about
 * maxLength characters, and the view is scrolled to the bottom one frame later. Update shows or
 * hides the canvas when inputKey goes down. Submitted input clears the field, is passed to every
 * ConsoleInput component found in the scene, and then closes the console.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Console : MonoBehaviour {
    public KeyCode      inputKey;
    public GameObject   canvasRoot;
    public Text         text;
    public InputField   input;
    public ScrollRect   scrollRect;
    public Color        defaultColor = Color.white;
    public Color        errorColor = Color.red;
    public Color        warnColor = Color.yellow;
    public int          maxLength = 5000;

    void Awake() {
        Application.logMessageReceived += logcallback;
        Debug.Log("Capturing Debug.Log() messages");
    }

    /// <summary>
    /// Waits one frame before scrolling, so the scroll is set after the frame in which the text
    /// changed; 0 is the bottom of a vertical ScrollRect.
    /// </summary>
    IEnumerator ScrollToEnd() {
        yield return 0;
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Gives eight hex digits in RRGGBBAA order for a rich-text color tag; for example, opaque red
    /// (255,0,0,255) gives FF0000FF. The Color to Color32 conversion happens at the call.
    /// </summary>
    string ColorToHex(Color32 color) {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    private void logcallback( string msg, string stack, LogType logType ) {
        var color = defaultColor;
        if (logType == LogType.Exception || logType == LogType.Error) {
            color = errorColor;
        }
        if (logType == LogType.Warning) {
            color = warnColor;
        }
        // Exceptions get their stack trace on a new line inside the same colored block; errors,
        // warnings and plain logs get only the message.
        var colorstr = string.Format("<color=#{0}>{1}{2}</color>\n", ColorToHex(color), msg, (logType == LogType.Exception ? "\n" + stack : string.Empty));
                                  
        var s = text.text + colorstr;
        // Trimming keeps the tail: the search starts maxLength characters from the end, and the
        // cut falls just past the first end-of-message marker found, 9 being the length of
        // "</color>\n". For example, with maxLength 5000 and s of 5200 characters, the search
        // starts at 200 and everything through the first marker at or after 200 is dropped. With
        // no marker found, s is kept whole.
        if (s.Length >= maxLength) {
            // NOTE: we should remove complete console messages (color+text+</color>), not partial 
            //       messages.
            var messageEnd = s.IndexOf("</color>\n", s.Length - maxLength);
            if (messageEnd >= 0) {
                s = s.Substring(messageEnd + 9);
            }
        }

        text.text = s;

        StartCoroutine(ScrollToEnd());
    }

    public void ToggleConsole() {
        canvasRoot.SetActive(!canvasRoot.activeSelf);
        if (canvasRoot.activeSelf) {
            // input.Select not accessible on mobile platforms
            try {
                input.Select();
            } catch (Exception) {
            }

            // scroll to end
            scrollRect.verticalNormalizedPosition = 0;
        }
    }

    void Update() {
        if (Input.GetKeyDown(inputKey)) {
            ToggleConsole();
        }
    }

    public void ConsoleInput(string text) {
        // Blank or whitespace-only input is ignored and leaves the field as it is.
        if (text.Trim().Length == 0) {
            return;
        }

        input.text = string.Empty;

        // Each ConsoleInput found gets the untrimmed text, in the order FindObjectsOfType returns
        // them.
        foreach (var p in GameObject.FindObjectsOfType<ConsoleInput>()) {
            p.OnConsoleInput(text);
        }

        canvasRoot.SetActive(false);
    }

    public static void Log(string s) {
    }

    public static void LogWarning(string s) {
    }

    public static void LogError(string s, System.Exception e) {
    }
}
