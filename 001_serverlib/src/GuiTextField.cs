using UnityEngine;

/// <summary>
/// A one-line text entry. With a PrefName, SavePrefs keeps the text in PlayerPrefs under it and
/// Start brings it back. A positive MaxLength cuts longer text; Filter then gets the new text and
/// returns what the field keeps. controlName names the control for GUI.FocusControl.
/// </summary>
public class GuiTextField : GuiElement
{
    public string text;
    public int MaxLength;
    public string PrefName;
    public string controlName;
    public GuiTextFieldFilter Filter;

    void Start()
    {
        if (!string.IsNullOrEmpty(PrefName) && PlayerPrefs.HasKey(PrefName))
        {
            text = PlayerPrefs.GetString(PrefName);
        }
    }

    public void SavePrefs()
    {
        if (!string.IsNullOrEmpty(PrefName))
        {
            PlayerPrefs.SetString(PrefName, text);
            PlayerPrefs.Save();
        }
    }

    protected override void DrawElement(Rect r)
    {
        if (text == null)
        {
            text = string.Empty;
        }

        if (!string.IsNullOrEmpty(controlName))
        {
            GUI.SetNextControlName(controlName);
        }

        string typed = MaxLength > 0
            ? GUI.TextField(r, text, MaxLength, GUI.skin.textField)
            : GUI.TextField(r, text, GUI.skin.textField);

        // A field that takes no input keeps its text.
        if (typed != text && GUI.enabled)
        {
            if (MaxLength > 0 && typed.Length > MaxLength)
            {
                typed = typed.Substring(0, MaxLength);
            }
            text = Filter != null ? Filter(this, typed) : typed;
        }
    }
}
