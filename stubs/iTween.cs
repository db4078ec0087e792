// Stand-in for the iTween tweening plug-in: a real tweener (move, scale, rotate, UI Image colour, value) written from its callers.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub's EaseType has only nine curves, while iTween's own EaseType also has others such
    /// as easeInQuad, spring and punch.
    /// </summary>
    public enum EaseType { easeOutExpo, linear, easeOutBack, easeInBack, easeInOutCubic, easeInOutSine, easeOutSine, easeOutElastic, easeInElastic }
    public enum LoopType { none, loop, pingPong }
    enum Kind { None, Move, MoveBy, MoveAdd, Scale, Rotate, RotateBy, Color, Value }

    // Read and changed by the scripts while the tween runs; a new value applies from the next frame or leg.
    public string id;
    public float time = 1f, delay;

    Kind kind;
    Hashtable args;
    EaseType ease;
    LoopType loop;
    bool local, begun, running, reverse, done;
    float wait, run;
    float[] from, to, last;
    static int count;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        // An odd trailing argument is dropped silently here, whereas iTween's Hash logs an error
        // for an odd argument count and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Move);
    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveAdd(GameObject target, Vector3 amount, float time) => Launch(target, Hash("amount", amount, "time", time), Kind.MoveAdd);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveBy);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate);
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, Kind.RotateBy);
    public static void ColorTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Color);
    public static void ColorTo(GameObject target, Color color, float time) => ColorTo(target, Hash("color", color, "time", time));
    public static string ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value).id;

    // The From forms jump to the given value now, then tween back to the current one.
    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Vector3 now = target.transform.localScale;
        target.transform.localScale = scale;
        ScaleTo(target, Hash("scale", now, "time", time));
    }

    public static void ColorFrom(GameObject target, Color color, float time)
    {
        var image = target.GetComponent<Image>();
        Color now = image != null ? image.color : color;
        if (image != null) image.color = color;
        ColorTo(target, now, time);
    }

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.Kill();
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        var h = new Hashtable();
        foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = h;
        t.id = h["id"] as string ?? "iTween" + ++count;
        if (h["time"] != null) t.time = F(h["time"]);
        if (h["delay"] != null) t.delay = F(h["delay"]);
        t.ease = h["easetype"] is string s ? Enum.Parse<EaseType>(s, true) : h["easetype"] is EaseType et ? et : EaseType.easeOutExpo;
        t.loop = h["looptype"] is string l ? Enum.Parse<LoopType>(l, true) : h["looptype"] is LoopType lt ? lt : LoopType.none;
        t.local = h["islocal"] is bool b && b;
        return t;
    }

    void Kill()
    {
        done = true;
        Destroy(this);
    }

    void Update()
    {
        if (done) return;
        if (kind == Kind.None) { Kill(); return; } // a copy made by Instantiate carries no tween
        if (!running)
        {
            if (wait + 1e-4f < delay) { wait += Time.deltaTime; return; }
            if (!begun) Begin();
            running = true;
            wait = run = 0;
            Call("onstart");
            if (done) return;
        }
        run += Time.deltaTime;
        float p = time <= 0 || run >= time - 1e-4f ? 1f : run / time;
        float[] v = new float[to.Length];
        for (int i = 0; i < v.Length; i++) v[i] = Ease(ease, from[i], to[i], reverse ? 1 - p : p);
        Apply(v);
        if (kind == Kind.Value) Call("onupdate", v.Length == 2 ? new Vector2(v[0], v[1]) : (object)v[0]);
        else Call("onupdate");
        if (p < 1 || done) return;
        running = false;
        if (loop == LoopType.none) Kill();
        else if (loop == LoopType.pingPong) reverse = !reverse;
        Call("oncomplete");
    }

    // Fixes the start and end values when the first leg starts (after its delay), as iTween does.
    void Begin()
    {
        begun = true;
        if (kind != Kind.Value)
            foreach (var o in GetComponents<iTween>())   // a newer tween of the same sort replaces a running one
                if (o != this && o.begun && !o.done && Family(o.kind) == Family(kind)) o.Kill();
        bool rel = kind == Kind.MoveBy || kind == Kind.MoveAdd || kind == Kind.RotateBy;
        if (kind == Kind.Value)
        {
            from = Arr(args["from"]);
            to = Arr(args["to"]);
        }
        else
        {
            float[] now = Read();
            from = rel ? new float[3] : now;
            to = (float[])from.Clone();
            object full = args[rel ? "amount" : kind == Kind.Move ? "position" : kind == Kind.Scale ? "scale" : kind == Kind.Color ? "color" : "rotation"];
            if (full != null) to = Arr(full);
            for (int i = 0; i < 3; i++)
                if (args["xyz"[i].ToString()] != null) to[i] = F(args["xyz"[i].ToString()]);
            for (int i = 0; i < 3; i++)
            {
                if (kind == Kind.RotateBy) to[i] *= 360f;   // RotateBy amounts are in full turns
                if (kind == Kind.Rotate) to[i] = from[i] + ((to[i] - from[i]) % 360f + 540f) % 360f - 180f;   // the short way round
            }
        }
        last = new float[to.Length];
        if (args["speed"] != null)
        {
            float d = 0;
            for (int i = 0; i < to.Length; i++) d += (to[i] - from[i]) * (to[i] - from[i]);
            time = MathF.Sqrt(d) / F(args["speed"]);
        }
    }

    static int Family(Kind k) => k == Kind.MoveBy || k == Kind.MoveAdd ? (int)Kind.Move : k == Kind.RotateBy ? (int)Kind.Rotate : (int)k;

    float[] Read()
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move: return Arr(local ? t.localPosition : t.position);
            case Kind.MoveBy: case Kind.MoveAdd: return Arr(t.position);
            case Kind.Scale: return Arr(t.localScale);
            case Kind.Rotate: return Arr(local ? t.localEulerAngles : t.eulerAngles);
            case Kind.RotateBy: return Arr(t.localEulerAngles);
            default:
                var image = GetComponent<Image>();
                return Arr(image != null ? image.color : Color.white);
        }
    }

    void Apply(float[] v)
    {
        if (kind == Kind.Value) return;
        if (kind == Kind.MoveBy || kind == Kind.MoveAdd || kind == Kind.RotateBy)
        {   // relative tweens add the change since the last frame, so they mix with other movers
            float[] now = Read();
            for (int i = 0; i < 3; i++) { now[i] += v[i] - last[i]; last[i] = v[i]; }
            v = now;
        }
        var vec = new Vector3(v[0], v[1], v[2]);
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move: if (local) t.localPosition = vec; else t.position = vec; break;
            case Kind.MoveBy: case Kind.MoveAdd: t.position = vec; break;
            case Kind.Scale: t.localScale = vec; break;
            case Kind.Rotate: if (local) t.localEulerAngles = vec; else t.eulerAngles = vec; break;
            case Kind.RotateBy: t.localEulerAngles = vec; break;
            // Colour tweens here read and write only a UI Image on the object, starting from white
            // when it has none. iTween's ColorTo instead colours renderer materials, lights and
            // the older GUI components.
            case Kind.Color:
                var image = GetComponent<Image>();
                if (image != null) image.color = new Color(v[0], v[1], v[2], v[3]);
                break;
        }
    }

    // Calls "<name>" by SendMessage on "<name>target" (default: this object) with "<name>params" or the value.
    void Call(string name, object value = null)
    {
        if (!(args[name] is string method)) return;
        var target = args[name + "target"] as GameObject;
        if (target == null) target = gameObject;
        target.SendMessage(method, value ?? args[name + "params"]);
    }

    static float F(object o) => Convert.ToSingle(o);

    static float[] Arr(object o) => o switch
    {
        Vector3 v => new[] { v.x, v.y, v.z },
        Vector2 v => new[] { v.x, v.y },
        Color c => new[] { c.r, c.g, c.b, c.a },
        _ => new[] { F(o) },
    };

    static float Ease(EaseType e, float s, float end, float v)
    {
        float c = end - s;
        if (v >= 1f) return end;
        if (v <= 0f) return s;
        const float b = 1.70158f, w = 2 * MathF.PI / 0.3f;
        switch (e)
        {
            case EaseType.linear: return s + c * v;
            case EaseType.easeOutBack: v -= 1; return s + c * (v * v * ((b + 1) * v + b) + 1);
            case EaseType.easeInBack: return s + c * v * v * ((b + 1) * v - b);
            case EaseType.easeInOutCubic: v *= 2; if (v < 1) return s + c / 2 * v * v * v; v -= 2; return s + c / 2 * (v * v * v + 2);
            case EaseType.easeInOutSine: return s - c / 2 * (MathF.Cos(MathF.PI * v) - 1);
            case EaseType.easeOutSine: return s + c * MathF.Sin(v * MathF.PI / 2);
            case EaseType.easeOutElastic: return end + c * MathF.Pow(2, -10 * v) * MathF.Sin((v - 0.075f) * w);
            case EaseType.easeInElastic: v -= 1; return s - c * MathF.Pow(2, 10 * v) * MathF.Sin((v - 0.075f) * w);
            default: return s + c * (1 - MathF.Pow(2, -10 * v));   // easeOutExpo
        }
    }
}
