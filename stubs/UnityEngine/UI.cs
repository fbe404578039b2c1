// Stand-in for Unity's UI, EventSystems and Events (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events): widget state only, no layout or drawing; UnityEvent's listeners are real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners wired in a scene: the host wires its scenes with AddListener, so those count.
        public int GetPersistentEventCount() => ListenerCount;
        public abstract int ListenerCount { get; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
        public override int ListenerCount => calls.Count;
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
        public override int ListenerCount => calls.Count;
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// This two-argument event has no AddListener, unlike Unity's, so its list stays empty and
        /// Invoke calls nothing.
        /// </summary>
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in calls.ToArray()) c(arg0, arg1); }
        public override int ListenerCount => calls.Count;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold { get; set; } = 10;
        protected override void OnEnable() { current = this; }
    }

    public class BaseEventData { }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        /// <summary>
        /// The event system argument is ignored here; Unity's event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform.ToRect();
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// This stub checks only interactable. Unity also ignores clicks that are not the left
        /// button and clicks on an inactive button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (interactable) onClick.Invoke(); }
    }

    // At most one toggle of a group is on.
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        // A group that doesn't allow switching off keeps its last toggle on.
        public void OnPointerClick(PointerEventData eventData) { if (interactable && !(isOn && group != null && !group.allowSwitchOff)) isOn = !isOn; }
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup inGroup;
        public ToggleGroup group
        {
            get { return inGroup; }
            set { inGroup?.toggles.Remove(this); inGroup = value; inGroup?.toggles.Add(this); }
        }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>
        /// Here, setting isOn to false always turns the toggle off. In Unity, a toggle in an active
        /// group that doesn't allow switching off stays on when no other toggle is on.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (value && inGroup != null)
                    foreach (Toggle other in inGroup.toggles.ToArray())
                        if (other != this && other) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float v;
        /// <summary>
        /// Changing the bounds here leaves value unclamped; Unity clamps value again when minValue
        /// or maxValue is set.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get { return v; }
            set { float n = Mathf.Clamp(value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(n); }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        string t = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>
        /// This stub fires onValueChanged on every set, even with unchanged text; Unity returns
        /// early when the text is the same.
        /// </summary>
        public string text { get { return t; } set { t = value ?? ""; onValueChanged.Invoke(t); } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        /// <summary>
        /// Setting this here moves nothing; in Unity it positions content.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }

    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();
        public VertexHelper() { }
        public void Clear() => stream.Clear();
        public void GetUIVertexStream(List<UIVertex> output) { output.Clear(); output.AddRange(stream); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) => stream.AddRange(verts);
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper vh); }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
