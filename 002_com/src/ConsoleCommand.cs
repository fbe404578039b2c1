/*
 * Pairs a Command string with an OnCommand UnityEvent that takes a string; both are serializable,
 * so they can be set in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ConsoleCommand  {
    [Serializable]
    public class ConsoleInputEvent : UnityEvent<string> {}

    public string				Command;
    public ConsoleInputEvent	OnCommand;
}
