/*
 * Tests the animation queue of QualeniaAnimController by stepping engine time through EngineHost.
 * Each test builds its objects with the helpers Part, Marker and Cards, then queues animations. It
 * advances time with RunFrames, RunSeconds or RunUntil and checks a log list, positions, parents
 * or alpha between steps. The cases cover sequences, a failing item, waits, card moves with
 * scroller transitions, and text pop-ups on cards.
 */
using com.belvaro.gui;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static ScrollerTests;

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

        // After three frames only "first" has run, because the 0.5 s sleep holds the sequence. The
        // second queued item waits for the whole sequence, so IsAnimating stays true.
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "first" }, log);
        Assert.True(controller.IsAnimating);

        // Once the sleep ends, "second" finishes the sequence and only then does "after" run, so
        // the controller works its items one at a time in order.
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
        // The test expects this throwing item to be dropped. After the 0.2 s sleep, the queue goes
        // straight on to "next", and nothing is left animating.
        controller.Add(new DelegateAnim(() => throw new System.InvalidOperationException("broken")));
        controller.Add(new DelegateAnim(() => log.Add("next")));

        RunSeconds(0.3f);
        Assert.Equal(new[] { "next" }, log);
        Assert.False(controller.IsAnimating);
    }

    [Fact]
    public void ADrawnCardFlipsOnItsWayIntoTheHandThenAPopUpRisesOverIt()
    {
        var controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var log = new List<string>();
        var deck = Part<PileScroller>("deck", s => { s.startLoc = Marker(0); s.offset = new Vector3(0, 0, -0.1f); });
        // The later assertions treat Marker(10) as x = 10, so the first hand slot is there.
        var hand = Part<FixedScroller>("hand", s => s.startLocs = new[] { Marker(10), Marker(12) });
        // Flip runs lift, turn, glow, sound, hold and then the "shown" log in order. Its four
        // timed steps take 0.2 s each.
        var flip = Part<QualeniaSeqAnim>("flip", s =>
        {
            s.animMode = SeqAnim.Mode.Sequential;
            Part<QualeniaTransformAnim>("lift", a => { a.targetParameter = "target"; a.duration = 0.2f; a.dest = Marker(5, 5); }, s.transform);
            Part<QualeniaRotateAnim>("turn", a => { a.targetParameter = "target"; a.targetRotation = new Vector3(0, 180, 0); a.duration = 0.2f; }, s.transform);
            Part<QualeniaColorAnim>("glow", a => { a.targetParameter = "target"; a.finalColor = Color.red; a.duration = 0.2f; }, s.transform);
            Part<QualeniaSoundAnim>("whoosh", a => a.clip = new AudioClip { name = "whoosh" }, s.transform);
            Part<QualeniaSleepAnim>("hold", a => a.duration = 0.2f, s.transform);
            Part<QualeniaEventAnim>("shown", a => a.perform.AddListener(() => log.Add("shown")), s.transform);
        });
        // Plays flip on the moving card, then scrolls it into its slot in 0.2 s.
        var draw = Part<QualeniaScrollerTransition>("draw", t => { t.anim = flip; t.finalScrollTime = 0.2f; });
        // The pop-up fades in over 0.2 s, holds for 0.4 s and fades out over 0.2 s, rising by
        // delta.
        var popup = Part<CardTextAnimation>("+1", p =>
        {
            p.alphaGroup = p.gameObject.AddComponent<CanvasGroup>();
            p.delta = Vector3.up;
            p.fadeInTime = p.fadeOutTime = 0.2f;
            p.holdTime = 0.4f;
        });
        GameObject[] cards = Cards(2);
        deck.ResetElements(cards);
        EngineHost.Frame();

        var move = new MoveCardAnim();
        move.AddMove(cards[1], hand, -1, new[] { draw });
        controller.Add(move);
        var animator = new GameObject("texts").AddComponent<CardTextAnimator>();
        animator.animController.controller = controller;
        // The pop-up goes through the same controller, so it queues behind the move; after 0.05 s
        // it is still inactive.
        animator.StartAnim(cards[1], popup);
        RunSeconds(0.05f);
        // At 0.05 s of the 0.2 s lift from x ≈ 0 toward Marker(5, 5), x must lie strictly between
        // the two ends.
        Assert.InRange(cards[1].transform.position.x, 0.5f, 4.5f);
        Assert.False(popup.gameObject.activeSelf);

        Assert.True(EngineHost.RunUntil(() => log.Count > 0, 60));
        Assert.True(cards[1].transform.rotation == Quaternion.Euler(0, 180, 0));
        Assert.Equal((Color32)Color.red, (Color32)cards[1].GetComponent<MeshRenderer>().material.color);
        // The sound step leaves an object named "PlaySound:" plus the clip name, still playing.
        Assert.True(GameObject.Find("PlaySound:whoosh").GetComponent<AudioSource>().isPlaying);

        // The pop-up starts only after the move has ended. By then the card sits in the hand's
        // first slot, the deck keeps only card 0, and the pop-up is parented to the card.
        Assert.True(EngineHost.RunUntil(() => popup.gameObject.activeSelf, 20));
        AssertAt(new Vector3(10, 0, 0), cards[1]);
        Assert.Same(hand.transform, cards[1].transform.parent);
        Assert.Equal(new[] { cards[0] }, deck.elements);
        Assert.Same(cards[1].transform, popup.transform.parent);
        // At 0.3 s the 0.2 s fade-in is done and the 0.4 s hold is running, so alpha is near 1.
        RunSeconds(0.3f);
        Assert.InRange(popup.alphaGroup.alpha, 0.9f, 1);
        Assert.True(EngineHost.RunUntil(() => popup == null, 30));
    }

    [Fact]
    public void AWaitHoldsItsSequenceToItsTimeButDoesNotCutALongerStep()
    {
        var controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var log = new List<string>();
        // Wait makes its sequence last at least 0.5 s even though its content is instant. So
        // "after quick" lands between 0.3 s and 0.6 s.
        controller.Add(WaitAnim.Wait(0.5f, s => s.Add(new DelegateAnim(() => log.Add("quick")))));
        controller.Add(new DelegateAnim(() => log.Add("after quick")));
        // A 0.1 s wait around a 0.5 s sleep is not cut short. It ends near 1.0 s, so the log still
        // has two entries at 0.75 s and the third one by 1.05 s.
        controller.Add(WaitAnim.Wait(0.1f, s => s.Add(new SleepAnim(0.5f))));
        controller.Add(new DelegateAnim(() => log.Add("after slow")));

        RunSeconds(0.3f);
        Assert.Equal(new[] { "quick" }, log);
        RunSeconds(0.3f);
        Assert.Equal(new[] { "quick", "after quick" }, log);
        RunSeconds(0.15f);
        Assert.Equal(2, log.Count);
        RunSeconds(0.3f);
        Assert.Equal("after slow", log[2]);
    }

    [Fact]
    public void PopUpsOnOneCardTakeTurnsAndOneForNoCardIsSkipped()
    {
        var animator = new GameObject("texts").AddComponent<CardTextAnimator>();
        animator.animController.controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        GameObject card = Cards(1)[0];
        CardTextAnimation Popup(string text) => Part<CardTextAnimation>(text, p =>
        {
            p.alphaGroup = p.gameObject.AddComponent<CanvasGroup>();
            p.fadeInTime = p.fadeOutTime = 0.2f;
            p.holdTime = 0.6f;
        });
        CardTextAnimation first = Popup("+1"), second = Popup("+2"), lost = Popup("+3");

        animator.StartAnim(card, first);
        animator.StartAnim(card, second);
        animator.StartAnim(null, lost);
        // At 0.3 s the first pop-up is past its 0.2 s fade-in. The second, on the same card, waits
        // its turn at alpha 0. The one with no card is left active and unparented, never run.
        RunSeconds(0.3f);
        Assert.Equal(1, first.alphaGroup.alpha);
        Assert.Equal(0, second.alphaGroup.alpha);
        Assert.True(lost.gameObject.activeSelf && lost.transform.parent == null);
        // Waiting both delays lets the first pop-up end and be destroyed while the second fades
        // fully in.
        RunSeconds(animator.multiDelay + animator.sequenceDelay);
        Assert.True(first == null);
        Assert.Equal(1, second.alphaGroup.alpha);
    }

    [Fact]
    public void MovedCardsTakeTheFirstTransitionThatAppliesAndTheCardsLeftCloseUp()
    {
        var controller = new GameObject("anim").AddComponent<QualeniaAnimController>();
        var log = new List<string>();
        StackScroller hand = null;
        PileScroller discard = null;
        // Logged adds an event step under the transition t that logs t's name, so the log shows
        // which transition played.
        QualeniaAnim Logged(Component t) => Part<QualeniaEventAnim>("log", a => a.perform.AddListener(() => log.Add(t.name)), t.transform);
        var system = Part<QualeniaCardSystem>("table", s =>
        {
            hand = Part<StackScroller>("hand", h => { h.startLoc = Marker(0); h.endLoc = Marker(20); h.numLocs = 3; }, s.transform);
            discard = Part<PileScroller>("discard", p => p.startLoc = Marker(30), s.transform);
            // "discarding" applies only to moves into discard and is listed before "any", so
            // discard moves take it rather than the unfiltered "any".
            Part<QualeniaScrollerTransition>("discarding", t =>
            {
                t.toScroller = new QualeniaBaseScroller[] { discard };
                t.endTransition = true;
                t.anim = Logged(t);
            }, s.transform);
            Part<QualeniaScrollerTransition>("any", t => t.anim = Logged(t), s.transform);
        });
        GameObject[] cards = Cards(3);
        system.ResetLocation("hand", cards);

        // The 0.3 s delay between the two moves means that at 0.2 s only the first card's
        // transition has run.
        var move = new MoveCardAnim { delay = 0.3f };
        move.AddMove(cards[0], discard, -1, system);
        move.AddMove(cards[1], discard, -1, system);
        controller.Add(move);
        RunSeconds(0.2f);
        Assert.Equal(new[] { "discarding" }, log);
        Assert.True(EngineHost.RunUntil(() => !controller.IsAnimating, 60));
        Assert.Equal(new[] { "discarding", "discarding" }, log);
        Assert.Equal(new[] { cards[0], cards[1] }, discard.elements);
        AssertAt(new Vector3(30, 0, 0), cards[1]);
        // The hand's three slots run from 0 to 20, at 0, 10 and 20. With cards 0 and 1 gone, card
        // 2 closes up into the slot at 0.
        AssertAt(Vector3.zero, cards[2]);

        move = new MoveCardAnim();
        // This move goes into the hand, so "discarding" doesn't apply and "any" plays. Inserting
        // at index 0 puts card 1 at 0 and pushes card 2 to 10.
        move.AddMove(cards[1], hand, 0, system);
        controller.Add(move);
        Assert.True(EngineHost.RunUntil(() => !controller.IsAnimating, 60));
        Assert.Equal("any", log[2]);
        AssertAt(Vector3.zero, cards[1]);
        AssertAt(new Vector3(10, 0, 0), cards[2]);
    }
}
