// Stand-in for the Unity engine's built-in components and input (Camera, Collider, Renderer, Canvas,
// audio, Physics, Input, attributes): state only; nothing is rendered, simulated or heard. A raycast
// hits the object that the host's input names (EngineHost.ClickObject).
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>() ?? FindObjectOfType<Camera>();
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        public float fieldOfView { get; set; } = 60;
        /// <summary>
        /// This is not a projection: the screen x and y are added to the camera's position, and the
        /// ray runs along the camera's forward.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position + new Vector3(pos.x, pos.y, 0), transform.forward);
        /// <summary>
        /// Here x and y are the world coordinates divided by the screen size, with no use of the
        /// camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { collider = this };
            // The ray and distance are ignored. The result is true only while this collider's
            // object is the one the host names as hit.
            return enabled && Physics.hitObject == gameObject;
        }
    }
    public class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        internal static GameObject hitObject;
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            Collider c = hitObject ? hitObject.GetComponent<Collider>() : null;
            hit = new RaycastHit { collider = c };
            // The ray and maxDistance are ignored. Only the host's named object can be hit,
            // through its first Collider, and only if its layer is in the mask.
            return c != null && c.enabled && ((1 << hitObject.layer) & layerMask) != 0;
        }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name)
        {
            int i = Array.IndexOf(builtIn, name);
            // Any other name gives a layer from 8 to 31 derived from the name's hash, whereas the
            // engine gives -1 for a name no layer has.
            return i >= 0 ? i : 8 + Math.Abs(name.GetHashCode() % 24);
        }
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material() };
        public bool enabled { get; set; } = true;
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop or Pause, since a clip never ends
        /// here.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        BackQuote = 96, Mouse0 = 323, Mouse1, Mouse2
    }

    // Keys pressed by the host count as held and as pressed down for the next frame.
    public static class Input
    {
        static readonly System.Collections.Generic.HashSet<KeyCode> down = new System.Collections.Generic.HashSet<KeyCode>();
        internal static void Press(KeyCode k) => down.Add(k);
        internal static void EndFrame() => down.Clear();

        public static Vector3 mousePosition { get; }
        public static bool GetKey(KeyCode k) => down.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool done => true;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection) =>
            new TouchScreenKeyboard { text = text };
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        /// <summary>
        /// Nothing is stored and the result is always true, whereas the engine gives false for a
        /// parameter the mixer doesn't expose.
        /// </summary>
        public bool SetFloat(string name, float value) => true;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    // Stand-in for Unity Analytics: each event is logged.
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, System.Collections.Generic.IDictionary<string, object> data)
        {
            string args = data == null ? "" : string.Join(", ", System.Linq.Enumerable.Select(data, kv => kv.Key + "=" + kv.Value));
            Console.WriteLine("[analytics] " + name + " " + args);
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Console.WriteLine("[analytics] transaction " + productId + " " + amount + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}

