// Stand-in for the Unity engine (UnityEngine): Animator, audio, particles, camera, screen, application, debug, assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable] internal sealed class AnimEvent { public float time; public string method; public object arg; }
        [Serializable] internal sealed class AnimClip { public string trigger; public List<AnimEvent> events = new List<AnimEvent>(); }
        [SerializeField] List<AnimClip> m_Clips = new List<AnimClip>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        AnimClip clip;
        float clipStart;
        int next;
        internal static readonly List<Animator> playing = new List<Animator>();

        public List<string> Triggers { get; } = new List<string>();
        /// <summary>
        /// The stored value is never read by anything here, whereas in Unity it sets an animator
        /// parameter that transitions can act on.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        // Host: SetTrigger(trigger) then sends each event by SendMessage at its time while enabled.
        public void AddClip(string trigger, params (float time, string method, object arg)[] events)
        {
            m_Clips.RemoveAll(c => c.trigger == trigger);
            m_Clips.Add(new AnimClip { trigger = trigger, events = events.OrderBy(e => e.time).Select(e => new AnimEvent { time = e.time, method = e.method, arg = e.arg }).ToList() });
        }
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            var c = m_Clips.FirstOrDefault(x => x.trigger == name);
            if (c == null || !isActiveAndEnabled || !gameObject.Live) return;
            clip = c; clipStart = Time.time; next = 0;
            if (!playing.Contains(this)) playing.Add(this);
        }
        internal override void EnabledChanged() { if (!m_Enabled) clip = null; }
        internal static void Tick()
        {
            foreach (var a in playing.ToList())
            {
                if (a.destroyed || a.clip == null || !a.isActiveAndEnabled) { a.clip = null; playing.Remove(a); continue; }
                var c = a.clip;
                while (a.clip == c && a.next < c.events.Count && c.events[a.next].time <= Time.time - a.clipStart + 1e-4f)
                {
                    var e = c.events[a.next++];
                    a.gameObject.SendMessage(e.method, e.arg);
                }
                if (a.clip == c && a.next >= c.events.Count) { a.clip = null; playing.Remove(a); }
            }
        }
    }

    public sealed class AudioClip : Object
    {
        internal float m_Length;
        internal AudioClip(string name, float length) { m_Name = name; m_Length = length; }
        public float length => m_Length;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        float until = -1f;
        bool looping;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        /// <summary>
        /// Pitch is only stored: Play and PlayOneShot time the clip by its length alone, while in
        /// Unity pitch changes playback speed and so how long the clip plays.
        /// </summary>
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying => isActiveAndEnabled && (looping || Time.time < until);
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Host.Report("sound", clip.name);
            until = Math.Max(until, Time.time + clip.length);
        }
        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            Host.Report("music", m_Clip.name);
            looping = m_Loop;
            until = Time.time + m_Clip.length;
        }
        public void Stop() { until = -1f; looping = false; }
    }

    public enum GradientMode { Blend, Fixed }
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = new GradientColorKey[0];
        [SerializeField] GradientMode m_Mode;
        public GradientMode mode { get => m_Mode; set => m_Mode = value; }
        public GradientColorKey[] colorKeys { get => m_ColorKeys; set => m_ColorKeys = value ?? new GradientColorKey[0]; }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 rotation { get => ps.m_ShapeRotation; set => ps.m_ShapeRotation = value; }
        }
        [SerializeField] internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] internal Vector3 m_ShapeRotation;
        bool playing;
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public bool isPlaying => playing && gameObject.activeInHierarchy;
        /// <summary>
        /// Only a flag is set and no particles are emitted, unlike Unity, which starts emitting.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Cameras are picked by being active and enabled, with the tag ignored, while Unity
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Host.live.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.Live);
        public float aspect => Screen.width / (float)Screen.height;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height start at fixed values and change only through SetResolution, whereas
        /// Unity reports the real display size.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
            foreach (var c in Host.live.OfType<Canvas>().ToList()) if (!c.destroyed) c.FitScreen();
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static string installerName { get; set; }
        public static string identifier { get; set; }
        public static string productName { get; set; }
        public static string persistentDataPath { get; set; }
        public static int targetFrameRate { get; set; }
        static Application() => Defaults();
        /// <summary>
        /// Fixed values are set here, whereas Unity takes them from the build settings and the
        /// device.
        /// </summary>
        internal static void Defaults()
        {
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.English;
            installerName = "com.android.vending";
            identifier = "com.kidsgames.example.hairsalon";
            productName = "Hair Salon";
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(local)) local = Path.GetTempPath();
            persistentDataPath = Path.Combine(local, identifier);
            targetFrameRate = -1;
        }
        /// <summary>
        /// Nothing is opened and the URL is only reported, while Unity hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) => Host.Report("url", url);
        /// <summary>
        /// The process keeps running and only a flag is set, while in a built player Unity closes
        /// the application.
        /// </summary>
        public static void Quit() { Host.Report("app", "quit"); Host.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Report("log", message?.ToString() ?? "Null");
        public static void LogError(object message) => Host.Report("error", message?.ToString() ?? "Null");
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Texture2D : Object
    {
        readonly int w, h;
        readonly List<(int x, int y, int w, int h)> black = new List<(int, int, int, int)>();   // areas read from the (black) screen
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; }
        internal Texture2D(int width, int height) { w = width; h = height; }
        public int width => w;
        public int height => h;
        public Color GetPixel(int x, int y)
        {
            foreach (var b in black) if (x >= b.x && x < b.x + b.w && y >= b.y && y < b.y + b.h) return Color.black;
            return Color.clear;
        }
        /// <summary>
        /// No pixels are copied: the target rectangle is only recorded, and GetPixel then reports
        /// it as black, while Unity copies the current screen contents; Apply likewise does nothing
        /// where Unity uploads the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) => black.Add((destX, destY, (int)source.width, (int)source.height));
        public void Apply() { }
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    var c = GetPixel(x, y);
                    raw.WriteByte((byte)(c.r * 255)); raw.WriteByte((byte)(c.g * 255)); raw.WriteByte((byte)(c.b * 255)); raw.WriteByte((byte)(c.a * 255));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) { raw.Position = 0; raw.CopyTo(zs); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;   // 8-bit RGBA
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head); s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var t = new byte[4];
            BigEndian(t, 0, (int)~crc);
            s.Write(t);
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Sprite(string name, Texture2D texture) { m_Name = name; m_Texture = texture; }
        public Texture2D texture => m_Texture;
        public Rect rect => new Rect(0, 0, m_Texture.width, m_Texture.height);
        public Vector2 pivot => new Vector2(m_Texture.width / 2f, m_Texture.height / 2f);
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public class Material : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.New(type);
            so.m_Name = "";
            return so;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal readonly List<Sprite> sprites = new List<Sprite>();
        /// <summary>
        /// The matching sprite itself is returned, while Unity returns a clone of it.
        /// </summary>
        public Sprite GetSprite(string name) =>
            sprites.FirstOrDefault(s => s.name == name) ?? sprites.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
    }
}
