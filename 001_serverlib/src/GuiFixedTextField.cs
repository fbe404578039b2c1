/*
 * A text field filter takes the field and a string and returns a string.
 */
using UnityEngine;


public delegate string GuiTextFieldFilter( GuiTextField f, string s );
