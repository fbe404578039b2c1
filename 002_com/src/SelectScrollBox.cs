/*
 * Fills a ScrollRect's content with toggle items built from a prefab and reads back which ones are
 * on. Items are found again by child order under the content, so the indexes used by SelectItem,
 * SelectedValues and SelectedIndex follow the order of the children there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class SelectScrollBox : MonoBehaviour
{
    public SelectScrollBoxItem itemPrefab;
    public ScrollRect scrollRect;
    public ToggleGroup toggleGroup;

    public void AddItem(string text)
    {
        GameObject o = GameObject.Instantiate(itemPrefab.gameObject);
        SelectScrollBoxItem sb = o.GetComponent<SelectScrollBoxItem>();
        sb.text.text = text;
        if(toggleGroup != null) {
            sb.toggle.group = toggleGroup;
        }
        // Passing false keeps the prefab's local layout values rather than its world position
        // under the new parent.
        sb.transform.SetParent(scrollRect.content, false);
    }

    public void SelectItem(int idx, bool selected)
    {
        GameObject o = scrollRect.content.GetChild(idx).gameObject;
        SelectScrollBoxItem sb = o.GetComponent<SelectScrollBoxItem>();
        sb.toggle.isOn = selected;
    }

    public IEnumerable<bool> SelectedValues
    {
        get
        {
            for(int i = 0; i < scrollRect.content.childCount; i++)
            {
                var o = scrollRect.content.GetChild(i).gameObject;
                SelectScrollBoxItem it = o.GetComponent<SelectScrollBoxItem>();
                yield return it.toggle.isOn;
            }
        }
    }

    public int SelectedIndex
    {
        get
        {
            // Gives the first item that is on, or -1 when none is.
            return SelectedValues.ToList().FindIndex(x => x);
        }
    }
}
