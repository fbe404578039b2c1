using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows pushed notices one after another, each for showTime seconds; a click on the one shown
/// sends its message and dismisses it.
/// </summary>
public class GuiAnimatedTextPusher : GuiElement
{
    public float showTime = 4f;

    Queue<AnimatedTextMessage> mQueue = new Queue<AnimatedTextMessage>();
    AnimatedTextMessage mCurrent;
    float mShownAt;

    public void PushMessage(AnimatedTextMessage msg)
    {
        mQueue.Enqueue(msg);
    }

    void Update()
    {
        if (mCurrent != null && Time.time - mShownAt > showTime)
            mCurrent = null;
        if (mCurrent == null && mQueue.Count > 0)
        {
            mCurrent = mQueue.Dequeue();
            mShownAt = Time.time;
        }
    }

    protected override void DrawElement(Rect r)
    {
        if (mCurrent == null)
            return;
        if (GUI.Button(r, mCurrent.message))
        {
            var msg = mCurrent;
            mCurrent = null;
            if (msg.target != null && !string.IsNullOrEmpty(msg.targetMessage))
                msg.target.SendMessage(msg.targetMessage, msg.targetParam);
        }
    }
}
