// The common UI library's parts, one object per component named after it, for the host's `send`.
using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.belvaro.gui;
using static MenuScenes;

// `send NAME METHOD [ARG]` makes each act, logged or shown by `look`. `send NAME PlayAnim` plays an
// anim, or, where the component's own methods take pointer events, the gesture the event system would
// hand on.
public static class LibraryParts
{
    static QualeniaAnimController anim;

    public static void Build(Transform parent)
    {
        Part<Camera>(parent, "Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
        anim = Part<QualeniaAnimController>(parent, "QualeniaAnimController");
        Act(anim.gameObject, () => Debug.Log("QualeniaAnimController: what was queued before has run"));
        // The cards are dealt at the first frame, once the parts have woken, as their scene's start would.
        anim.Add(new SleepAnim(0.01f));
        Scrollers(parent);
        Pointers(parent);
        Anims(parent);
        Part<Serverlib>(parent, "Serverlib");
    }

    // serverlib's client on the matchmaking service (GAME_MATCH_SERVER, GAME_MATCH_PORT): LogIn NAME,
    // Matchmake, Send TEXT; the other player's messages are logged. Its callbacks come on worker
    // threads, so what they bring is logged at the next frame.
    public class Serverlib : MonoBehaviour
    {
        readonly serverlib.SrServerConnection server = new serverlib.SrServerConnection();
        readonly ConcurrentQueue<string> news = new ConcurrentQueue<string>();

        void LogIn(string name) => server.Login(name, () => news.Enqueue("logged in as " + name), () => news.Enqueue("login failed"));

        void Matchmake() => server.Matchmake(game =>
        {
            game.OnRcvMsg = (g, msg) => news.Enqueue(g.OtherPlayerName + " sends " + msg);
            news.Enqueue("in game " + game.GameId + " with " + game.OtherPlayerName);
        });

        void Send(string text) => server.Game.SendGameMsg(text);

        void Update()
        {
            while (news.TryDequeue(out string text)) Debug.Log("Serverlib: " + text);
        }
    }

    static T Part<T>(Transform parent, string name, Action<T> wire = null) where T : Component
    {
        var go = Make(name, parent);
        T c = go.AddComponent<T>();
        wire?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    static GameObject On(Transform parent, string name)
    {
        var go = Make(name, parent);
        go.SetActive(true);
        return go;
    }

    static Transform Mark(Transform parent, float x, float y)
    {
        Transform t = Make("Mark", parent).transform;
        t.position = new Vector3(x, y, 0);
        return t;
    }

    static GameObject Card(Transform parent, string name)
    {
        var go = On(parent, name);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    static QualeniaAnimHelper Helper() => new QualeniaAnimHelper { controller = anim };

    static void Later(Action act) => anim.Add(new DelegateAnim(() => act()));

    // `send NAME PlayAnim` queues this on the controller, as a scene's event anim would.
    static void Act(GameObject go, UnityAction act)
    {
        var e = go.AddComponent<QualeniaEventAnim>();
        e.controller = Helper();
        e.perform.AddListener(act);
    }

    // An anim played by `send NAME PlayAnim`, which then logs what it did.
    static T Anim<T>(Transform parent, string name, Action<T> wire, Func<string> done = null) where T : QualeniaAnim
    {
        T a = Part<T>(parent, name, x => { x.controller = Helper(); wire(x); });
        if (done != null) Act(a.gameObject, () => Debug.Log(name + ": " + done()));
        return a;
    }

    // A scroller dealt its cards; each refresh (send NAME ScrollBy N, RemoveElementAt I, Refresh) logs where they go.
    static T Scroller<T>(Transform parent, string name, int cards, Action<T> wire) where T : QualeniaBaseScroller
    {
        T s = Part<T>(parent, name, x => { x.animController = Helper(); wire(x); });
        Later(() =>
        {
            s.ResetElements(Enumerable.Range(1, cards).Select(i => Card(parent, name + i)).ToArray());
            s.PostRefreshEvent.AddListener(() => Debug.Log(name + ": scroll " + s.scrollLoc + "; " + string.Join(", ",
                s.elements.Select((e, i) => e == null ? "(empty)" : e.name + " to " + s.GetLoc(i).position))));
        });
        return s;
    }

    static Transform[] Marks(Transform parent, float y, params float[] xs) => xs.Select(x => Mark(parent, x, y)).ToArray();

    static void Scrollers(Transform p)
    {
        var one = Part<FixedScroller>(p, "OneSlot", f => f.startLocs = Marks(f.transform, 0, 4));
        var two = Part<FixedScroller>(p, "TwoSlots", f => f.startLocs = Marks(f.transform, 0, 2, 6));
        Scroller<NScroller>(p, "NScroller", 2, s => s.scrollers = new QualeniaBaseScroller[] { one, one, two });
        Scroller<FixedScroller>(p, "FixedScroller", 2, s => s.startLocs = Marks(s.transform, 2, 0, 3, 6));
        Scroller<GridScroller>(p, "GridScroller", 6, s => { s.gridWidth = s.gridHeight = 2; s.startLoc0 = Mark(s.transform, 0, 6); });
        var pile = Scroller<PileScroller>(p, "PileScroller", 3, s => { s.startLoc = Mark(s.transform, 0, 10); s.offset = new Vector3(0, 0, -0.1f); });
        Scroller<SqueezeScroller>(p, "SqueezeScroller", 3, s => s.locinfo = new[]
        {
            new SqueezeScrollerLocInfo { startLoc = Mark(s.transform, 0, 12), midLoc = Mark(s.transform, 4, 13), endLoc = Mark(s.transform, 8, 12), numLocs = 5 }
        });
        var stack = Scroller<StackScroller>(p, "StackScroller", 4, s => { s.startLoc = Mark(s.transform, 0, 14); s.endLoc = Mark(s.transform, 8, 14); s.numLocs = 3; });
        Scroller<QualeniaBaseScroller>(p, "QualeniaBaseScroller", 0, s => { });

        // PlayAnim: the pile's top card lifts as the transition's anim has it.
        var transition = Part<QualeniaScrollerTransition>(p, "QualeniaScrollerTransition", t =>
        {
            t.fromScroller = new QualeniaBaseScroller[] { pile };
            t.toScroller = new QualeniaBaseScroller[] { stack };
            t.finalScrollTime = 0.3f;
            t.anim = Anim<QualeniaTransformAnim>(t.transform, "Lift", a => { a.targetParameter = "target"; a.dest = Mark(a.transform, 4, 16); });
        });
        Act(transition.gameObject, () =>
        {
            GameObject card = pile.elements.LastOrDefault();
            if (card == null) return;
            transition.Apply(card);
            Later(() => Debug.Log("QualeniaScrollerTransition: " + card.name + " lifted to " + card.transform.position));
        });
        // PlayAnim: the pile's top card goes through the transition into the stack.
        Act(On(p, "MoveCardAnim"), () =>
        {
            GameObject card = pile.elements.LastOrDefault();
            if (card == null) return;
            var move = new MoveCardAnim();
            move.AddMove(card, stack, -1, new[] { transition });
            anim.Add(move);
            Later(() => Debug.Log("MoveCardAnim: " + card.name + " is in " + card.transform.parent.name));
        });

        // ScrollRight, ScrollLeft: `look` shows the page of names.
        var list = Part<GuiScrollList>(p, "GuiScrollList", l =>
        {
            Text[] rows = { Part<Text>(l.transform, "Row1"), Part<Text>(l.transform, "Row2") };
            l.mainView.viewObjects = rows.Select(r => r.gameObject).ToArray();
            l.textViews = new[] { new GuiScrollList_TextView { textProperty = "Name", viewObjects = rows } };
        });
        Later(() => list.SetUnderlying(new[] { "Ann", "Ben", "Cy" }.Select(n => (object)new { Name = n }).ToArray()));

        // AddItem TEXT: `look` shows the new row; `click` a row selects it.
        var box = Part<SelectScrollBox>(p, "SelectScrollBox", b =>
        {
            b.toggleGroup = b.gameObject.AddComponent<ToggleGroup>();
            b.scrollRect = b.gameObject.AddComponent<ScrollRect>();
            var content = Make("Content", b.transform);
            b.scrollRect.content = content.AddComponent<RectTransform>();
            content.SetActive(true);
            var item = EngineHost.Prefab("Item", typeof(SelectScrollBoxItem), typeof(Toggle), typeof(Text));
            b.itemPrefab = item.GetComponent<SelectScrollBoxItem>();
            b.itemPrefab.text = item.GetComponent<Text>();
            b.itemPrefab.toggle = item.GetComponent<Toggle>();
        });
        box.AddItem("Easy");
        box.AddItem("Hard");
    }

    static PointerEventData Pointer(GameObject card, float x = 0, float y = 0) => new PointerEventData(EventSystem.current)
    {
        pointerDrag = card, pointerPress = card, pointerEnter = card, clickCount = 1, position = new Vector2(x, y),
        pointerCurrentRaycast = new RaycastResult { gameObject = card }
    };

    // A drag as the event system hands it on, to the card's trigger or to an aiming handler: the card is
    // picked up and moved to (x, y), over a zone if one is given; the trigger's drag is let go there.
    static void Drag(GameObject card, float x, float y, GameObject over, DragHandler aim = null)
    {
        var t = card.GetComponent<FlexEventTrigger>();
        Action<PointerEventData> begin = t.OnBeginDrag, move = t.OnDrag;
        if (aim != null) { begin = aim.OnBeginDrag; move = aim.OnDrag; }
        begin(Pointer(card, card.transform.position.x, card.transform.position.y));
        if (over != null) EngineHost.ClickObject(over);
        move(Pointer(card, x, y));
        if (aim == null) t.OnEndDrag(Pointer(card, x, y));
    }

    static void Pointers(Transform p)
    {
        var global = ScriptableObject.CreateInstance<GlobalClick>();
        var plane = Part<InfinitePlane>(p, "DragPlane", d => d.gameObject.AddComponent<MeshFilter>().mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up });
        var lit = Make("ZoneLit", p);
        GameObject target = null, flex = null, third = null;

        // Dropped: a drop of nothing; the zone lights (through GlobalClick) while a card is over it.
        var zone = Part<DropZone>(p, "DropZone", z =>
        {
            z.gameObject.AddComponent<MeshRenderer>();
            z.gameObject.AddComponent<BoxCollider>();
            z.transform.position = new Vector3(10, -10, 0);
            z.OnDragEnter.AddListener(() => global.EnableObject(lit));
            z.OnDragExit.AddListener(() => global.DisableObject(lit));
            z.OnDrop.AddListener(c => Debug.Log("DropZone: " + (c != null ? c.name : "nothing") + " dropped here"));
        }).gameObject;
        // PlayAnim: the DragTarget card is dragged onto the zone.
        var drag = Part<DragHandler>(p, "DragHandler", d =>
        {
            d.dropZones = new[] { zone };
            d.ManageDropZoneActive = false;
            d.OnDragStarted.AddListener(c => Debug.Log("DragHandler: " + c.name + " picked up"));
            d.OnDrop.AddListener(c => Debug.Log("DragHandler: " + c.name + " dropped on a zone"));
            d.OnNoDrop.AddListener(() => Debug.Log("DragHandler: dropped outside any zone"));
        });
        Act(drag.gameObject, () => Drag(target, 10, -10, zone));
        // PlayAnim: the DragTarget card is dropped where no zone is, and goes back.
        var helper = Part<DragObjectHelper>(p, "DragObjectHelper", h => { h.dragPlane = plane; h.dragHandler = drag; });
        Act(helper.gameObject, () =>
        {
            Drag(target, -8, -6, null);
            Debug.Log("DragObjectHelper: " + target.name + " back at " + target.transform.position);
        });
        // PlayAnim: Card3 aims at the zone and holds, an arrow drawn; OnDragEnd lets go.
        var arrow = Part<DragArrowHelper>(p, "DragArrowHelper", a =>
        {
            a.dragHandler = a.gameObject.AddComponent<DragHandler>();
            a.dragHandler.dropZones = new[] { zone };
            a.dragHandler.ManageDropZoneActive = false;
            a.dragHandler.OnDrop.AddListener(c => Debug.Log("DragArrowHelper: " + c.name + " aimed at the zone"));
            a.dragPlane = plane;
            a.line = Part<ThreePointLine>(a.transform, "Arrow", l => l.arrowPrefab = EngineHost.Prefab("ArrowHead"));
        });
        Act(arrow.gameObject, () =>
        {
            Drag(third, 10, -10, zone, arrow.dragHandler);
            Debug.Log("DragArrowHelper: arrow from " + arrow.line.p1 + " to " + arrow.line.p3);
        });

        ZoomCardScript zoom = null;
        StackScroller hand = null;
        // PlayAnim: a click on the FlexEventTrigger card, which zooms in on it.
        var click = Part<ClickHandler>(p, "ClickHandler", c =>
        {
            c.LeftClick.AddListener(x => { Debug.Log("ClickHandler: left click on " + x.name); zoom.ZoomTarget(x, hand); });
            c.RightClick.AddListener(x => Debug.Log("ClickHandler: right click on " + x.name));
        });
        Act(click.gameObject, () => EngineHost.ClickObject(flex));
        // PlayAnim: the pointer passes over the FlexEventTrigger card.
        var hover = Part<PointerHandler>(p, "PointerHandler", h =>
        {
            h.pointerEnter.AddListener(x => Debug.Log("PointerHandler: over " + x.name));
            h.pointerExit.AddListener(x => Debug.Log("PointerHandler: left " + x.name));
        });
        Act(hover.gameObject, () =>
        {
            flex.GetComponent<FlexEventTrigger>().OnPointerEnter(Pointer(flex));
            flex.GetComponent<FlexEventTrigger>().OnPointerExit(Pointer(flex));
        });

        // The hand's cards get their handlers from the play mode's QualeniaInputAssignment (Assign
        // gives them again); ZoomCardScript: Zoom (on DragTarget, at first), ScrollNext, ScrollPrev,
        // ZoomOut; a left click on a card zooms in on it.
        QualeniaInputMode play = null;
        var system = Part<QualeniaCardSystem>(p, "Table", s =>
        {
            s.animController = Helper();
            hand = Part<StackScroller>(s.transform, "Hand", h =>
            {
                h.animController = Helper();
                h.startLoc = Mark(h.transform, -4, -10);
                h.endLoc = Mark(h.transform, 0, -10);
                h.numLocs = 2;
            });
            play = Part<QualeniaInputMode>(s.transform, "Play", m => Part<QualeniaInputAssignment>(m.transform, "QualeniaInputAssignment", a =>
            {
                a.InputStateIsName = false;
                a.InputState = "Hand";
                a.flexEvents = new MonoBehaviour[] { drag, click, hover };
            }));
            zoom = Part<ZoomCardScript>(s.transform, "ZoomCardScript", z =>
            {
                var camera = z.gameObject.AddComponent<ZoomCameraHandler>();
                camera.animController = Helper();
                camera.timing = 0.3f;
                z.OnActivatedTarget.AddListener(x => Debug.Log("ZoomCardScript: zoomed in on " + x.name));
                z.OnDeactivated.AddListener(() => Debug.Log("ZoomCardScript: zoomed out"));
            });
        });
        target = Card(p, "DragTarget");
        var dt = target.AddComponent<DragTarget>();
        dt.onDragStarted.AddListener(() => Debug.Log("DragTarget: picked up"));
        dt.onDragStopped.AddListener(() => Debug.Log("DragTarget: let go"));
        flex = Card(p, "FlexEventTrigger");
        third = Card(p, "Card3");
        foreach (GameObject c in new[] { target, flex, third }) c.AddComponent<FlexEventTrigger>();
        // PlayAnim: a press held on the card, which is a right click after a second (`wait 1`).
        Act(flex, () => flex.GetComponent<FlexEventTrigger>().OnPointerDown(Pointer(flex)));
        Later(() =>
        {
            system.ResetLocation("Hand", new[] { target, flex, third });
            system.SetInputMode(play);
            Later(() => play.assignments[0].OnAssignTarget.AddListener(x => Debug.Log("QualeniaInputAssignment: " + x.name + " takes drags, clicks and hovers")));
            zoom.target = target;
            zoom.scroller = hand;
        });
        // Zoom, ZoomOut: the camera closes in on Card3 and goes back.
        Part<ZoomCameraHandler>(p, "ZoomCameraHandler", z => { z.animController = Helper(); z.timing = 0.3f; z.target = third; });
        // Scroll, while zoomed in: the next card of the hand (which scrolls; cards out of its view take no
        // input until `send Hand ScrollBy -1`).
        Part<ZoomScrollButton>(p, "ZoomScrollButton");

        // OnPointerClick (what a click sends): the GlobalClick asset logs and plays a clip.
        Part<Button>(p, "GlobalClick").onClick.AddListener(() =>
        {
            global.DebugLog("GlobalClick: clicked");
            global.PlayClip(new AudioClip { name = "click" });
        });
    }

    static void Popup(CardTextAnimation c, string text)
    {
        c.alphaGroup = c.gameObject.AddComponent<CanvasGroup>();
        c.gameObject.AddComponent<Text>().text = text;
        c.delta = Vector3.up;
        c.fadeInTime = c.fadeOutTime = 0.3f;
        c.holdTime = 0.5f;
    }

    static void Anims(Transform p)
    {
        var box = Card(p, "Box");
        box.transform.position = new Vector3(20, 0, 0);
        Anim<QualeniaTransformAnim>(p, "QualeniaTransformAnim", a => { a.target = box; a.dest = Mark(a.transform, 24, 2); }, () => "box at " + box.transform.position);
        Anim<QualeniaColorAnim>(p, "ColorAnim", a => { a.target = box; a.finalColor = Color.red; }, () => "box colour " + box.GetComponent<MeshRenderer>().material.color);
        Anim<QualeniaRotateAnim>(p, "RotateAnim", a => { a.target = box; a.targetRotation = new Vector3(0, 0, 90); }, () => "box turned to " + box.transform.eulerAngles);
        Anim<QualeniaSleepAnim>(p, "QualeniaSleepAnim", a => a.duration = 1, () => "slept a second");
        Anim<QualeniaSoundAnim>(p, "QualeniaSoundAnim", a => a.clip = new AudioClip { name = "chime" }, () => "playing chime");
        Anim<QualeniaEventAnim>(p, "QualeniaEventAnim", a => a.perform.AddListener(() => Debug.Log("QualeniaEventAnim: performed")));
        // PlayAnim or PlaySeq: its three steps start 0.3 s apart.
        Anim<QualeniaSeqAnim>(p, "QualeniaSeqAnim", s =>
        {
            s.delay = 0.3f;
            foreach (string step in new[] { "one", "two", "three" })
                Anim<QualeniaEventAnim>(s.transform, step, e => e.perform.AddListener(() => Debug.Log("QualeniaSeqAnim: " + step)));
        });
        // PlayAnim: a quick step held to a second.
        Act(On(p, "WaitAnim"), () =>
        {
            anim.Add(WaitAnim.Wait(1, s => s.Add(new DelegateAnim(() => Debug.Log("WaitAnim: a quick step")))));
            Later(() => Debug.Log("WaitAnim: held to a second"));
        });
        // PlayAnim: a "+1" rises over the box and goes.
        var pop = EngineHost.Prefab("+1");
        Popup(pop.AddComponent<CardTextAnimation>(), "+1");
        var texts = Part<CardTextAnimator>(p, "CardTextAnimator", t => t.animController = Helper());
        Act(texts.gameObject, () =>
        {
            texts.StartAnim(box, UnityEngine.Object.Instantiate(pop).GetComponent<CardTextAnimation>());
            Debug.Log("CardTextAnimator: +1 over the box");
        });
        // StartAnim: its "+2" fades in, drifts up and fades out.
        Part<CardTextAnimation>(p, "CardTextAnimation", c => Popup(c, "+2"));
        // FadeOut: the screen goes black; FadeIn clears it and removes the fader.
        Part<FullScreenFader>(p, "FullScreenFader", f =>
        {
            f.image = f.gameObject.AddComponent<Image>();
            f.image.color = Color.clear;
            f.delayTillFade = 0;
            f.OnDone.AddListener(() => Debug.Log("FullScreenFader: done, " + f.image.color));
        });
    }
}
