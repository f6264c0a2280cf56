using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for keyboard, mouse and screen: reads one action a line from standard input and prints
/// what `show` asks for. Objects are named by name or path, same-named siblings by [index].
/// </summary>
public static class Device
{
    public static void Run()
    {
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try
            {
                // Only argument, format and index errors are printed before the next line is read;
                // any other exception leaves Run.
                Execute(line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Out.WriteLine("device: " + e.Message);
            }
        }
        // When input ends without a quit, the game is told to quit, so the run ends with the
        // script.
        if (!Engine.QuitRequested) Application.Quit();
    }

    public static void Execute(string line)
    {
        // The line was trimmed and is not empty, so words[0] always exists; a missing argument
        // surfaces as IndexOutOfRangeException.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string Rest(int from) => string.Join(" ", words.Skip(from));
        // A missing count means one: "frames" runs one frame and "frames 30" runs thirty.
        int Count(int index) => words.Length > index ? int.Parse(words[index]) : 1;
        switch (words[0])
        {
            case "frames":
                Frames(Count(1));
                break;
            case "key":
                var key = Key(words[1]);
                Input.SetKey(key, true);
                Frames(Count(2));
                // After the counted frames the key is released and one more frame runs so the
                // release is seen: "key T 3" takes four frames.
                Input.SetKey(key, false);
                Frames(1);
                break;
            case "keydown":
            case "keyup":
                // keydown and keyup run no frame; the change shows with the next command that runs
                // frames.
                Input.SetKey(Key(words[1]), words[0] == "keydown");
                break;
            case "pointer":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                Frames(1);
                break;
            case "point":
                // The world point is projected through the camera tagged MainCamera, and only its
                // screen x and y are kept.
                var screen = Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                Input.mousePosition = new Vector3(screen.x, screen.y, 0);
                Frames(1);
                break;
            case "pointui":
                Input.mousePosition = Find(words[1]).transform.position;
                Frames(1);
                break;
            case "press":
            case "release":
                // Any word but "right" means button 0.
                Input.SetMouseButton(Button(words[1]), words[0] == "press");
                Frames(1);
                break;
            case "hold":
                // The count is the third word and the second is ignored, so "hold left 30" runs
                // thirty frames with the buttons left as they are.
                Frames(Count(2));
                break;
            case "scroll":
                Input.mouseScrollDelta = new Vector2(0, Number(words[1]));
                Frames(1);
                break;
            case "click":
                var button = Find(words[1]).GetComponent<UnityEngine.UI.Button>() ?? throw new ArgumentException(words[1] + " is not a button");
                // An inactive or non-interactable button does nothing, as with a real click, but a
                // frame still runs.
                if (button.isActiveAndEnabled && button.interactable) Handle(button.onClick.Invoke);
                Frames(1);
                break;
            case "toggle":
                var toggle = Find(words[1]).GetComponent<Toggle>();
                // Any word but "on" turns the toggle off.
                Handle(() => toggle.isOn = words[2] == "on");
                Frames(1);
                break;
            case "choose":
                var dropdown = Find(words[1]).GetComponent<Dropdown>();
                // Rest rejoins words with single spaces, so runs of spaces in option or typed text
                // are not kept.
                var text = Rest(2);
                int index = dropdown.options.FindIndex(o => o.text == text);
                // Option text wins over an index: "choose LoadDropdown 2" picks an option named
                // "2" if there is one, else the option at index 2.
                index = index >= 0 ? index : int.Parse(text);
                Handle(() => dropdown.value = index);
                Frames(1);
                break;
            case "type":
                var field = Find(words[1]).GetComponent<InputField>();
                Handle(() => field.text = Rest(2));
                Frames(1);
                break;
            case "show":
                // The path is the rest of the line, so names with spaces can be shown.
                Console.Out.WriteLine(Show(Find(Rest(1))));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
    }

    /// <summary>Runs a game handler as the engine does: an exception in it is logged and the game goes on.</summary>
    private static void Handle(Action handler)
    {
        try
        {
            handler();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void Frames(int count)
    {
        // Stops early once quitting is requested.
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses the same under any locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Case-insensitive: "space" and "Space" name the same key.
    /// </summary>
    private static KeyCode Key(string word) => Enum.Parse<KeyCode>(word, true);

    private static int Button(string word) => word == "right" ? 1 : 0;

    /// <summary>Finds an object by name or path, active or not; "Name[2]" is the third of that name.</summary>
    public static GameObject Find(string path)
    {
        GameObject current = null;
        foreach (var part in path.Split('/'))
        {
            int bracket = part.IndexOf('[');
            string name = bracket < 0 ? part : part.Substring(0, bracket);
            // The index is zero-based, so "Button[1]" is the second of that name; an index past
            // the last one throws.
            int index = bracket < 0 ? 0 : int.Parse(part.Substring(bracket + 1).TrimEnd(']'));
            // The first part is matched against all of Engine.Objects, and each later part only
            // against the direct children of the previous match.
            var candidates = current == null
                ? Engine.Objects.Where(g => g.name == name)
                : current.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == name);
            current = candidates.Skip(index).FirstOrDefault() ?? throw new ArgumentException("no object " + path);
        }
        return current;
    }

    public static string Show(GameObject go)
    {
        var path = go.name;
        // Rebuilds the path from the root in the form Find takes, though without [index] for
        // same-named siblings.
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        var text = new StringBuilder(path + " active=" + go.activeInHierarchy + " position=" + go.transform.position + " rotation=" + go.transform.eulerAngles);
        foreach (var c in go.GetComponents())
        {
            // Each component takes the first case it matches, so a BridgeObject or EndLevelObject
            // prints as a LevelObject, and a MeshRenderer prints as a Renderer.
            switch (c)
            {
                case Text label: text.Append(" text=\"" + label.text + "\""); break;
                case InputField field: text.Append(" text=\"" + field.text + "\""); break;
                case Toggle toggle: text.Append(" isOn=" + toggle.isOn); break;
                case Dropdown dropdown:
                    text.Append(" value=" + dropdown.value + " caption=\"" + dropdown.captionText?.text + "\" options=[" + string.Join(", ", dropdown.options.Select(o => o.text)) + "]");
                    break;
                case Camera camera: text.Append(" size=" + camera.orthographicSize.ToString(CultureInfo.InvariantCulture)); break;
                case Renderer renderer: text.Append(" material=" + renderer.sharedMaterial?.name); break;
                case LevelObject levelObject: text.Append(" voxel=" + levelObject.VoxelInfo?.Type + " on=" + levelObject.IsOn); break;
                case CellObject cell: text.Append(" cell=" + cell.VoxelType + " selected=" + cell.IsSelected); break;
            }
        }
        return text.ToString();
    }
}
