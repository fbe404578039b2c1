/*
 * Runs a full-screen fade to black in simulated seconds and checks that it waits out its delay,
 * passes through partial alpha, ends opaque and fires OnDone exactly once.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FullScreenFaderTests : EngineTest
{
    [Fact]
    public void FadeOutDarkensAfterItsDelayThenReportsDone()
    {
        var go = new GameObject("fader");
        var fader = go.AddComponent<FullScreenFader>();
        fader.image = go.AddComponent<Image>();
        int done = 0;
        fader.OnDone.AddListener(() => done++);

        fader.FadeOut();
        // At 90 percent of the delay the image is still fully clear.
        RunSeconds(fader.delayTillFade * 0.9f);
        Assert.Equal(Color.clear, fader.image.color);
        RunSeconds(fader.fadeTime / 2);
        Assert.InRange(fader.image.color.a, 0.1f, 0.9f);
        Assert.False(fader.IsFadedOut);

        RunSeconds(fader.fadeTime);
        Assert.Equal(Color.black, fader.image.color);
        Assert.True(fader.IsFadedOut);
        Assert.Equal(1, done);
    }
}
