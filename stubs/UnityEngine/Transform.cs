// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform hierarchy maths (world space = screen pixels).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Transform parent => parentT;
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentT != null ? parentT.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentT != null ? parentT.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentT != null ? parentT.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT != null ? Vector3.Scale(parentT.lossyScale, m_LocalScale) : m_LocalScale;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return parentT != null ? parentT.TransformPoint(v) : v;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentT != null ? parentT.InverseTransformPoint(p) : p;
            v = Quaternion.Inverse(m_LocalRotation) * (v - localPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ls = lossyScale;
            Quaternion wr = rotation;
            Attach(p, -1);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
            }
            Host.ActiveChanged(go, was);
        }

        // Moves this transform under p (null: a root of its realm) at index (-1: last), no position change.
        internal void Attach(Transform p, int index)
        {
            var go = gameObject;
            if (parentT != null) parentT.children.Remove(this); else go.realm.roots.Remove(go);
            parentT = p;
            if (p != null)
            {
                p.children.Insert(index < 0 ? p.children.Count : index, this);
                if (p.gameObject.realm != go.realm) SetRealm(go, p.gameObject.realm);
            }
            else go.realm.roots.Insert(index < 0 ? go.realm.roots.Count : index, go);
        }
        internal static void SetRealm(GameObject go, Realm r)
        {
            go.realm = r;
            foreach (var c in go.transform.children) SetRealm(c.gameObject, r);
        }

        public int GetSiblingIndex() => parentT != null ? parentT.children.IndexOf(this) : gameObject.realm.roots.IndexOf(gameObject);
        public void SetSiblingIndex(int index)
        {
            var go = gameObject;
            int count = parentT != null ? parentT.children.Count : go.realm.roots.Count;
            if (index < 0) index = 0;
            if (index > count - 1) index = count - 1;
            if (parentT != null) { parentT.children.Remove(this); parentT.children.Insert(index, this); }
            else { go.realm.roots.Remove(go); go.realm.roots.Insert(index, go); }
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchoredPosition;
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        Rect ParentRect => parentT is RectTransform p ? p.rect : Rect.zero;
        public Rect rect
        {
            get
            {
                var ps = ParentRect.size;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x, h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
        // The anchor reference point in the parent's local space.
        Vector2 AnchorRef()
        {
            if (parentT is not RectTransform) return Vector2.zero;
            var r = ParentRect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
        public override Vector3 localPosition
        {
            get { var a = AnchorRef(); return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, m_LocalPosition.z); }
            set { var a = AnchorRef(); m_AnchoredPosition = new Vector2(value.x - a.x, value.y - a.y); m_LocalPosition = new Vector3(0, 0, value.z); }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the screen point is treated directly as a world
            // point, so this always succeeds. Unity uses the camera to cast a ray onto the
            // rectangle's plane for camera and world space canvases, and returns false when that
            // ray misses the plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
