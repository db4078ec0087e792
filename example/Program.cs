// The example's player loop: starts the game on the stand-in engine and plays it with pointer input read from
// standard input, one command a line; what the device shows or plays comes out as the engine's report lines.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const string Usage = @"usage: dotnet run --project example [-- options] < input
options: --data DIR (the app's data folder, kept between runs), --lang LANGUAGE (device language, e.g. French),
         --screen WxH (e.g. 1080x2160), --installer NAME (e.g. com.amazon.venezia), --ads-fail MESSAGE (e.g. ""No fill"")
input (screen pixels, origin bottom left; PATH = Root/child/..., e.g. Canvas/Screen/Play):
  press X Y | press PATH     pointer down there, 1 frame        release          pointer up, 1 frame
  move X Y | move PATH       1 frame per ~15 px, held or not    wait SECONDS     runs the frames
  show [PATH]                one object, or the active tree     dialog yes|no    presses the Android dialog's button
  install PACKAGE            the device has that app installed  pause | resume   the app goes to the background / back
  # ...                      a comment";

    public static int Main(string[] args)
    {
        var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HairSalonExample");
        string lang = null, screen = null, installer = null, adsFail = null;
        for (int i = 0; i < args.Length; i++)
        {
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
            switch (args[i])
            {
                case "--data": data = Next(); break;
                case "--lang": lang = Next(); break;
                case "--screen": screen = Next(); break;
                case "--installer": installer = Next(); break;
                case "--ads-fail": adsFail = Next(); break;
                default: Console.WriteLine(Usage); return 2;
            }
        }
        Host.Reset();
        Application.persistentDataPath = Path.GetFullPath(data);
        if (lang != null) Application.systemLanguage = Enum.Parse<SystemLanguage>(lang, true);
        if (installer != null) Application.installerName = installer;
        if (screen != null) { var wh = screen.Split('x').Select(int.Parse).ToArray(); Screen.SetResolution(wh[0], wh[1], true); }
        GoogleMobileAds.Api.MobileAds.TestFailureMessage = adsFail;
        GameSetup.Register();
        Host.Start(0);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("input: " + e.Message); }
        }
        return 0;
    }

    static void Run(string line)
    {
        var words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "press": Host.Press(Point(arg)); break;
            case "move":
                var to = Point(arg);
                var from = (Vector2)Input.mousePosition;
                Host.Move(to, Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / 15f)));
                break;
            case "release": Host.Release(); break;
            case "wait": Host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "show": Console.Write(arg.Length == 0 ? Tree(GameSetup.Roots(), false) : Describe(Object(arg), arg) + "\n" + Tree(Children(Object(arg)), true, 1)); break;
            case "dialog": (Host.Dialog ?? throw new InvalidOperationException("no dialog")).Press(arg == "yes"); Host.Step(); break;
            case "install": Host.InstalledPackages.Add(arg); break;
            case "pause": Host.Pause(true); Host.Step(); break;
            case "resume": Host.Pause(false); Host.Step(); break;
            default: throw new ArgumentException("unknown command (see --help)");
        }
    }

    static GameObject Object(string path) => GameSetup.Find(path) ?? throw new ArgumentException("no object " + path);

    /// <summary>"X Y" in screen pixels, or the centre of the object at PATH.</summary>
    static Vector2 Point(string arg)
    {
        var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            return new Vector2(x, y);
        var t = Object(arg).transform;
        if (t is RectTransform rt) return rt.TransformPoint(new Vector3(rt.rect.x + rt.rect.width / 2, rt.rect.y + rt.rect.height / 2));
        return t.position;
    }

    static string F(float v) => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);

    /// <summary>One object's state: active, position, size, rotation, scale, then what its components show.</summary>
    static string Describe(GameObject go, string path) => $"{path}: active={go.activeInHierarchy}" + Place(go) + Shows(go, true);
    static string Place(GameObject go)
    {
        var t = go.transform;
        var s = new StringBuilder($" pos=({F(t.position.x)}, {F(t.position.y)})");
        if (t is RectTransform rt) s.Append($" size={F(rt.rect.width)}x{F(rt.rect.height)}");
        if (t.eulerAngles.z != 0) s.Append(" rot=" + F(t.eulerAngles.z));
        if (t.lossyScale != Vector3.one) s.Append($" scale=({F(t.lossyScale.x)}, {F(t.lossyScale.y)})");
        return s.ToString();
    }
    static GameObject[] Children(GameObject go) => Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToArray();

    static string Shows(GameObject go, bool full)
    {
        var s = new StringBuilder();
        var img = go.GetComponent<Image>();
        if (img != null)
        {
            if (img.sprite != null) s.Append(" sprite=" + img.sprite.name);
            if (!img.enabled) s.Append(" (image off)");
            var c = img.color;
            if (full || c != Color.white) s.Append($" color=({F(c.r)}, {F(c.g)}, {F(c.b)}, {F(c.a)})");
            if (full || img.fillAmount != 1) s.Append(" fill=" + F(img.fillAmount));
        }
        var text = go.GetComponent<Text>();
        if (text != null && (full || !string.IsNullOrEmpty(text.text))) s.Append($" text=\"{text.text?.Replace("\n", "\\n")}\"");
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null && (full || toggle.isOn)) s.Append(" isOn=" + toggle.isOn);
        var button = go.GetComponent<Selectable>();
        if (button != null && !button.interactable) s.Append(" (not interactable)");
        return s.ToString();
    }

    /// <summary>Active objects as an indented tree with what they show (and, placed, where they are), child numbers
    /// after '#' where a name repeats.</summary>
    static string Tree(System.Collections.Generic.IEnumerable<GameObject> roots, bool placed, int depth = 0)
    {
        var s = new StringBuilder();
        void Walk(Transform t, int d)
        {
            if (!t.gameObject.activeSelf) return;
            s.Append(new string(' ', d * 2)).Append(t.name);
            if (t.parent != null && Enumerable.Range(0, t.parent.childCount).Count(i => t.parent.GetChild(i).name == t.name) > 1) s.Append(" #" + t.GetSiblingIndex());
            s.Append(placed ? Place(t.gameObject) : "").Append(Shows(t.gameObject, false)).Append('\n');
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), d + 1);
        }
        foreach (var root in roots) Walk(root.transform, depth);
        return s.ToString();
    }
}
