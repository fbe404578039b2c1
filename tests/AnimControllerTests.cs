using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimControllerTests : EngineTest
{
    [Fact]
    public void ControllerRunsASequenceStepByStepAcrossFrames()
    {
        var controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var log = new List<string>();
        var seq = new SeqAnim(SeqAnim.Mode.Sequential);
        seq.Add(new DelegateAnim(() => log.Add("first")));
        seq.Add(new SleepAnim(0.5f));
        seq.Add(new DelegateAnim(() => log.Add("second")));
        controller.Add(seq);
        controller.Add(new DelegateAnim(() => log.Add("after")));

        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "first" }, log);
        Assert.True(controller.IsAnimating);

        RunSeconds(0.5f);
        Assert.Equal(new[] { "first", "second", "after" }, log);
        Assert.False(controller.IsAnimating);
    }

    [Fact]
    public void AnAnimationThatFailsToStartIsDroppedAndTheQueueGoesOn()
    {
        var controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var log = new List<string>();
        controller.Add(new SleepAnim(0.2f));
        controller.Add(new DelegateAnim(() => throw new System.InvalidOperationException("broken")));
        controller.Add(new DelegateAnim(() => log.Add("next")));

        RunSeconds(0.3f);
        Assert.Equal(new[] { "next" }, log);
        Assert.False(controller.IsAnimating);
    }
}
