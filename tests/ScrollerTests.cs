using com.belvaro.gui;
using UnityEngine;
using Xunit;

public class ScrollerTests : EngineTest
{
    [Fact]
    public void FixedScrollerMovesElementsToItsSlotsOverItsScrollTime()
    {
        new GameObject("anim").AddComponent<QualeniaAnimController>();
        var root = new GameObject("scroller");
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("slot" + i);
            slot.transform.SetParent(root.transform);
            slot.transform.position = new Vector3(i * 10, 0, 0);
        }
        var scroller = root.AddComponent<FixedScroller>();
        var a = new GameObject("a");
        var b = new GameObject("b");

        scroller.RefreshElements(new[] { a, b });
        RunSeconds(scroller.scrollTime / 2);
        Assert.InRange(b.transform.position.x, 1, 9);
        RunSeconds(scroller.scrollTime);
        Assert.Equal(new Vector3(0, 0, 0), a.transform.position);
        Assert.Equal(new Vector3(10, 0, 0), b.transform.position);
        Assert.Same(root.transform, a.transform.parent);

        scroller.RefreshElements(new[] { b, a });
        RunSeconds(scroller.scrollTime);
        Assert.Equal(new Vector3(10, 0, 0), a.transform.position);
        Assert.Equal(new Vector3(0, 0, 0), b.transform.position);
    }
}
