/*
 * Checks two list helpers: DeepCopy must give items sharing no state with the source, and
 * LastAndRemove and LastAndMakeNull must act on the final slot even when an equal value sits
 * earlier.
 */
using System.Collections.Generic;
using Xunit;

public class ListExtensionsTests
{
    /// <summary>
    /// The nested list lets the test see whether a copy shares its inner objects with the source.
    /// </summary>
    [System.Serializable]
    public class Item { public string name; public List<int> values = new List<int>(); }

    [Fact]
    public void DeepCopyGivesIndependentItems()
    {
        var list = new List<Item> { new Item { name = "a", values = { 1, 2 } } };
        List<Item> copy = list.DeepCopy();
        copy[0].values.Add(3);
        copy[0].name = "b";
        Assert.Equal(new[] { 1, 2 }, list[0].values);
        Assert.Equal("a", list[0].name);
        Assert.Equal(new[] { 1, 2, 3 }, copy[0].values);
    }

    [Fact]
    public void TheLastSlotIsTakenWhenItsValueAlsoComesEarlier()
    {
        var list = new List<string> { "a", "b", "a" };
        Assert.Equal("a", list.LastAndRemove());
        Assert.Equal(new[] { "a", "b" }, list);

        list = new List<string> { "a", "b", "a" };
        Assert.Equal("a", list.LastAndMakeNull());
        Assert.Equal(new[] { "a", "b", null }, list);
    }
}
