// Stand-in for the Unity engine (UnityEngine): Resources (files under the output's Resources/), JsonUtility, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.U2D;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, List<string>> files;   // lower-case path without extension -> full paths
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Clear() { files = null; cache.Clear(); }

        internal static string Key(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        static Dictionary<string, List<string>> Files()
        {
            if (files != null) return files;
            files = new Dictionary<string, List<string>>();
            if (Directory.Exists(Root))
                foreach (var f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    var key = KeyOf(f);
                    if (!files.TryGetValue(key, out var l)) files[key] = l = new List<string>();
                    l.Add(f);
                }
            return files;
        }
        static bool Fits(Type t, string file)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (t == typeof(TextAsset)) return ext == ".json" || ext == ".txt";
            if (t == typeof(Sprite) || t == typeof(Texture2D)) return ext == ".png";
            if (t == typeof(AudioClip)) return ext == ".wav";
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ext == ".json";
            return false;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type t)
        {
            var key = Key(path);
            if (cache.TryGetValue((key, t), out var hit)) return hit;
            Object o = null;
            if (t == typeof(GameObject)) o = Host.prefabs.TryGetValue(key, out var go) ? go : null;
            else if (t == typeof(SpriteAtlas))
            {
                var prefix = key + "/";
                var pngs = Files().Where(kv => kv.Key.StartsWith(prefix)).SelectMany(kv => kv.Value).Where(f => Fits(typeof(Sprite), f)).ToList();
                if (pngs.Count > 0)
                {
                    var atlas = new SpriteAtlas { m_Name = Path.GetFileName(key) };
                    foreach (var f in pngs) atlas.sprites.Add((Sprite)FromFile(f, typeof(Sprite), KeyOf(f)));
                    o = atlas;
                }
            }
            else if (Files().TryGetValue(key, out var list))
            {
                var f = list.FirstOrDefault(x => Fits(t, x));
                if (f != null) o = FromFile(f, t, key);
            }
            if (o != null) cache[(key, t)] = o;
            return o;
        }
        static string KeyOf(string file)
        {
            var rel = Path.GetRelativePath(Root, file);
            return Key(Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)));
        }
        static Object FromFile(string f, Type t, string key)
        {
            if (cache.TryGetValue((key, t), out var hit)) return hit;
            Object o;
            var name = Path.GetFileNameWithoutExtension(f);
            if (t == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(f)) { m_Name = name };
            else if (t == typeof(Sprite) || t == typeof(Texture2D))
            {
                // Only the width and height are read from the PNG header, so the texture holds no
                // image data, unlike Unity, which loads the pixels.
                var head = new byte[24];
                using (var s = File.OpenRead(f)) s.ReadExactly(head, 0, Math.Min(24, (int)s.Length));
                int w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19], h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
                var tex = new Texture2D(w, h) { m_Name = name };
                o = t == typeof(Sprite) ? new Sprite(name, tex) : tex;
            }
            else if (t == typeof(AudioClip)) o = new AudioClip(name, WavLength(File.ReadAllBytes(f)));
            else
            {
                var so = ScriptableObject.CreateInstance(t);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                so.m_Name = name;
                o = so;
            }
            cache[(key, t)] = o;
            return o;
        }
        static float WavLength(byte[] b)
        {
            int byteRate = 0;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt " && i + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, i + 16);
                if (id == "data") return byteRate > 0 ? size / (float)byteRate : 0f;
                i += 8 + size + (size & 1);
            }
            return 0f;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var key = Key(path);
            var prefix = key.Length == 0 ? "" : key + "/";
            return Files().Where(kv => kv.Key.StartsWith(prefix)).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Where(kv => kv.Value.Any(f => Fits(typeof(T), f))).Select(kv => Load<T>(kv.Key)).Where(o => o != null).ToArray();
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Types derived from ScriptableObject are created and filled here, whereas Unity's
            // FromJson refuses them and requires FromJsonOverwrite.
            object o = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Cloner.New(typeof(T));
            using (var doc = JsonDocument.Parse(json)) o = Fill(o, doc.RootElement);
            return (T)o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Fill(objectToOverwrite, doc.RootElement);
        }

        static object Fill(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return target;
            foreach (var f in Cloner.SerializedFields(target.GetType(), typeof(Object)))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            return target;
        }
        static object Read(JsonElement v, Type t, object current)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.ToString();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble(), t);
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? current : null;
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Read(x, t.GetElementType(), null)).ToList();
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) l.Add(Read(x, t.GetGenericArguments()[0], null));
                return l;
            }
            if (typeof(Object).IsAssignableFrom(t)) return current;
            return Fill(current ?? Cloner.New(t), v);
        }
    }

    // Kept in a JSON file under Application.persistentDataPath, written on each change; the scripts keep only ints.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Forget() { prefs = null; loadedFrom = null; }

        static Dictionary<string, int> Prefs()
        {
            if (prefs != null && loadedFrom == FilePath) return prefs;
            loadedFrom = FilePath;
            prefs = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, int>();
            return prefs;
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs().TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// The whole file is rewritten on every call, while Unity writes preferences to disk on
        /// Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Prefs()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(prefs));
        }
    }
}
