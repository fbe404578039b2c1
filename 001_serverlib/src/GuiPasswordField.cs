using UnityEngine;

/// <summary>
/// A one-line entry drawn masked. With a PrefName, SavePrefs keeps the text in PlayerPrefs under it
/// and Start brings it back.
/// </summary>
public class GuiPasswordField : GuiElement
{
    public string text;
    public string PrefName;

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

        string typed = GUI.PasswordField(r, text, '*', GUI.skin.textField);

        // A field that takes no input keeps its text.
        if (typed != text && GUI.enabled)
        {
            text = typed;
        }
    }
}
