/*
 * Tests of the scroller components, which lay a list of GameObjects out over marker transforms and
 * animate each one to its place over scrollTime, with time advanced by RunSeconds. Part builds
 * each component the way a loaded scene would, so its fields are set before Awake runs. Marker,
 * Cards and AssertAt supply positions, card objects and position checks. The cases cover fixed
 * slots, a hand that scrolls and piles the out-of-view cards at its ends, a grid, layouts picked
 * by item count, a squeezed curve and a paged text list with its scroll buttons.
 */
using System;
using System.Linq;
using com.belvaro.gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScrollerTests : EngineTest
{
    // A scene's object: its fields are wired before it wakes, as a scene file sets them before Awake.
    internal static T Part<T>(string name, Action<T> wire = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // The object stays inactive so AddComponent does not run Awake yet. Awake runs at
        // SetActive(true), after wire has filled the fields.
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        wire?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    internal static Transform Marker(float x, float y = 0, Transform parent = null)
    {
        var t = new GameObject("marker").transform;
        // A null parent leaves the marker at the root. The world position is set after parenting,
        // so the marker ends where the test asks whatever the parent's transform.
        t.SetParent(parent, false);
        t.position = new Vector3(x, y, 0);
        return t;
    }

    /// <summary>
    /// Each card gets a renderer and a collider, as the card objects the scrollers lay out carry
    /// them.
    /// </summary>
    internal static GameObject[] Cards(int n) =>
        Enumerable.Range(0, n).Select(i => new GameObject("card" + i, typeof(MeshRenderer), typeof(BoxCollider))).ToArray();

    /// <summary>
    /// The engine's Vector3 == compares within a small tolerance, so float rounding in the
    /// animation does not fail the check. The message gives the actual position.
    /// </summary>
    internal static void AssertAt(Vector3 expected, GameObject go) =>
        Assert.True(go.transform.position == expected, go.name + " is at " + go.transform.position + ", not " + expected);

    [Fact]
    public void FixedScrollerMovesElementsToItsSlotsOverItsScrollTime()
    {
        new GameObject("anim").AddComponent<QualeniaAnimController>();
        var root = new GameObject("scroller");
        // The scroller's children are its slots, at x 0, 10 and 20; only the first two get filled.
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
        // Halfway through, b is between its start at the origin and its slot at x 10.
        RunSeconds(scroller.scrollTime / 2);
        Assert.InRange(b.transform.position.x, 1, 9);
        RunSeconds(scroller.scrollTime);
        Assert.Equal(new Vector3(0, 0, 0), a.transform.position);
        Assert.Equal(new Vector3(10, 0, 0), b.transform.position);
        // Placing an element also makes it a child of the scroller.
        Assert.Same(root.transform, a.transform.parent);

        // Swapping the order swaps the slots: a moves to x 10 and b to x 0.
        scroller.RefreshElements(new[] { b, a });
        RunSeconds(scroller.scrollTime);
        Assert.Equal(new Vector3(10, 0, 0), a.transform.position);
        Assert.Equal(new Vector3(0, 0, 0), b.transform.position);
    }

    [Fact]
    public void AHandLaysOutItsCardsAndScrollsThroughThemWithItsButtons()
    {
        var anim = new GameObject("anim").AddComponent<QualeniaAnimController>();
        GameObject up = new GameObject("up"), down = new GameObject("down");
        // Three places spread from x 0 to x 20 give slots at 0, 10 and 20, a step of (20 - 0) / (3
        // - 1) = 10.
        var hand = Part<StackScroller>("hand", s =>
        {
            s.animController.controller = anim;
            s.startLoc = Marker(0);
            s.endLoc = Marker(20);
            s.numLocs = 3;
            s.upScrollButon = up;
            s.downScrollButton = down;
        });
        GameObject[] cards = Cards(5);

        hand.ResetElements(cards.Take(2).ToArray());
        AssertAt(new Vector3(10, 0, 0), cards[1]);
        // Two cards fit in three places, so neither scroll button is shown.
        Assert.False(up.activeSelf || down.activeSelf);

        // Showing the last card scrolls the hand; the cards before the view pile up at its start.
        hand.RefreshElements(cards, 4);
        RunSeconds(hand.scrollTime / 2);
        Assert.InRange(cards[4].transform.position.x, 1, 19);
        RunSeconds(hand.scrollTime);
        AssertAt(new Vector3(20, 0, 0), cards[4]);
        // To show card 4 the hand scrolls to place 2, so cards 2 to 4 fill the slots. Cards 0 and
        // 1 wait before the view, card 0 at two steps of offset1 from the start. Only the down
        // button shows while cards lie before the view.
        AssertAt(hand.offset1 * 2, cards[0]);
        Assert.True(down.activeSelf && !up.activeSelf);

        // Scrolling past the first card stops there; the cards after the view pile up at its end.
        hand.ScrollBy(-5);
        RunSeconds(hand.scrollTime);
        // A scroll of -5 from place 2 stops at 0. Card 4 is then two places past the last slot, at
        // the end marker plus twice offset2, and the two buttons swap.
        Assert.Equal(0, hand.scrollLoc);
        AssertAt(Vector3.zero, cards[0]);
        AssertAt(new Vector3(20, 0, 0) + hand.offset2 * 2, cards[4]);
        Assert.True(up.activeSelf && !down.activeSelf);
    }

    [Fact]
    public void AnAddedCardSlidesIntoItsSlotOverTheGivenTimeAndTheOthersMakeRoom()
    {
        var anim = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var hand = Part<StackScroller>("hand", s => { s.animController.controller = anim; s.startLoc = Marker(0); s.endLoc = Marker(20); s.numLocs = 3; });
        GameObject[] cards = Cards(3);
        hand.ResetElements(cards.Take(2).ToArray());
        // The new card starts above the hand, so its slide shows on y.
        cards[2].transform.position = new Vector3(0, 10, 0);

        // The card is inserted at index 0 with its own time of 0.2 s. Halfway it is between y 10
        // and y 0, and the two cards already in the hand each move one slot along.
        hand.AddElement(cards[2], 0, 0.2f);
        RunSeconds(0.1f);
        Assert.InRange(cards[2].transform.position.y, 1, 9);
        RunSeconds(0.2f);
        AssertAt(Vector3.zero, cards[2]);
        AssertAt(new Vector3(10, 0, 0), cards[0]);
        AssertAt(new Vector3(20, 0, 0), cards[1]);

        GameObject[] more = Cards(2);
        var slots = Part<FixedScroller>("slots", s => { s.animController.controller = anim; s.startLocs = new[] { Marker(0, 20), Marker(10, 20) }; });
        // Index -1 appends, so the second card added ends at the second of the two start markers,
        // (10, 20).
        slots.AddElement(more[0], -1, 0.2f);
        slots.AddElement(more[1], -1, 0.2f);
        RunSeconds(0.5f);
        AssertAt(new Vector3(10, 20, 0), more[1]);
    }

    [Fact]
    public void AGridShowsSomeRowsAndStacksTheRowsAboveAndBelowOutOfView()
    {
        var anim = new GameObject("anim").AddComponent<QualeniaAnimController>();
        // Two columns and two visible rows, with the first slot at the origin, so every position
        // is a plain sum of the grid's offsets.
        var grid = Part<GridScroller>("grid", s => { s.animController.controller = anim; s.gridWidth = 2; s.gridHeight = 2; s.startLoc0 = Marker(0); });
        GameObject[] cards = Cards(7);

        grid.ResetElements(cards);
        // Seven cards fill four rows of two, the last row half full. With two rows in view, the
        // scroll runs from 0 to 4 - 2 = 2.
        Assert.Equal(2, grid.MaxScrollLoc);
        // Card i sits in row i / 2 and column i % 2. Card 3 is in row 1, column 1, the last row in
        // view. Card 5, in row 2, lies one row below the view and sits one offset2 past its
        // column's place in the last row; card 6, in row 3, sits two offset2 past it.
        AssertAt(grid.offsetX + grid.offsetY, cards[3]);
        AssertAt(grid.offsetX + grid.offsetY + grid.offset2, cards[5]);
        AssertAt(grid.offsetY + grid.offset2 * 2, cards[6]);

        // A scroll of 9 stops at 2, which brings rows 2 and 3 into view. Card 6 moves to the
        // second visible row in its column, and card 3, in row 1, is out of view.
        grid.ScrollBy(9);
        RunSeconds(grid.scrollTime);
        Assert.Equal(2, grid.scrollLoc);
        AssertAt(grid.offsetY, cards[6]);
        AssertAt(grid.offsetX + grid.offset1 * 3, cards[1]);
        Assert.False(grid.IsInView(3));
    }

    [Fact]
    public void TheLayoutFollowsTheNumberOfItems()
    {
        new GameObject("anim").AddComponent<QualeniaAnimController>();
        GameObject[] cards = Cards(3);
        var one = Part<FixedScroller>("one", s => s.startLocs = new[] { Marker(5) });
        var two = Part<FixedScroller>("two", s => s.startLocs = new[] { Marker(0), Marker(10) });
        // The entry at the item count is used: one card is laid out by one at x 5, and two cards
        // by two, the second at x 10.
        var n = Part<NScroller>("n", s => s.scrollers = new QualeniaBaseScroller[] { one, one, two });
        n.ResetElements(cards.Take(1).ToArray());
        AssertAt(new Vector3(5, 0, 0), cards[0]);
        n.ResetElements(cards.Take(2).ToArray());
        AssertAt(new Vector3(10, 0, 0), cards[1]);

        // One curve runs from x 0 up through (4, 2) to x 8, with five places. A single card goes
        // to the middle point; three cards spread to the start, the middle and the end.
        var squeeze = Part<SqueezeScroller>("squeeze", s => s.locinfo = new[]
        {
            new SqueezeScrollerLocInfo { startLoc = Marker(0), midLoc = Marker(4, 2), endLoc = Marker(8), numLocs = 5 }
        });
        squeeze.ResetElements(cards.Take(1).ToArray());
        AssertAt(new Vector3(4, 2, 0), cards[0]);
        squeeze.ResetElements(cards);
        AssertAt(Vector3.zero, cards[0]);
        AssertAt(new Vector3(4, 2, 0), cards[1]);
        AssertAt(new Vector3(8, 0, 0), cards[2]);
    }

    [Fact]
    public void AListShowsAPageAtATimeAndBlanksTheSlotsPastTheEnd()
    {
        GameObject left = new GameObject("left"), right = new GameObject("right");
        GameObject[] rows = { new GameObject("row0"), new GameObject("row1") };
        var list = Part<GuiScrollList>("list", l =>
        {
            l.ScrollLeftButton = left;
            l.ScrollRightButton = right;
            // The list shows two rows. Each row's Text is filled from the item's Name and its
            // TextMeshProUGUI from PlayerSanity.
            l.mainView.viewObjects = rows;
            l.textViews = new[] { new GuiScrollList_TextView { textProperty = "Name", viewObjects = rows.Select(r => r.AddComponent<Text>()).ToArray() } };
            l.textMeshProViews = new[] { new GuiScrollList_TextMeshProView { textProperty = "PlayerSanity", viewObjects = rows.Select(r => r.AddComponent<TextMeshProUGUI>()).ToArray() } };
        });
        Text[] names = rows.Select(r => r.GetComponent<Text>()).ToArray();
        TextMeshProUGUI[] sanity = rows.Select(r => r.GetComponent<TextMeshProUGUI>()).ToArray();

        // Three anonymous items make two pages of two rows. The sanity text drops the sign and
        // shows it as the face color instead: -3 is drawn as "3" in red, and 5 in green.
        list.SetUnderlying(new object[] { new { Name = "Ann", PlayerSanity = 5 }, new { Name = "Ben", PlayerSanity = -3 }, new { Name = "Cy", PlayerSanity = 0 } });
        Assert.Equal(new[] { "Ann", "Ben" }, names.Select(t => t.text));
        Assert.Equal("3", sanity[1].text);
        Assert.Equal((Color32)Color.red, sanity[1].faceColor);
        Assert.Equal((Color32)Color.green, sanity[0].faceColor);
        // On the first page only the right button shows.
        Assert.True(right.activeSelf && !left.activeSelf);

        list.ScrollRight();
        // The second page holds one item. The empty row gets empty text and is hidden, and only
        // the left button shows.
        Assert.Equal(new[] { "Cy", "" }, names.Select(t => t.text));
        Assert.False(rows[1].activeSelf);
        Assert.True(left.activeSelf && !right.activeSelf);
    }
}
