// Stand-in for the HOTween asset (Holoville.HOTween): To tweens a field or property, named by a
// string, to its end value over time in the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener
    {
        internal readonly Action<float> apply;
        internal readonly float duration;
        internal float elapsed;
        internal Tweener(Action<float> apply, float duration) { this.apply = apply; this.duration = duration; }
        public bool isComplete => elapsed >= duration;
    }

    public static class HOTween
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static HOTweenRunner runner;

        public static void Init() { }

        public static Tweener To(object target, float duration, string property, object endValue)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = target.GetType().GetProperty(property, all);
            FieldInfo f = p == null ? target.GetType().GetField(property, all) : null;
            if (p == null && f == null) throw new ArgumentException(target.GetType().Name + " has no " + property);
            Func<object> get = () => p != null ? p.GetValue(target) : f.GetValue(target);
            Action<object> set = v => { if (p != null) p.SetValue(target, v); else f.SetValue(target, v); };
            object from = null;
            var tw = new Tweener(t =>
            {
                if (from == null) from = get();
                set(Lerp(from, endValue, t));
            }, duration);
            if (!runner) runner = new GameObject("[HOTween]").AddComponent<HOTweenRunner>();
            running.Add(tw);
            return tw;
        }

        /// <summary>
        /// Only Color, Vector3 and float are interpolated here, and linearly. Any other type, such
        /// as an int or a Quaternion that HOTween itself tweens, keeps its start value until t
        /// reaches 1 and then jumps to the end value.
        /// </summary>
        static object Lerp(object a, object b, float t)
        {
            switch (b)
            {
                case Color c: return Color.Lerp((Color)a, c, t);
                case Vector3 v: return Vector3.Lerp((Vector3)a, v, t);
                case float x: return (float)a + (x - (float)a) * t;
                default: return t >= 1 ? b : a;
            }
        }

        internal static void Update(float dt)
        {
            foreach (Tweener tw in running.ToArray())
            {
                tw.elapsed = Math.Min(tw.elapsed + dt, tw.duration);
                tw.apply(tw.duration <= 0 ? 1 : tw.elapsed / tw.duration);
                if (tw.isComplete) running.Remove(tw);
            }
        }
    }

    internal class HOTweenRunner : MonoBehaviour
    {
        void Update() => HOTween.Update(Time.deltaTime);
    }
}
