// Stand-in for the Unity engine's player loop, which the host drives: Start before the first
// Update, Update, coroutines, Invoke, OnGUI, scene loads; messages are found by name, as Unity does.
// EngineHost is this stand-in's own door for the host (scenes, frames, typed input); Unity has none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        // What each scene holds: the host builds it, since scene files are not part of the code.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        // Texts that Label, Box and the buttons drew in the last OnGUI pass.
        public static readonly List<string> Drawn = new List<string>();
        public static float FrameTime = 1f / 30f;

        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        // Loads asked for in a frame, done in order at its end.
        static readonly Queue<(string name, bool additive, AsyncOperation op)> pending = new Queue<(string, bool, AsyncOperation)>();

        internal static string clickLabel;

        // The next OnGUI pass: the button or toggle with this text reports a click.
        public static void Click(string label) => clickLabel = label;
        // The next OnGUI pass: the text field that this object draws returns this text.
        public static void TypeInto(Component owner, string text) => typedInto[owner] = text;
        internal static readonly Dictionary<Component, string> typedInto = new Dictionary<Component, string>();
        internal static Component guiOwner;
        // A mouse click on this object: raycasts hit it, its OnMouseDown runs, and its UI click
        // handlers get the click as the EventSystem hands it on.
        public static void ClickObject(GameObject go)
        {
            Physics.hitObject = go;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
            {
                Send(mb, "OnMouseDown");
                if (mb is EventSystems.IPointerClickHandler h)
                {
                    try { h.OnPointerClick(new EventSystems.PointerEventData(null) { pointerPress = go, clickCount = 1 }); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }
        public static void PressKey(KeyCode key) => Input.Press(key);

        // A prefab, as a scene's field would name it: a template outside the scene, for Instantiate.
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static void LoadScene(string name) { Application.LoadLevel(name); ProcessSceneLoad(); }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        // Runs frames until the condition holds; false when maxFrames pass first.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (MonoBehaviour mb in live)
                foreach (Coroutine co in mb.coroutines.ToList())
                    if (mb.isActiveAndEnabled) co.Step(); else co.Stop();
            foreach (var t in timers.Where(t => t.Key <= Time.time).ToList())
            {
                timers.Remove(t);
                t.Value();
            }
            Drawn.Clear();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled)
                {
                    GUI.ResetState();
                    guiOwner = mb;
                    Send(mb, "OnGUI");
                }
            guiOwner = null;
            clickLabel = null;
            typedInto.Clear();
            Input.EndFrame();
            Physics.hitObject = null;
            ProcessSceneLoad();
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.isActiveAndEnabled) Send(mb, message);
        }

        static List<MonoBehaviour> Behaviours() =>
            GameObject.Live.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Later(float time, Action action) => timers.Add(new KeyValuePair<float, Action>(time, action));

        internal static void RequestScene(string name, bool additive, AsyncOperation op)
        {
            pending.Enqueue((name, additive, op));
        }

        static void ProcessSceneLoad()
        {
            for (int n = pending.Count; n > 0; n--)
                Load(pending.Dequeue());
        }

        static void Load((string name, bool additive, AsyncOperation op) load)
        {
            var (name, additive, op) = load;
            if (!additive)
            {
                foreach (GameObject go in GameObject.Live.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                    go.DestroyNow();
                Application.loadedLevelName = name;
            }
            if (Scenes.TryGetValue(name, out Action build)) build();
            else Debug.LogWarning("Scene '" + name + "' has no content in this host");
            if (op != null) op.isDone = true;
            int index = Scenes.Keys.ToList().IndexOf(name);
            foreach (MonoBehaviour mb in Behaviours())
                SendWith(mb, "OnLevelWasLoaded", index);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[key] = found;
        }

        // Calls a message with no argument, if the component has it; a coroutine message is started.
        internal static bool Send(Component c, string name) => SendWith(c, name, null, false);
        internal static bool SendWith(Component c, string name, object arg) => SendWith(c, name, arg, true);
        static bool SendWith(Component c, string name, object arg, bool withArg)
        {
            MethodInfo m = withArg ? FindMethod(c.GetType(), name, 1) : null;
            // With no value (null, as in Unity) a one-parameter method is called only if the parameter is optional.
            if (m != null && arg == null && !m.GetParameters()[0].IsOptional) m = null;
            object[] args = m != null ? new[] { arg ?? System.Type.Missing } : null;
            if (m == null) m = FindMethod(c.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }
    }

    public class YieldInstruction
    {
        internal virtual bool KeepWaiting => false;
    }

    public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
    {
        public abstract bool keepWaiting { get; }
        internal override bool KeepWaiting => keepWaiting;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        internal override bool KeepWaiting => Time.time < until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal override bool KeepWaiting => !isDone;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal override bool KeepWaiting => !done;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        bool Waiting()
        {
            switch (waitingOn)
            {
                case YieldInstruction y: return y.KeepWaiting;
                case WWW w: return !w.isDone;
                default: return false;
            }
        }

        // Runs the routine to its next wait; a nested routine runs inside this one.
        internal void Step()
        {
            if (done || Waiting()) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (!more) { stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingOn = cur;
                if (!done && !Waiting() && cur is YieldInstruction && !(cur is WaitForSeconds) && !(cur is WaitForEndOfFrame)) continue;
                return;
            }
            Stop();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        // frame-driven, unaffected by timeScale: the host's frames are the clock
        public static float realtimeSinceStartup { get; private set; }
        internal static void Advance(float dt)
        {
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
