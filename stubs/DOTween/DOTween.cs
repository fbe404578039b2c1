// Stand-in for the DOTween asset (DG.Tweening): tweens and sequences that reach their end values
// over time, driven by the engine's frame loop through a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal bool complete, killed, nested;
        internal TweenCallback onComplete;


        // Moves to this many seconds from the tween's start.
        internal abstract void Goto(float time);

        internal void Advance(float dt)
        {
            if (killed || complete) return;
            elapsed = Math.Min(elapsed + dt, duration);
            Goto(elapsed);
            if (elapsed >= duration)
            {
                complete = true;
                onComplete?.Invoke();
                if (!nested) killed = true;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action start;
        readonly Action<float> apply;
        bool started;

        internal Tweener(Action start, Action<float> apply, float duration)
        {
            this.start = start;
            this.apply = apply;
            this.duration = duration;
        }

        internal static Tweener Of<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return new Tweener(() => from = getter(), t => setter(lerp(from, end, t)), duration);
        }

        internal override void Goto(float time)
        {
            if (!started) { started = true; start(); }
            // Progress is linear in time with no easing, so values move at a constant rate; real
            // DOTween eases with OutQuad by default.
            apply(duration <= 0 ? 1 : Mathf.Clamp01(time / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float last = -1;

        internal void Add(float at, Tween t)
        {
            t.nested = true;
            DOTween.running.Remove(t);
            items.Add(new KeyValuePair<float, Tween>(at, t));
            duration = Math.Max(duration, at + t.duration);
        }
        internal void AddInterval(float interval) => duration += interval;
        internal void AddCallback(float at, TweenCallback cb) => callbacks.Add(new KeyValuePair<float, TweenCallback>(at, cb));

        internal override void Goto(float time)
        {
            foreach (var it in items)
                if (time >= it.Key && !it.Value.killed)
                    it.Value.Goto(Math.Min(time - it.Key, it.Value.duration));
            foreach (var cb in callbacks)
                if (cb.Key > last && cb.Key <= time) cb.Value();
            last = time;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static DOTweenRunner runner;

        internal static T Start<T>(T t) where T : Tween
        {
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            running.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float end, float duration) =>
            Start(Tweener.Of(getter, setter, end, duration, (a, b, t) => a + (b - a) * t));
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration) =>
            Start(Tweener.Of(getter, setter, end, duration, Vector3.LerpUnclamped));
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color end, float duration) =>
            Start(Tweener.Of(getter, setter, end, duration, Color.Lerp));
        public static Sequence Sequence() => Start(new Sequence());

        internal static void Update(float dt)
        {
            foreach (Tween t in running.ToArray())
            {
                t.Advance(dt);
                if (t.killed) running.Remove(t);
            }
        }
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }

    class TweenWait : YieldInstruction
    {
        readonly Tween tween;
        public TweenWait(Tween t) { tween = t; }
        internal override bool KeepWaiting => !tween.complete && !tween.killed;
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.complete) t.Advance(t.duration);
            t.killed = true;
            DOTween.running.Remove(t);
        }
        public static T Play<T>(this T t) where T : Tween => t;
        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Insert(this Sequence s, float at, Tween t) { s.Add(at, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback cb) { s.AddCallback(s.duration, cb); return s; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here; in DOTween, passing true rounds the tweened
        /// position values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(() => t.position, v => t.position = v, end, duration);
        /// <summary>
        /// The mode argument is ignored, so the rotation always lerps along the shortest arc
        /// between the two quaternions. FastBeyond360 and the axis-add modes, which DOTween
        /// honours, therefore act like Fast here.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(end);
            return DOTween.Start(new Tweener(() => from = t.rotation, k => t.rotation = Quaternion.Lerp(from, to, k), duration));
        }
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(() => t.localScale, v => t.localScale = v, end, duration);
    }
}
