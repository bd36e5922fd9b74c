// The host's part (what the Unity player does): sets the application paths, builds the scene, runs frames,
// feeds typed input from standard input and prints the screen as text. No game logic lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game without a window. Main sets the paths, builds the scene and then reads one command
/// per line from standard input. Run turns each command into input state or a callback for
/// Engine.Frame. Screen writes the current state as text lines.
/// </summary>
public static class Player
{
    private const string Help =
        "click <name|label> [n] | key <KeyCode> | slider <name> <value> | toggle <name> on|off | dropdown <name> <index|text>\n" +
        "input <name> <text> | gui <label> | clickobj <name> | drag <name> <dx> <dy> | frames <n> | screen | quit";

    public static int Main(string[] args)
    {
        // With the invariant culture, AppendFormat in Screen (for example a slider value) and
        // int.Parse use '.' as the decimal point on any machine locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // Passing false means no byte-order mark is written. Standard output therefore starts with
        // the screen text itself, and the German labels with umlauts print as UTF-8.
        Console.OutputEncoding = new UTF8Encoding(false);
        // The paths come from the folder that holds the assembly, not from the working directory.
        // For example, an assembly in /x gives /x/MarbleRun_Data and
        // /x/MarbleRun_Data/StreamingAssets.
        string exe = Path.GetDirectoryName(Path.GetFullPath(typeof(Player).Assembly.Location));
        Application.dataPath = Path.Combine(exe, "MarbleRun_Data");
        Application.streamingAssetsPath = Path.Combine(Application.dataPath, "StreamingAssets");
        // Exceptions sent to this hook go to standard error, the same as failed commands, so
        // standard output carries only screen dumps.
        Engine.OnException = e => Console.Error.WriteLine("Exception: " + e);

        Scene.Build();
        // Two frames run before any command is read, so the first command meets a scene that has
        // already been through frame updates.
        Frames(2);

        string line;
        // The quit flag is checked before each read, so a quit during a command ends the loop
        // without reading another line.
        while (!Application.quitRequested && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            // Lines are trimmed first, so an empty line or one that starts with '#' after its
            // leading spaces is skipped.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try
            {
                // A failing command, such as an unknown name, a missing argument or a bad number,
                // is reported below, and the loop goes on with the next line.
                Run(line);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception: " + e);
            }
        }
        // As the engine does when the player closes: every object is destroyed (OnDestroy runs).
        foreach (GameObject go in Engine.AllObjects().Where(g => g.transform.parent == null)) UnityEngine.Object.DestroyImmediate(go);
        // The exit code is 0 even when errors were printed.
        return 0;
    }

    /// <summary>
    /// Runs up to n frames and stops early once quit is requested. The events go only to frame 0,
    /// wrapped in Invoke, so Frames(3, act) runs act once and frames 1 and 2 get null. Every frame
    /// clears GUI.drawn, the list that Screen prints as gui lines.
    /// </summary>
    private static void Frames(int n, Action events = null)
    {
        for (int i = 0; i < n && !Application.quitRequested; i++) Engine.Frame(i == 0 && events != null ? () => Invoke(events) : (Action)null, () => GUI.drawn.Clear());
    }

