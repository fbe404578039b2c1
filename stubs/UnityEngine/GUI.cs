// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): nothing is
// drawn. Labels, boxes and buttons record their text in EngineHost.Drawn so the host can print it;
// Button and Toggle report the click that the host's input names; TextField and PasswordField
// return the text that the host typed for them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Font : Object { }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
        public Texture2D background { get; set; }
    }

    [System.Serializable]
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; alignment = other.alignment; fontStyle = other.fontStyle;
            wordWrap = other.wordWrap; font = other.font;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public Font font { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        /// <summary>
        /// A name not in the skin gives a fresh blank style with that name here, where Unity logs a
        /// warning and returns its error style.
        /// </summary>
        public static implicit operator GUIStyle(string name) => GUI.skin.Find(name);
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { box, button, label, toggle, textField, window, horizontalScrollbar, verticalScrollbar })
                if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            // Custom styles match case-sensitively here, whereas Unity looks up every style name,
            // built-in or custom, ignoring case.
            foreach (GUIStyle s in customStyles)
                if (s != null && s.name == styleName) return s;
            return null;
        }
        public GUIStyle Find(string styleName) => FindStyle(styleName) ?? new GUIStyle { name = styleName };
    }

    public sealed class GUILayoutOption { }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public static class GUI
    {
        static GUISkin current;
        public static GUISkin skin { get { return current ?? (current = new GUISkin()); } set { current = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Does nothing here; in Unity it moves keyboard focus to the control given that name by
        /// SetNextControlName, which this stub ignores too.
        /// </summary>
        public static void FocusControl(string name) { }

        // Each script's OnGUI starts from the default state, as in the engine.
        internal static void ResetState()
        {
            enabled = true;
            color = backgroundColor = contentColor = Color.white;
            matrix = Matrix4x4.identity;
            current = null;
            depth = 0;
        }
        public static void SetNextControlName(string name) { }

        // Text is shown as rich text is rendered: without its <b>, <color=...> and other tags.
        static string Shown(string text) => text == null ? null : System.Text.RegularExpressions.Regex.Replace(text, "</?(b|i|size|color)(=[^>]*)?>", "").Trim();

        internal static void Record(string text) { if (!string.IsNullOrEmpty(text)) EngineHost.Drawn.Add(Shown(text)); }

        internal static bool Clicked(string text)
        {
            Record("[" + Shown(text) + "]");
            if (!enabled || text == null || Shown(EngineHost.clickLabel) != Shown(text)) return false;
            EngineHost.clickLabel = null;
            changed = true;
            return true;
        }

        // A text field shows its text in braces; a password field shows a mask.
        internal static string Typed(string text, bool masked = false)
        {
            if (EngineHost.guiOwner != null && EngineHost.typedInto.TryGetValue(EngineHost.guiOwner, out string into))
            {
                EngineHost.typedInto.Remove(EngineHost.guiOwner);
                changed = true;
                text = into;
            }
            EngineHost.Drawn.Add("{" + (masked ? new string('*', (text ?? "").Length) : text) + "}");
            return text;
        }

        public static void Label(Rect r, string text) => Record(text);
        public static void Label(Rect r, string text, GUIStyle style) => Record(text);
        public static void Box(Rect r, string text) => Record(text);
        public static void DrawTexture(Rect r, Texture image) { }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { }
        public static bool Button(Rect r, string text) => Clicked(text);
        public static bool Button(Rect r, string text, GUIStyle style) => Clicked(text);
        public static bool Button(Rect r, Texture image) => Clicked(image?.name);
        public static bool Toggle(Rect r, bool value, string text, GUIStyle style) => Clicked(text) ? !value : value;
        public static string TextField(Rect r, string text, GUIStyle style) => Typed(text);
        /// <summary>
        /// maxLength is ignored here, so the typed text comes back at any length, while Unity cuts
        /// it to maxLength characters.
        /// </summary>
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style) => Typed(text);
        public static string PasswordField(Rect r, string password, char maskChar, GUIStyle style) => Typed(password, true);
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// Returns the scroll position it was given, since nothing scrolls here; Unity returns the
        /// position after the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scroll, bool alwaysH, bool alwaysV, GUIStyle h, GUIStyle v, params GUILayoutOption[] options) => scroll;
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Clicked(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Clicked(text);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Clicked(text) ? !value : value;
    }
}
