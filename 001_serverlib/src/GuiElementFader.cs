using UnityEngine;

/// <summary>
/// Fades the GuiElements on its object and under it, over fadeTime seconds of real time. A fade in
/// removes itself when done; a fade out destroys its object when done. Widgets under a fade out
/// take no input.
/// </summary>
public class GuiElementFader : MonoBehaviour
{
    public float fadeTime = 0.3f;
    public bool fadeIn = true;

    float mElapsed;

    /// <summary>
    /// The factor applied to the widgets' alpha now.
    /// </summary>
    internal float Alpha
    {
        get
        {
            float t = fadeTime > 0 ? Mathf.Clamp01(mElapsed / fadeTime) : 1;
            return fadeIn ? t : 1 - t;
        }
    }

    void Update()
    {
        mElapsed += Time.unscaledDeltaTime;
        if (mElapsed >= fadeTime)
        {
            if (fadeIn)
            {
                Destroy(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