    private static void Run(string line)
    {
        // The line is split only at the first space. p[0] is the command and rest is kept as
        // typed, so names and texts may contain spaces. a holds the words of rest for commands
        // that take several arguments.
        string[] p = line.Split(new[] { ' ' }, 2);
        string rest = p.Length > 1 ? p[1] : string.Empty;
        string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (p[0])
        {
            case "click":
                Button b = Control<Button>(rest);
                // The click is the frame's only event. A button that is not interactable runs no
                // frame at all.
                if (b.interactable) Frames(1, () => b.onClick.Invoke());
                else Console.Error.WriteLine("Button " + b.name + " is not interactable");
                return;
            case "key":
                // Enum.Parse is case-sensitive and throws on an unknown name; Main reports the
                // error.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest);
                // The key is held for exactly one frame and released afterwards.
                Input.Press(key);
                Frames(1);
                Input.Release(key);
                return;
            case "slider":
                Slider slider = Control<Slider>(a[0]);
                // a[1] is parsed inside the event. A missing or bad number is therefore caught and
                // printed by Invoke, and the frame still runs.
                Frames(1, () => slider.value = float.Parse(a[1], CultureInfo.InvariantCulture));
                return;
            case "toggle":
                Toggle toggle = Control<Toggle>(a[0]);
                // Any word other than "on" turns the toggle off.
                Frames(1, () => toggle.isOn = a[1] == "on");
                return;
            case "dropdown":
                Dropdown d = Control<Dropdown>(a[0]);
                // The option is everything after the name. For "dropdown saveDropdown my run",
                // option is "my run".
                string option = rest.Substring(a[0].Length).Trim();
                int index;
                // A number picks by index. Otherwise the option with exactly that text is picked,
                // and no match gives FindIndex's -1. Option text that looks like a number is
                // always read as an index.
                Frames(1, () => d.value = int.TryParse(option, out index) ? index : d.options.FindIndex(o => o.text == option));
                return;
            case "input":
                InputField f = Control<InputField>(a[0]);
                Frames(1, () => f.text = rest.Substring(a[0].Length).Trim());
                return;
            case "gui":
                // The label is placed in GUI.click before one frame runs. The gui lines in Screen
                // list the labels that can be given.
                GUI.click = rest;
                Frames(1);
                return;
            case "clickobj":
                // The pointer goes to the object's screen point, and the left button is held for
                // one frame.
                Input.mousePosition = ScreenPoint(rest);
                Input.Press(KeyCode.Mouse0);
                Frames(1);
                Input.Release(KeyCode.Mouse0);
                return;
            case "drag":
                int n = a.Length;
                // The last two words are dx and dy, and everything before them is the object name.
                // For "drag Part A 20 -10", the drag starts on "Part A" and ends 20 right and 10
                // down in screen units.
                Vector3 start = ScreenPoint(string.Join(" ", a, 0, n - 2));
                Vector3 end = start + new Vector3(float.Parse(a[n - 2], CultureInfo.InvariantCulture), float.Parse(a[n - 1], CultureInfo.InvariantCulture), 0);
                Input.mousePosition = start;
                Input.Press(KeyCode.Mouse0);
                // The button is held for 11 frames. After frame i the pointer moves to i/10 of the
                // way. Frame 10 moves it to the end, and the extra frame below sees it there
                // before the release.
                for (int i = 1; i <= 10; i++)
                {
                    Frames(1);
                    Input.mousePosition = Vector3.Lerp(start, end, i / 10f);
                }
                Frames(1);
                Input.Release(KeyCode.Mouse0);
                return;
            case "frames":
                // int.Parse throws when the argument is not a whole number.
                Frames(int.Parse(rest));
                return;
            case "screen":
                Console.Write(Screen());
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                // Unknown commands print the usage text to standard error.
                Console.Error.WriteLine(Help);
                return;
        }
    }

