// Stand-in for the Unity engine (UnityEngine): 2D box colliders, trigger messages and point queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static int ids;
        internal readonly int id = ++ids;
        [SerializeField] Vector2 m_Offset;
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal override void EnabledChanged() { if (!m_Enabled) Physics2D.Depart(this); }

        // World bounds: the box's corners through the transform, axis-aligned.
        internal Rect WorldBounds()
        {
            var h = HalfSize;
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var c in new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y) })
            {
                var w = transform.TransformPoint(m_Offset + c);
                x0 = Mathf.Min(x0, w.x); y0 = Mathf.Min(y0, w.y); x1 = Mathf.Max(x1, w.x); y1 = Mathf.Max(y1, w.y);
            }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);
        public Vector2 size { get => m_Size; set => m_Size = value; }
        internal override Vector2 HalfSize => m_Size / 2f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D a, Collider2D b)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static void Clear() => touching.Clear();
        static List<Collider2D> Active() => Host.live.OfType<Collider2D>().Where(c => c.isActiveAndEnabled && c.gameObject.Live).ToList();

        /// <summary>
        /// Direction is ignored and only the origin point is tested against each box, while Unity
        /// casts a ray along the direction and returns hits in order of distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return Active().Where(c =>
            {
                var r = c.WorldBounds();
                return origin.x >= r.x && origin.x <= r.x + r.width && origin.y >= r.y && origin.y <= r.y + r.height;
            }).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        internal static void Step()
        {
            var cols = Active().OrderBy(c => c.id).ToList();
            var bounds = cols.Select(c => c.WorldBounds()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rect p = bounds[i], q = bounds[j];
                    if (cols[i].gameObject == cols[j].gameObject) continue;
                    if (p.x < q.x + q.width && q.x < p.x + p.width && p.y < q.y + q.height && q.y < p.y + p.height) now.Add((cols[i], cols[j]));
                }
            // Only stay and exit messages are sent, while Unity also sends OnTriggerEnter2D when a
            // contact begins and needs a trigger collider and a Rigidbody2D for any of them.
            foreach (var (a, b) in now.ToList()) { Send(a, "OnTriggerStay2D", b); Send(b, "OnTriggerStay2D", a); }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList()) { Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a); }
            touching = now;
        }
        // A collider disabled, deactivated or destroyed while it touches another: both sides get the exit at once.
        internal static void Depart(Collider2D c)
        {
            foreach (var (a, b) in touching.Where(p => p.a == c || p.b == c).ToList())
            {
                touching.Remove((a, b));
                Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a);
            }
        }
        static void Send(Collider2D to, string message, Collider2D other)
        {
            var go = to.gameObject;
            if (to.destroyed || !go.Live) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Host.Send(mb, message, other);
        }
    }
}
