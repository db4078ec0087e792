// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool placed, Vector3 pos, Quaternion rot) where T : Object
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowClone();
                copy.m_Name = original.name + "(Clone)";
                return (T)copy;
            }
            var realm = parent != null ? parent.gameObject.realm : Host.CreationRealm;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, realm, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component src) CopyFields(src, kv.Value, map, typeof(Component), 0);
            root.m_Name = srcGo.name + "(Clone)";
            root.transform.Attach(parent, -1);
            if (!placed && parent == null && srcGo.transform.parentT != null) { pos = srcGo.transform.position; rot = srcGo.transform.rotation; placed = true; }
            if (placed) { root.transform.position = pos; root.transform.rotation = rot; }
            if (root.activeInHierarchy) Host.Activate(root);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Realm realm, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, realm, false) { tag = src.tag, m_Active = src.m_Active };
            if (src.transform is RectTransform) go.components[0] = new RectTransform { m_GameObject = go };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            if (!realm.asset) Host.live.AddRange(go.components.Skip(1));
            foreach (var ch in src.transform.children)
            {
                if (ch.gameObject.destroyed) continue;
                var cg = CloneTree(ch.gameObject, realm, map);
                cg.transform.parentT = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        // Public or [SerializeField] instance fields (not [NonSerialized], readonly or delegates), base classes too.
        internal static FieldInfo[] SerializedFields(Type type, Type stop)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type stop, int depth)
        {
            foreach (var f in SerializedFields(src.GetType(), stop))
                if (TryCopy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            // A null string, array, list or serializable object stays null in the clone in this
            // stub, while Unity's serializer, which has no null for these, gives the clone an
            // empty string, an empty collection or a new object.
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is decimal) return true;
            if (depth > 10 || v is Delegate || v is IDictionary) return false;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(TryCopy(a.GetValue(i), map, depth + 1, out var e) ? e : a.GetValue(i), i);
                r = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(TryCopy(item, map, depth + 1, out var e) ? e : item);
                r = nl;
                return true;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            if (!t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
            var n = New(t);
            CopyFields(v, n, map, typeof(object), depth + 1);
            r = n;
            return true;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
