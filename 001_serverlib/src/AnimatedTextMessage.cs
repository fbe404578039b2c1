using UnityEngine;

/// <summary>
/// A notice for GuiAnimatedTextPusher; clicking it sends targetMessage with targetParam to
/// target, when a target is set.
/// </summary>
public class AnimatedTextMessage
{
    public string message;
    public GameObject target;
    public string targetMessage;
    public int targetParam;
}
