/*
 * Radio group over a set of buttons. Selecting an index styles that button as selected and the
 * rest as deselected. It also stores the index in PlayerPrefs when PrefName is set, and fires
 * OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


public class RadioButtonScript : GuiElement
{
    public GuiButton[] radios;
    public UnityEvent OnClick;

    public int SelectedIndex;

    public string PrefName;

    public string selectedStyle = "button_selected";
    public string deselectedStyle = "button_deselected";

    public void Start()
    {
        if (!string.IsNullOrEmpty(PrefName))
        {
            // GetInt returns 0 for a missing key, so on first run index 0 is selected.
            Select(PlayerPrefs.GetInt(PrefName).ToString());
        }
        else
        {
            Select("0");
        }
    }

    public void Select(string idxstr)
    {
        // The index arrives as a string and is parsed here; an index outside the array leaves
        // every button deselected.
        int index = Convert.ToInt32(idxstr);
        SelectedIndex = index;

        for (int i = 0; i < radios.Length; i++)
        {
            radios[i].guiStyleName = (i == index ? selectedStyle : deselectedStyle);
        }

        if (!string.IsNullOrEmpty(PrefName))
        {
            PlayerPrefs.SetInt(PrefName, SelectedIndex);
            PlayerPrefs.Save();
        }

        // This also fires from Start, so listeners see the restored choice.
        OnClick.Invoke();
    }
}
