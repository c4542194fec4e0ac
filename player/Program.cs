// The player: does Unity's part for the game's scripts. It sets the Application folders, creates the first scene's
// ApplicationMgr object, runs frames at a fixed step, prints the log and reads typed commands, one a line:
//   frames N | call Type.Method [args] | tap X Y | tap NAME | key NAME | show | pause | resume | quit
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        string root = FindRoot();
        string persistent = Path.Combine(root, "player", "data"), updateAddress = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") persistent = Path.GetFullPath(args[++i]);
            else if (args[i] == "--update-url") updateAddress = args[++i];
        }
        Start(root, persistent, updateAddress);
        Console.WriteLine("> ready: frames N | call Type.Method [args] | tap X Y | tap NAME | key NAME | show | pause | resume | quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line)) break;
        }
        return 0;
    }

    /// <summary>The folder that holds src/ (the project's root).</summary>
    public static string FindRoot()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return d.FullName;
        return Directory.GetCurrentDirectory();
    }

    /// <summary>Sets the folders and the update address (by default a folder of this machine), creates the
    /// ApplicationMgr object, loads the first scene and runs one frame.</summary>
    public static void Start(string root, string persistentDataPath, string updateAddress = null)
    {
        Directory.CreateDirectory(persistentDataPath);
        string assets = Path.Combine(root, "src", "Assets");
        Application.SetPaths(assets, Path.Combine(assets, "StreamingAssets"), persistentDataPath);
        PlayerPrefs.SetString("UpdateAddress", updateAddress ?? new Uri(Path.Combine(persistentDataPath, "update-server")).AbsoluteUri);
        var appType = GameType("ApplicationMgr");
        new GameObject("ApplicationMgr").AddComponent(appType);
        UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
        Frames(1);
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(FrameTime); }

    public static Type GameType(string name) =>
        new[] { System.Reflection.Assembly.Load("Game") }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Stubs"))
            .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name || t.FullName == name)
        ?? throw new ArgumentException("no type " + name);

    /// <summary>Runs one command; false when the player should stop.</summary>
    public static bool Run(string line)
    {
        var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        try
        {
            switch (parts[0])
            {
                case "frames": Frames(parts.Length > 1 ? int.Parse(parts[1]) : 1); break;
                case "call": Console.WriteLine("> " + Call(parts[1], parts.Skip(2).ToArray())); break;
                case "tap": if (parts.Length == 2) TapUI(parts[1]); else Input.SimulateTap(new Vector2(float.Parse(parts[1]), float.Parse(parts[2]))); Frames(2); break;
                case "key": Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); Frames(1); break;
                case "show": Console.Write(Show()); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit": Engine.Quit(); return false;
                default: Console.WriteLine("> unknown command: " + parts[0]); break;
            }
        }
        catch (Exception e) { Console.WriteLine("> error: " + (e.InnerException ?? e).Message); }
        return !Application.quitRequested;
    }

    /// <summary>Calls a public method on the active instance of a type (or a static one), as a wired button does.</summary>
    public static object Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        var type = GameType(target.Substring(0, dot));
        string name = target.Substring(dot + 1);
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException($"no method {name}({args.Length} args) on {type.Name}");
        object instance = null;
        if (!method.IsStatic)
            instance = Engine.FindActive(type) ?? throw new ArgumentException("no active " + type.Name);
        var ps = method.GetParameters();
        var values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            var pt = ps[i].ParameterType;
            values[i] = pt.IsEnum ? Enum.Parse(pt, args[i], true) : Convert.ChangeType(args[i], pt, System.Globalization.CultureInfo.InvariantCulture);
        }
        var result = method.Invoke(instance, values);
        return method.ReturnType == typeof(void) ? "ok" : result ?? "null";
    }

    /// <summary>A pointer click on the active UI element of that name (the topmost one), as the event system sends it;
    /// a name with '/' is the end of the element's hierarchy path, e.g. City_105/Icon/Button.</summary>
    public static void TapUI(string name)
    {
        var target = Engine.AllObjects().LastOrDefault(g => (name.Contains('/') ? ("/" + PathOf(g.transform)).EndsWith("/" + name) : g.name == name) && g.activeInHierarchy && g.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>().Length > 0)
            ?? throw new ArgumentException("no active UI element " + name);
        foreach (var h in target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
            h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    static bool InPanel(Transform t, Type panel) => t != null && (t.GetComponent(panel) != null || InPanel(t.parent, panel));
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The active panels and the text each shows, the globe's lines and world texts, then the selected UI element.</summary>
    public static string Show()
    {
        var panelBase = GameType("UIPanelBase");
        var sb = new System.Text.StringBuilder();
        var live = Engine.AllObjects().Where(g => g.activeInHierarchy).ToList();
        foreach (var panel in live.SelectMany(g => g.GetComponents(panelBase)))
        {
            sb.AppendLine($"[{panel.GetType().Name}]");
            foreach (var text in panel.GetComponentsInChildren<UnityEngine.UI.Text>())
                if (!string.IsNullOrEmpty(text.text)) sb.AppendLine($"  {text.name}: {text.text}");
        }
        // What the globe draws: its lit lines, and the texts on world-space canvases (a city's floating damage number).
        foreach (var line in live.SelectMany(g => g.GetComponents<LineRenderer>()).Where(l => l.enabled && l.positionCount > 1))
            sb.AppendLine($"[line] {line.name}: {line.GetPosition(0)} to {line.GetPosition(line.positionCount - 1)}");
        foreach (var text in live.SelectMany(g => g.GetComponents<UnityEngine.UI.Text>()).Where(t => !string.IsNullOrEmpty(t.text) && !InPanel(t.transform, panelBase)))
            sb.AppendLine($"[world] {PathOf(text.transform)}: {text.text}");
        var selected = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
        if (selected != null) sb.AppendLine("selected: " + selected.name);
        return sb.ToString();
    }
}