    /// <summary>
    /// Keeps an exception in a command's event from escaping into Engine.Frame and stopping the
    /// frame.
    /// </summary>
    private static void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
        }
    }

    private static string LabelOf(Component c)
    {
        // A Text on the control's own object does not count as a label. In that case the label is
        // empty, and Control matches only by name.
        Text t = c.GetComponentInChildren<Text>();
        return t != null && t.gameObject != c.gameObject ? t.text : string.Empty;
    }

    /// <summary>A visible control by GameObject name or label; "name 2" picks the second of several.</summary>
    private static T Control<T>(string spec) where T : Component
    {
        // A trailing number is a 1-based pick only when there is more than one word. "abortButton
        // 2" takes the second match, while "2" alone is looked up as a name. A name that ends in a
        // number needs an explicit pick, as in "Kamera 3 1".
        string[] p = spec.Split(' ');
        int n;
        string key = spec;
        int pick = 1;
        if (p.Length > 1 && int.TryParse(p[p.Length - 1], out n))
        {
            pick = n;
            key = spec.Substring(0, spec.LastIndexOf(' '));
        }
        // Only controls under Scene.ui are searched. A control matches by GameObject name or by a
        // non-empty label. Matches are numbered in the order GetComponentsInChildren returns them.
        List<T> found = Scene.ui.gameObject.GetComponentsInChildren<T>()
            .Where(c => c.name == key || (LabelOf(c) == key && LabelOf(c).Length > 0)).ToList();
        if (found.Count < pick) throw new ArgumentException("No visible " + typeof(T).Name + " '" + spec + "'");
        return found[pick - 1];
    }

    private static GameObject Visible(string name)
    {
        // The first match in Engine.AllObjects order wins. Only active objects with a Renderer
        // qualify, so UI elements cannot be aimed at.
        foreach (GameObject go in Engine.AllObjects())
            if (go.name == name && go.activeInHierarchy && go.GetComponent<Renderer>() != null) return go;
        throw new ArgumentException("No visible object '" + name + "'");
    }

    private static Vector3 ScreenPoint(string name)
    {
        GameObject go = Visible(name);
        Collider c = go.GetComponent<Collider>();
        // The centre of the collider bounds is used when there is a collider, otherwise the pivot.
        // Either point is projected through Camera.main.
        return Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position);
    }

    /// <summary>
    /// The "0.##" format rounds to two decimals and drops trailing zeros, so (3, 52.5, 0.333)
    /// prints as (3, 52.5, 0.33).
    /// </summary>
    private static string VectorText(Vector3 v) { return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

    /// <summary>The screen as text: visible controls, message, error panel, IMGUI buttons, camera, 3D objects.</summary>
    public static string Screen()
    {
        StringBuilder s = new StringBuilder("--- screen ---\n");
        foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy))
        {
            // Children of a Selectable are skipped, so a button's label is not listed again as a
            // separate text line. It appears in quotes on the button's own line.
            if (go.transform.parent != null && go.transform.parent.GetComponent<Selectable>() != null) continue;
            string state = go.GetComponent<Selectable>() != null && !go.GetComponent<Selectable>().interactable ? " (disabled)" : string.Empty;
            Image image = go.GetComponent<Image>();
            // The sprite name is added only when it is non-empty, so an unnamed sprite adds no
            // suffix.
            if (image != null && image.sprite != null && image.sprite.name.Length > 0) state += " [" + image.sprite.name + "]";
            // The else-if chain means each object prints one line, and the first kind that matches
            // wins. The order is button, toggle, slider, input, dropdown, non-empty text, image
            // with a sprite, then plain image.
            if (go.GetComponent<Button>() != null) s.AppendFormat("button {0} \"{1}\"{2}\n", go.name, LabelOf(go.GetComponent<Button>()), state);
            else if (go.GetComponent<Toggle>() != null) s.AppendFormat("toggle {0} \"{1}\" {2}\n", go.name, LabelOf(go.GetComponent<Toggle>()), go.GetComponent<Toggle>().isOn ? "on" : "off");
            else if (go.GetComponent<Slider>() != null) s.AppendFormat("slider {0} = {1}\n", go.name, go.GetComponent<Slider>().value);
            else if (go.GetComponent<InputField>() != null) s.AppendFormat("input {0} = \"{1}\"\n", go.name, go.GetComponent<InputField>().text);
            else if (go.GetComponent<Dropdown>() != null)
            {
                Dropdown d = go.GetComponent<Dropdown>();
                s.AppendFormat("dropdown {0} = {1} [{2}]\n", go.name, d.value, string.Join(" | ", d.options.Select(o => o.text).ToArray()));
            }
            else if (go.GetComponent<Text>() != null && go.GetComponent<Text>().text.Length > 0)
            {
                string prefix = go.name == "MessageField" ? "message" : go.name == "ErrorText" ? "error" : "text " + go.name;
                // Newlines are written as \n so each entry stays on one output line.
                s.AppendFormat("{0}: {1}\n", prefix, go.GetComponent<Text>().text.Replace("\n", "\\n"));
            }
            else if (image != null && image.sprite != null) s.AppendFormat("image {0}{1}\n", go.name, state);
            else if (image != null) s.AppendFormat("image {0} color {1}\n", go.name, ColorText(image.color));
        }
        foreach (string label in GUI.drawn) s.AppendFormat("gui \"{0}\"\n", label);
        Camera main = Camera.main;
        if (main != null) s.AppendFormat("camera {0} at {1}\n", main.name, VectorText(main.transform.position));
        // The 3D pass lists active objects with a Renderer that are not under Scene.ui. The ball
        // appears here only while it is active.
        foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<Renderer>() != null && !g.transform.IsChildOf(Scene.ui)))
        {
            s.AppendFormat("object {0} at {1} rot {2} color {3}{4}\n", go.name, VectorText(go.transform.position), VectorText(go.transform.eulerAngles),
                go.GetComponent<Renderer>().sharedMaterial == null ? "-" : ColorText(go.GetComponent<Renderer>().sharedMaterial.color),
                go.GetComponent<cakeslice.Outline>() != null ? " outlined" : string.Empty);
        }
        return s.ToString();
    }

    private static string ColorText(Color c) { return string.Format("({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a); }

    /// <summary>
    /// Walks up through the parents. A transform counts as a child of itself, so the UI root is
    /// excluded too.
    /// </summary>
    private static bool IsChildOf(this Transform t, Transform parent)
    {
        for (; t != null; t = t.parent)
            if (t == parent) return true;
        return false;
    }
}
