/*
 * Tests pointer input on a card table that the constructor builds from engine parts. Events are
 * fed straight into each card's FlexEventTrigger with hand-made PointerEventData, and the
 * handlers' reactions are appended to log, whose exact order the tests assert. The trigger passes
 * events to the handlers the active input mode gave the card, so the constructor puts the cards in
 * the hand and sets play mode before the first frame. DragTo clicks a target object first when the
 * pointer should be over it, which is how the zone gets entered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static ScrollerTests;

// A card table as a scene would wire it: a camera over the drag plane z = 0, a drop zone that lights
// up while a card is over it, a hand of three cards (two in view) whose input mode gives each card
// the drag, click and hover handlers, and a zoom mode.
public class PointerTests : EngineTest
{
    /// <summary>
    /// Entries appear in the order the handlers fire, and every assert compares the whole sequence.
    /// </summary>
    readonly List<string> log = new List<string>();
    readonly GameObject[] cards;
    readonly GameObject zone, highlight;
    readonly Camera cam;
    readonly InfinitePlane plane;
    readonly QualeniaAnimController anim;
    readonly QualeniaCardSystem system;
    StackScroller hand;
    QualeniaInputMode play;
    ZoomCardScript zoom;

    public PointerTests()
    {
        cards = Cards(3);
        highlight = new GameObject("highlight");
        highlight.SetActive(false);
        // Tagged MainCamera, the tag that Camera.main looks up.
        cam = Part<Camera>("camera", c => c.tag = "MainCamera");
        // Ten units back from the drag plane; zoom-out must restore exactly this position.
        cam.transform.position = new Vector3(0, 0, -10);
        anim = Part<QualeniaAnimController>("anim");
        var global = ScriptableObject.CreateInstance<GlobalClick>();
        // A three-point mesh lying in z = 0 gives the plane, so dragged cards stay at z = 0.
        plane = Part<InfinitePlane>("plane", p => p.gameObject.AddComponent<MeshFilter>().mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up });
        zone = Part<DropZone>("zone", z =>
        {
            z.gameObject.AddComponent<MeshRenderer>();
            z.gameObject.AddComponent<BoxCollider>();
            z.transform.position = new Vector3(5, 5, 0);
            // The highlight follows the zone's enter and exit events through GlobalClick.
            z.OnDragEnter.AddListener(() => global.EnableObject(highlight));
            z.OnDragExit.AddListener(() => global.DisableObject(highlight));
        }).gameObject;
        var drag = Part<DragHandler>("drag", d =>
        {
            d.dropZones = new[] { zone };
            d.OnDrop.AddListener(c => log.Add(c.name + " dropped"));
            d.OnNoDrop.AddListener(() => log.Add("no drop"));
            // The helper moves the dragged card along the plane; the aiming drag, which lacks it,
            // leaves its card in place.
            var helper = d.gameObject.AddComponent<DragObjectHelper>();
            helper.dragPlane = plane;
            helper.dragHandler = d;
        });
        var click = Part<ClickHandler>("input", c =>
        {
            c.RightClick.AddListener(x => log.Add("right click " + x.name));
            // Reads the zoom field only when a click happens, after the constructor has set it
            // further down.
            c.LeftClick.AddListener(x => zoom.ZoomTarget(x, hand));
            var hover = c.gameObject.AddComponent<PointerHandler>();
            hover.pointerEnter.AddListener(x => log.Add("over " + x.name));
            hover.pointerExit.AddListener(x => log.Add("left " + x.name));
        });
        system = Part<QualeniaCardSystem>("table", s =>
        {
            s.animController.controller = anim;
            // Two slots from x 0 to x 10 for three cards, so one card is always out of view: slot
            // 0 at x 0, slot 1 at x 10.
            hand = Part<StackScroller>("hand", h => { h.animController.controller = anim; h.startLoc = Marker(0); h.endLoc = Marker(10); h.numLocs = 2; }, s.transform);
            play = Part<QualeniaInputMode>("play", null, s.transform);
            // Play mode gives each hand card three handlers: drag, click and hover.
            Part<QualeniaInputAssignment>("hand", a => a.flexEvents = new MonoBehaviour[] { drag, click, click.GetComponent<PointerHandler>() }, play.transform);
            // The zoom camera moves over 0.2 s, which is why tests run 0.2 s after each zoom.
            zoom = Part<ZoomCardScript>("zoom", z => z.gameObject.AddComponent<ZoomCameraHandler>().timing = 0.2f, s.transform);
        });
        foreach (GameObject c in cards)
        {
            c.AddComponent<FlexEventTrigger>();
            c.AddComponent<DragTarget>().onDragStarted.AddListener(() => log.Add("picked up"));
        }
        system.ResetLocation("hand", cards);
        system.SetInputMode(play);
        EngineHost.Frame();
    }

    /// <summary>
    /// Every pointer field names the card, so a handler finds it whichever field it reads; the
    /// raycast hit is the card, never the zone.
    /// </summary>
    static PointerEventData Pointer(GameObject card, float x = 0, float y = 0) =>
        new PointerEventData(null) { pointerDrag = card, pointerPress = card, pointerEnter = card, position = new Vector2(x, y),
            pointerCurrentRaycast = new RaycastResult { gameObject = card } };

    // The pointer moves to (x, y) during the drag, over this object if one is given.
    static void DragTo(GameObject card, float x, float y, GameObject over = null)
    {
        // The event's own raycast names only the card, so the zone is reached by clicking it
        // before the drag event.
        if (over != null) EngineHost.ClickObject(over);
        card.GetComponent<FlexEventTrigger>().OnDrag(Pointer(card, x, y));
    }

    [Fact]
    public void ACardIsHoveredDraggedOntoTheZoneAndClickedToZoomIn()
    {
        GameObject card = cards[0];
        var trigger = card.GetComponent<FlexEventTrigger>();
        Assert.Equal(3, trigger.triggers.Length);
        trigger.OnPointerEnter(Pointer(card));

        trigger.OnBeginDrag(Pointer(card));
        // The zone is shown only while a drag is under way.
        Assert.True(zone.activeSelf);
        DragTo(card, 3, 4);
        AssertAt(new Vector3(3, 4, 0), card);
        DragTo(card, 5, 5, zone);
        Assert.True(highlight.activeSelf);
        trigger.OnEndDrag(Pointer(card, 5, 5));
        Assert.False(zone.activeSelf || highlight.activeSelf);
        // No click was logged during the drag; hover, pickup and drop arrive in that order.
        Assert.Equal(new[] { "over card0", "picked up", "card0 dropped" }, log);

        EngineHost.ClickObject(card);
        RunSeconds(0.2f);
        // After the 0.2 s zoom, the camera looks along -y from 1 to 1.2 units above the card,
        // centred on its x.
        Assert.Same(zoom, system.CurrentInputMode);
        Assert.True(cam.transform.rotation == Quaternion.Euler(90, 0, 0));
        Assert.Equal(card.transform.position.x, cam.transform.position.x, 3);
        Assert.InRange(cam.transform.position.y - card.transform.position.y, 1, 1.2f);
    }

    [Fact]
    public void ACardDroppedOutsideAnyZoneGoesBackAfterLeavingTheZone()
    {
        GameObject card = cards[1];
        var trigger = card.GetComponent<FlexEventTrigger>();
        trigger.OnBeginDrag(Pointer(card));
        DragTo(card, 5, 5, zone);
        Assert.True(highlight.activeSelf);
        EngineHost.Frame();
        DragTo(card, 8, 8);
        // Moving off the zone turns the highlight off again.
        Assert.False(highlight.activeSelf);
        AssertAt(new Vector3(8, 8, 0), card);

        trigger.OnEndDrag(Pointer(card, 8, 8));
        // With no drop the card returns to its hand slot: card1 sits in slot 1, at x 10.
        AssertAt(new Vector3(10, 0, 0), card);
        Assert.Equal(new[] { "picked up", "no drop" }, log);
    }

    [Fact]
    public void ADragLetGoWhileTheCardsStartMovingStillEnds()
    {
        GameObject card = cards[0];
        var trigger = card.GetComponent<FlexEventTrigger>();
        // Input is blocked while anim is busy, but the end of a drag begun earlier must still go
        // through.
        trigger.disableDuringAnimation = anim;
        trigger.OnBeginDrag(Pointer(card));
        DragTo(card, 5, 5, zone);
        // The one-second sleep keeps the controller busy across the release.
        anim.Add(new SleepAnim(1));
        trigger.OnEndDrag(Pointer(card, 5, 5));
        Assert.False(zone.activeSelf || highlight.activeSelf);
        Assert.Equal(new[] { "picked up", "card0 dropped" }, log);
    }

    [Fact]
    public void AnAimingDragDrawsArrowsToThePointerOrToTheZoneUnderIt()
    {
        var aim = Part<DragHandler>("aim", d =>
        {
            d.dropZones = new[] { zone };
            d.OnDrop.AddListener(c => log.Add(c.name + " aimed"));
            var arrow = d.gameObject.AddComponent<DragArrowHelper>();
            arrow.dragHandler = d;
            arrow.dragPlane = plane;
            arrow.line = Part<ThreePointLine>("line", l => l.arrowPrefab = EngineHost.Prefab("arrow"), d.transform);
        });
        GameObject ship = Cards(1)[0];
        ship.name = "ship";
        var trigger = ship.AddComponent<FlexEventTrigger>();
        trigger.triggers = new MonoBehaviour[] { aim };
        ThreePointLine line = aim.GetComponent<DragArrowHelper>().line;
        EngineHost.Frame();
        Assert.False(line.gameObject.activeSelf);

        trigger.OnBeginDrag(Pointer(ship));
        DragTo(ship, 3, 4);
        EngineHost.Frame();
        // An aiming drag leaves the card where it is and moves only the arrow's end point.
        AssertAt(Vector3.zero, ship);
        Assert.Equal(new Vector3(3, 4, 0), line.p3);
        // Arrows are built as children of the line from the arrow prefab, and all of them are
        // removed when the drag ends.
        Assert.Equal(10, line.transform.childCount);
        DragTo(ship, 6, 6, zone);
        // Over a zone, the arrow ends at the zone's centre (5, 5), not at the pointer (6, 6).
        Assert.Equal(zone.transform.position, line.p3);
        trigger.OnEndDrag(Pointer(ship, 6, 6));
        Assert.False(line.gameObject.activeSelf);
        Assert.Equal(0, line.transform.childCount);
        Assert.Equal(new[] { "ship aimed" }, log);
    }

    [Fact]
    public void AHeldPressIsARightClickAloneUnlessReleasedEarlyAndInputWaitsWhileCardsMove()
    {
        GameObject card = cards[0];
        var trigger = card.GetComponent<FlexEventTrigger>();
        trigger.OnPointerDown(Pointer(card));
        // A press held for LongPressTiming is a right click, and the click that follows must not
        // zoom, so the mode stays play.
        RunSeconds(trigger.LongPressTiming);
        trigger.OnPointerUp(Pointer(card));
        trigger.OnPointerClick(new PointerEventData(null) { pointerPress = card, clickCount = 1 });
        RunSeconds(0.2f);
        Assert.Same(play, system.CurrentInputMode);
        trigger.OnPointerDown(Pointer(card));
        // Released after half the timing, there is no right click, and the later click marked
        // dragging is ignored, so the log keeps one entry.
        RunSeconds(trigger.LongPressTiming / 2);
        trigger.OnPointerUp(Pointer(card));
        RunSeconds(trigger.LongPressTiming);
        trigger.OnPointerClick(new PointerEventData(null) { pointerPress = card, clickCount = 1, dragging = true });
        Assert.Equal(new[] { "right click card0" }, log);

        trigger.disableDuringAnimation = anim;
        anim.Add(new SleepAnim(1));
        // While an animation runs, the click and the enter are dropped but the exit still gets
        // through, so only the left entry is added.
        EngineHost.ClickObject(card);
        trigger.OnPointerEnter(Pointer(card));
        trigger.OnPointerExit(Pointer(card));
        Assert.Same(play, system.CurrentInputMode);
        Assert.Equal(new[] { "right click card0", "left card0" }, log);
    }

    [Fact]
    public void SteppingToACardOutOfViewScrollsTheHandFirstAndZoomingOutPutsTheCameraBack()
    {
        var next = Part<ZoomScrollButton>("next");
        // The button checks its target each time zoom activates a card, and it shows while the
        // card after that one is out of view.
        zoom.OnActivatedTarget.AddListener(x => next.TargetChanged());
        zoom.ZoomTarget(cards[1], hand);
        RunSeconds(0.2f);
        Assert.True(next.gameObject.activeSelf);

        next.Scroll();
        // Scrolling shifts the hand one slot: cards[1] moves to x 0, cards[2] comes into view at x
        // 10, the camera follows to x 10, and with no card after it the button hides.
        RunSeconds(hand.scrollTime + 0.2f);
        Assert.Equal(1, hand.scrollLoc);
        Assert.False(next.gameObject.activeSelf);
        AssertAt(Vector3.zero, cards[1]);
        Assert.Equal(10, cam.transform.position.x, 3);

        zoom.ZoomOut();
        RunSeconds(0.2f);
        Assert.Same(play, system.CurrentInputMode);
        // Zoom-out restores the camera's starting position and play mode, while the hand keeps its
        // scroll.
        AssertAt(new Vector3(0, 0, -10), cam.gameObject);
        AssertAt(new Vector3(10, 0, 0), cards[2]);
    }
}
