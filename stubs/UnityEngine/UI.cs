// Stand-in for the Unity engine (headless; written for this project, not Unity's code).
// UI components, events and the event system. Nothing is drawn and there is no pointer:
// a host presses a button by calling button.onClick.Invoke().
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    /// <summary>Listeners run in the order they were added.</summary>
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public UnityEvent() { }
        public void AddListener(UnityAction call) { if (call != null) listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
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
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return enabled && gameObject != null && gameObject.activeInHierarchy; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        internal EventSystem currentInputModule;
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
    }

    /// <summary>The first enabled EventSystem becomes current. Raycasts hit nothing.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            if (ReferenceEquals(current, this)) current = null;
            base.OnDisable();
        }

        /// <summary>
        /// Unity fills this list with hits from the scene's raycasters; this stub only clears it,
        /// so every raycast finds nothing.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>The nearest Canvas on this object or a parent.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) return c;
                }
                return null;
            }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        // Serialized as in Unity, so a view can give the text a label holds in its prefab.
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        /// <summary>Lines (split at '\n', no wrapping) times the font size.</summary>
        public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f,
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic { get; set; }

        /// <summary>
        /// The target graphic as an Image. When none was set, the Image on this GameObject
        /// (one is added if there is none, as a Unity button always has one).
        /// </summary>
        public Image image
        {
            get
            {
                Image img = targetGraphic as Image;
                if (img == null && gameObject != null)
                {
                    img = GetComponent<Image>();
                    if (img == null) img = gameObject.AddComponent<Image>();
                    targetGraphic = img;
                }
                return img;
            }
            set { targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class InputField : Selectable
    {
        string text_ = "";
        public string text { get { return text_; } set { text_ = value ?? ""; } }
    }

    /// <summary>value stays between minValue and maxValue (rounded when wholeNumbers).</summary>
    public class Slider : Selectable
    {
        float min = 0f, max = 1f, value_;
        bool whole;
        RectTransform fillRect_;

        public float minValue { get { return min; } set { min = value; this.value = value_; } }
        public float maxValue { get { return max; } set { max = value; this.value = value_; } }
        public bool wholeNumbers { get { return whole; } set { whole = value; this.value = value_; } }
        public float value
        {
            get { return whole ? (float)Math.Round(value_) : value_; }
            set
            {
                float v = Mathf.Clamp(value, Math.Min(min, max), Math.Max(min, max));
                value_ = whole ? (float)Math.Round(v) : v;
            }
        }
        public float normalizedValue
        {
            get { return max == min ? 0f : (value - min) / (max - min); }
            set { this.value = min + (max - min) * value; }
        }

        /// <summary>The fill graphic; a child "Fill" is made on first read when none was set.</summary>
        public RectTransform fillRect
        {
            get
            {
                // Unity's Slider returns the field as set, null when unset, and never makes a
                // child.
                if (fillRect_ == null && gameObject != null)
                {
                    var fill = new GameObject("Fill");
                    fill.transform.SetParent(transform, false);
                    fillRect_ = (RectTransform)fill.transform;
                }
                return fillRect_;
            }
            set { fillRect_ = value; }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform content_;

        /// <summary>The scrolled content; a child "Content" is made on first read when none was set.</summary>
        public RectTransform content
        {
            get
            {
                // Unity's ScrollRect returns the field as set, null when unset, and makes no
                // "Content" child.
                if (content_ == null && gameObject != null)
                {
                    var c = new GameObject("Content");
                    c.transform.SetParent(transform, false);
                    content_ = (RectTransform)c.transform;
                }
                return content_;
            }
            set { content_ = value; }
        }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Dragging moves nothing here, unlike Unity's ScrollRect, which moves the content.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { velocity = Vector2.zero; }
    }

    /// <summary>
    /// Unity's CanvasScaler defaults to a reference resolution of 800 by 600, not the value below.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>The game's reference screen (GeneralScaled.cs) unless a prefab sets another.</summary>
        public Vector2 referenceResolution { get; set; } = new Vector2(1136f, 640f);
    }

    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : UnityEngine.MonoBehaviour
    {
        public float saturation = 1f;
    }
}
