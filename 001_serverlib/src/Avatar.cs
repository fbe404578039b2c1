/*
 * Plain data holder that pairs a name and text with locked and selected flags.
 */
using UnityEngine;

public class Avatar
{
    public string name;
    public string text;
    public bool isLocked;
    public bool isSelected;
}
