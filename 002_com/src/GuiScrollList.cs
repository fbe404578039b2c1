/*
 * Shows one page of an object array through several parallel views, each with a fixed row of
 * slots; slot i shows item scrollIndex + i. GuiScrollList holds the array and the index. Refresh
 * passes both to the main view, then to each text, TextMeshPro and custom view, and then updates
 * the scroll buttons. Slots past the end of the array are hidden or blanked. Text views read a
 * named property of each item by reflection.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

[Serializable]
public class GuiScrollList_CustomView
{
    public GameObject[] viewObjects;
    /// <summary>
    /// Called for each visible slot with its item and slot object so outside code can fill the
    /// slot; when null, slots are only shown or hidden.
    /// </summary>
    public GuiScrollList.SetGuiScrollListViewEvent setEvent;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for(int i = 0; i < viewObjects.Length; i++)
        {
            GameObject o = viewObjects[i];
            int itemIndex = i + scrollIndex;

            // With 5 items, scrollIndex 3 and four slots, slots 0 and 1 show items 3 and 4, and
            // slots 2 and 3 are hidden.
            if(itemIndex >= underlyingList.Length) {
                o.SetActive(false);
                continue;
            }
            o.SetActive(true);
            
            if(setEvent != null)
            {
                setEvent.Invoke(underlyingList[itemIndex], viewObjects[i]);
            }
        }
    }
}

[Serializable]
public class GuiScrollList_TextMeshProView
{
    public TextMeshProUGUI[] viewObjects;
    public string textProperty;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for(int i = 0; i < viewObjects.Length; i++)
        {
            TextMeshProUGUI o = viewObjects[i];
            int itemIndex = i + scrollIndex;
            
            if(itemIndex >= underlyingList.Length) {
                o.text = string.Empty;
                continue;
            }
            
            object item = underlyingList[itemIndex];
            string prop = ObjectHelper.GetString(item, textProperty);
            
            // These two properties show a magnitude plus a colour: 5 shows a green 5, -3 a red 3,
            // and 0 a red 0.
            if(textProperty == "PlayerSanity" || textProperty == "OpponentSanity")
            {
                int val = -999;
                if(int.TryParse(prop, out val))
                {
                    if(val > 0) {
                        o.faceColor = Color.green;
                    }
                    else {
                        o.faceColor = Color.red;
                    }
                    o.text = Mathf.Abs(val).ToString();
                }
                else {
                    // On a parse failure the slot keeps its previous text and colour.
                    Debug.LogWarning("Cannot parse property [" + prop + "]");
                }
            }
            else {
                o.faceColor = Color.white;
                o.text = prop;
            }
        }
    }
}

[Serializable]
public class GuiScrollList_TextView
{
    public Text[] viewObjects;
    public string textProperty;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for(int i = 0; i < viewObjects.Length; i++)
        {
            Text o = viewObjects[i];
            int itemIndex = i + scrollIndex;
            
            if(itemIndex >= underlyingList.Length) {
                o.text = string.Empty;
                continue;
            }
            
            o.text = ObjectHelper.GetString(underlyingList[itemIndex], textProperty);
        }
    }
}

public class GuiScrollList : MonoBehaviour
{
    [Serializable]
    public class SetGuiScrollListViewEvent : UnityEvent<object, GameObject>{}

    public object[] underlyingList;
    public GuiScrollList_CustomView mainView;
    public GuiScrollList_TextView[] textViews;
    public GuiScrollList_TextMeshProView[] textMeshProViews;
    public GuiScrollList_CustomView[] customViews;
    public GameObject ScrollLeftButton;
    public GameObject ScrollRightButton;

    public int scrollIndex;
    
    public void ScrollRight()
    {
        // A scroll moves one page, whose size is the main view's slot count; with 4 slots, index 0
        // becomes 4.
        scrollIndex += mainView.viewObjects.Length;
        Refresh();
    }
    
    public void ScrollLeft()
    {
        scrollIndex -= mainView.viewObjects.Length;
        Refresh();
    }

    public void RefreshScrollButtons()
    {
        if(ScrollLeftButton != null) {
            ScrollLeftButton.SetActive(scrollIndex > 0);
        }
        if(ScrollRightButton != null) {
            // The right button shows only while items remain after this page: with 10 items, index
            // 4 and 4 slots, 8 < 10, so it shows.
            ScrollRightButton.SetActive(scrollIndex + mainView.viewObjects.Length < underlyingList.Length);
        }
    }

    /// <summary>
    /// Converts a slot index on the current page into an index in underlyingList.
    /// </summary>
    public int RemapLocalIndex(int i)
    {
        return scrollIndex + i;
    }
    
    private void Refresh()
    {
        mainView.Refresh(scrollIndex, underlyingList);
        
        if(textViews != null) {
            foreach(GuiScrollList_TextView v in textViews) {
                v.Refresh(scrollIndex, underlyingList);
            }
        }
        
        if(textMeshProViews != null)
        {
            foreach(GuiScrollList_TextMeshProView v in textMeshProViews)
            {
                v.Refresh(scrollIndex, underlyingList);
            }
        }
        
        if(customViews != null)
        {
            foreach(GuiScrollList_CustomView v in customViews)
            {
                v.Refresh(scrollIndex, underlyingList);
            }
        }
        RefreshScrollButtons();
    }
    
    public void SetUnderlying(object[] list) {
        underlyingList = list;
        scrollIndex = 0;
        Refresh();
    }
}
