// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer events, UI raycasts and their dispatch.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult { public GameObject gameObject { get; set; } }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>
        /// In this stub the EventSystem enabled last is current; in Unity the first one enabled
        /// stays current until it is disabled or current is set.
        /// </summary>
        public static EventSystem current => systems.Count > 0 ? systems[systems.Count - 1] : null;
        GameObject m_Selected;
        public GameObject currentSelectedGameObject => m_Selected ? m_Selected : null;
        void OnEnable() { systems.Remove(this); systems.Add(this); }
        void OnDisable() => systems.Remove(this);

        /// <summary>
        /// This stub hits every raycast-target Graphic in the loaded scenes, whether or not a
        /// GraphicRaycaster is present, and no physics objects; Unity hits only what its enabled
        /// raycaster components report.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in Raycast(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }

        // Active enabled graphics with raycastTarget under the point, topmost first.
        internal static List<Graphic> Raycast(Vector2 point)
        {
            var hits = new List<(Graphic g, int order, int index)>();
            int index = 0;
            void Walk(Transform t)
            {
                var go = t.gameObject;
                if (!go.m_Active || go.destroyed) return;
                foreach (var c in go.components.ToArray())
                    if (c is Graphic g && g.isActiveAndEnabled && g.raycastTarget && Hit(g, point)) hits.Add((g, SortingOrder(t), index++));
                foreach (var ch in t.children.ToArray()) Walk(ch);
            }
            foreach (var realm in Host.LoadedRealms())
                foreach (var root in realm.roots.ToArray()) Walk(root.transform);
            return hits.OrderByDescending(h => h.order).ThenByDescending(h => h.index).Select(h => h.g).ToList();
        }
        static int SortingOrder(Transform t)
        {
            Canvas top = null;
            for (; t != null; t = t.parentT) { var cv = t.gameObject.GetComponent<Canvas>(); if (cv != null) top = cv; }
            return top != null ? top.sortingOrder : 0;
        }
        static bool Hit(Graphic g, Vector2 point)
        {
            var rt = g.rectTransform;
            if (rt == null || !rt.rect.Contains(rt.InverseTransformPoint(point))) return false;
            for (var t = g.transform; t != null; t = t.parentT)
                foreach (var c in t.gameObject.components.ToArray())
                    if (c is ICanvasRaycastFilter f && Usable(c))
                    {
                        try { if (!f.IsRaycastLocationValid(point, null)) return false; }
                        catch (Exception ex) { Host.Fail(ex, c, "IsRaycastLocationValid"); return false; }
                    }
            return true;
        }

        static bool Usable(Component c) => !c.destroyed && (c is not Behaviour b || b.isActiveAndEnabled);
        static GameObject FindUp<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parentT)
                if (t.gameObject.components.Any(c => c is T && Usable(c))) return t.gameObject;
            return null;
        }
        static void Exec<T>(GameObject go, Action<T> call, string method)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is T h && Usable(c))
                {
                    try { call(h); } catch (Exception ex) { Host.Fail(ex, c, method); }
                }
        }

        // The one pointer (a touch acts as mouse button 0).
        static PointerEventData ped;
        static GameObject pressHit, clickObj, dragObj;
        static bool dragging;
        static Vector2 lastPos;
        internal static void Clear() { systems.Clear(); ped = null; pressHit = clickObj = dragObj = null; dragging = false; lastPos = Vector2.zero; }

        internal static void Process()
        {
            Vector2 pos = Input.mousePosition;
            var es = current;
            if (es == null || !es.isActiveAndEnabled) { lastPos = pos; if (!Input.held) ped = null; return; }
            if (Input.down)
            {
                ped = new PointerEventData(es) { position = pos, pressPosition = pos, delta = Vector2.zero };
                var hits = Raycast(pos);
                var hit = hits.Count > 0 ? hits[0].gameObject : null;
                pressHit = hit;
                dragging = false;
                clickObj = FindUp<IPointerClickHandler>(hit);
                dragObj = FindUp<IDragHandler>(hit);
                var sel = FindUp<Selectable>(hit)?.GetComponents<Selectable>().FirstOrDefault(Usable);
                // Selection changes here without OnSelect or OnDeselect calls, which Unity's
                // SetSelectedGameObject sends.
                es.m_Selected = sel != null && sel.IsInteractable() ? sel.gameObject : null;
                var e = ped;
                Exec<IPointerDownHandler>(FindUp<IPointerDownHandler>(hit), h => h.OnPointerDown(e), "OnPointerDown");
            }
            else if (Input.held && ped != null)
            {
                var e = ped;
                e.delta = pos - lastPos;
                e.position = pos;
                if (!dragging && dragObj && (pos - e.pressPosition).sqrMagnitude >= 100f)
                {
                    dragging = true;
                    Exec<IBeginDragHandler>(dragObj, h => h.OnBeginDrag(e), "OnBeginDrag");
                }
                if (dragging && e.delta != Vector2.zero) Exec<IDragHandler>(dragObj, h => h.OnDrag(e), "OnDrag");
            }
            if (Input.up && ped != null)
            {
                var e = ped;
                e.delta = pos - lastPos;
                e.position = pos;
                Exec<IPointerUpHandler>(FindUp<IPointerUpHandler>(pressHit), h => h.OnPointerUp(e), "OnPointerUp");
                var hits = Raycast(pos);
                // Any drag cancels the click in this stub; Unity's input module cancels it only
                // when the drag goes to a different object from the one pressed.
                if (!dragging && clickObj && FindUp<IPointerClickHandler>(hits.Count > 0 ? hits[0].gameObject : null) == clickObj)
                    Exec<IPointerClickHandler>(clickObj, h => h.OnPointerClick(e), "OnPointerClick");
                if (dragging) Exec<IEndDragHandler>(dragObj, h => h.OnEndDrag(e), "OnEndDrag");
                ped = null; dragging = false; pressHit = clickObj = dragObj = null;
            }
            lastPos = pos;
        }
    }
}
