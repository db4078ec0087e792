// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, Canvas): UI components and UnityEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    internal sealed class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string method;
        [SerializeField] internal object[] args;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();

        // A call a scene file would hold: a public method of target (a Component or a GameObject), by name.
        public void AddPersistentListener(Object target, string method, params object[] args) =>
            m_Calls.Add(new PersistentCall { target = target, method = method, args = args ?? new object[0] });

        internal void InvokePersistent(bool hasValue, object value)
        {
            foreach (var c in m_Calls.ToArray())
            {
                if (!c.target) continue;
                var ms = c.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == c.method).ToList();
                MethodInfo mi = null;
                object[] args = c.args;
                if (args.Length > 0) mi = ms.FirstOrDefault(m => m.GetParameters().Length == args.Length);
                else
                {
                    if (hasValue) { mi = ms.FirstOrDefault(m => m.GetParameters().Length == 1); args = new[] { value }; }
                    if (mi == null) { mi = ms.FirstOrDefault(m => m.GetParameters().Length == 0); args = new object[0]; }
                }
                if (mi == null) throw new MissingMethodException(c.target.GetType().Name, c.method);
                var ps = mi.GetParameters();
                var conv = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    var pt = ps[i].ParameterType;
                    conv[i] = args[i] != null && !pt.IsInstanceOfType(args[i]) && args[i] is IConvertible ? Convert.ChangeType(args[i], pt) : args[i];
                }
                try { mi.Invoke(c.target, conv); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.RemoveAll(c => c == call);
        public void Invoke()
        {
            var runtime = calls.ToArray();   // the whole call list is fixed before the first call, as in Unity
            InvokePersistent(false, null);
            foreach (var c in runtime) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.RemoveAll(c => c == call);
        public void Invoke(T0 arg0)
        {
            var runtime = calls.ToArray();
            InvokePersistent(true, arg0);
            foreach (var c in runtime) c(arg0);
        }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] int m_SortingOrder;
        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; FitScreen(); } }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        internal override void OnAdded() => FitScreen();
        // A root Screen Space Overlay canvas covers the screen: centre at the screen centre, size = screen.
        internal void FitScreen()
        {
            // The rect is refitted only when the canvas is added or its render mode is set, so a
            // later change of screen size leaves it stale. Unity keeps a root overlay canvas
            // matched to the screen as the screen resizes.
            if (m_RenderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null || transform is not RectTransform rt) return;
            rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.pivot = new Vector2(0.5f, 0.5f);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] bool m_Interactable = true;
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public Graphic targetGraphic { get => m_TargetGraphic ? m_TargetGraphic : GetComponent<Graphic>(); set => m_TargetGraphic = value; }
        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Only the component's own flag counts here. Unity's Selectable also becomes
        /// non-interactable when a parent CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
        protected virtual void Start() { }
        /// <summary>
        /// Pressing changes no visual state: the transition and target graphic are stored but never
        /// applied. Unity tints, swaps sprites or animates according to the transition when the
        /// pointer goes down or up.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>
        /// Any pointer button triggers the click here, while Unity's Button reacts only to the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group) m_Group.toggles.Remove(this); m_Group = value; if (value && isActiveAndEnabled) value.Register(this); }
        }
        public bool isOn { get => m_IsOn; set => Set(value); }
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group && m_Group.isActiveAndEnabled && isActiveAndEnabled && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                foreach (var t in m_Group.toggles.ToArray()) if (t != this) t.isOn = false;
            }
            onValueChanged.Invoke(m_IsOn);
        }
        void OnEnable() { if (m_Group) m_Group.Register(this); }
        void OnDisable() { if (m_Group) m_Group.toggles.Remove(this); }
        /// <summary>
        /// Any pointer button flips the toggle here, while Unity's Toggle reacts only to the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try { foreach (var t in toggles.ToArray()) t.isOn = false; }
            finally { m_AllowSwitchOff = old; }
        }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        bool dragging;
        int dragFrame = -1;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition => new Vector2(GetNormalized(0), GetNormalized(1));

        RectTransform ViewRect => m_Viewport ? m_Viewport : (RectTransform)transform;
        // The content's rect in the view's local space (min, max).
        (Vector2 min, Vector2 max) ContentBounds()
        {
            var r = m_Content.rect;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var p in new[] { r.min, r.max, new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y) })
            {
                Vector2 v = ViewRect.InverseTransformPoint(m_Content.TransformPoint(p));
                min = new Vector2(Math.Min(min.x, v.x), Math.Min(min.y, v.y));
                max = new Vector2(Math.Max(max.x, v.x), Math.Max(max.y, v.y));
            }
            return (min, max);
        }
        static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        float GetNormalized(int axis)
        {
            if (!m_Content) return 0;
            var (cmin, cmax) = ContentBounds();
            var vb = ViewRect.rect;
            float cs = Axis(cmax - cmin, axis), vs = Axis(vb.size, axis), c0 = Axis(cmin, axis), v0 = Axis(vb.min, axis);
            if (cs <= vs || Mathf.Approximately(cs, vs)) return v0 > c0 ? 1 : 0;
            return (v0 - c0) / (cs - vs);
        }
        void SetNormalized(float value, int axis)
        {
            if (!m_Content) return;
            var (cmin, cmax) = ContentBounds();
            var vb = ViewRect.rect;
            float hidden = Axis(cmax - cmin, axis) - Axis(vb.size, axis);
            float delta = Axis(vb.min, axis) - value * hidden - Axis(cmin, axis);
            if (Math.Abs(delta) <= 0.01f) return;
            MoveContent(axis == 0 ? new Vector2(delta, 0) : new Vector2(0, delta));
            if (axis == 0) m_Velocity.x = 0; else m_Velocity.y = 0;
        }
        // Moves the content by a delta given in the view's local space.
        void MoveContent(Vector2 viewDelta)
        {
            var before = normalizedPosition;
            Vector3 a = ViewRect.TransformPoint(Vector3.zero), b = ViewRect.TransformPoint(viewDelta);
            var p = m_Content.parent;
            if (p != null) { a = p.InverseTransformPoint(a); b = p.InverseTransformPoint(b); }
            m_Content.localPosition += b - a;
            var now = normalizedPosition;
            if (now != before) m_OnValueChanged.Invoke(now);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            m_Velocity = Vector2.zero;
            dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            // No pointer button is checked. Unity's ScrollRect begins and continues drags only for
            // the left button.
            if (!dragging || !isActiveAndEnabled || !m_Content) return;
            var view = ViewRect;
            Vector2 d = view.InverseTransformPoint(eventData.position) - view.InverseTransformPoint(eventData.position - eventData.delta);
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            var (cmin, cmax) = ContentBounds();
            var vb = view.rect;
            // Each step is pushed back so that no content edge moves inside the matching view
            // edge, as with Unity's Clamped movement type. Unity's default is Elastic, which lets
            // content overscroll and spring back. For example, with the view spanning -50 to 50
            // and the content spanning -40 to 200 after the step, minOffset is -10 and the content
            // moves back 10.
            if (m_Horizontal) d.x += Clamp(cmin.x + d.x, cmax.x + d.x, vb.xMin(), vb.xMax());
            if (m_Vertical) d.y += Clamp(cmin.y + d.y, cmax.y + d.y, vb.yMin(), vb.yMax());
            var before = m_Content.anchoredPosition;
            if (d != Vector2.zero) MoveContent(d);
            // Velocity is only recorded here: nothing keeps the content moving after the drag
            // ends. With inertia on, which is its default, Unity's ScrollRect keeps scrolling
            // after release and decelerates.
            m_Velocity = (m_Content.anchoredPosition - before) / Time.deltaTime;
            dragFrame = Time.frameCount;
        }
        static float Clamp(float cmin, float cmax, float vmin, float vmax)
        {
            float minOffset = vmin - cmin, maxOffset = vmax - cmax;
            return minOffset < -0.001f ? minOffset : maxOffset > 0.001f ? maxOffset : 0;
        }
        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;
        void Update() { if (dragging && dragFrame != Time.frameCount) m_Velocity = Vector2.zero; }
        void OnDisable() { dragging = false; m_Velocity = Vector2.zero; }
    }

    // Places the active children in rows of constraintCount cells, centred in the parent, top row first, each frame.
    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100), m_Spacing;
        [SerializeField] int m_ConstraintCount = 1;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value; }

        /// <summary>
        /// Layout is redone in Update, with the column count always fixed by constraintCount, the
        /// block always centred, and no padding or start corner. By default, Unity's
        /// GridLayoutGroup uses a flexible constraint and upper-left alignment, and it lays out
        /// children during layout rebuilds.
        /// </summary>
        void Update()
        {
            var items = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).gameObject.activeSelf) items.Add((RectTransform)transform.GetChild(i));
            int columns = m_ConstraintCount, rows = (items.Count + columns - 1) / columns, inRow = Math.Min(columns, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                items[i].anchorMin = items[i].anchorMax = new Vector2(0.5f, 0.5f);
                items[i].sizeDelta = m_CellSize;
                items[i].anchoredPosition = new Vector2((i % columns - (inRow - 1) / 2f) * (m_CellSize.x + m_Spacing.x), ((rows - 1) / 2f - i / columns) * (m_CellSize.y + m_Spacing.y));
            }
        }
    }

    static class RectExt
    {
        internal static float xMin(this Rect r) => r.x;
        internal static float xMax(this Rect r) => r.x + r.width;
        internal static float yMin(this Rect r) => r.y;
        internal static float yMax(this Rect r) => r.y + r.height;
    }
}
