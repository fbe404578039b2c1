/*
 * Holds the label and toggle that SelectScrollBox fills in and reads for one item.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectScrollBoxItem : MonoBehaviour
{
    public Text text;
    public Toggle toggle;
}
