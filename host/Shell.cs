using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the host, one a line:
///   wait S                       run frames for S seconds of game time
///   click Type[#n].Method [args] what a button wired to that public method does
///   set Type[#n].field value     typing into an InputField, moving a Slider, ticking a Toggle, picking a Dropdown item
///   touch Type[#n] down|up|drag [x y]  pointer events on that component
///   screen                       the scene's name, the active texts and widgets, the active tagged objects
/// </summary>
public class Shell
{
    /// <summary>
    /// Resets the player, then loads the scene and runs its first frame (Awake and Start have run
    /// before the player can touch it); any scene but MainMenu first gets MainMenu's Loader object.
    /// </summary>
    public static Shell Start(string scene)
    {
        Runtime.Reset();
        Scenes.Register();
        if (scene != "MainMenu" && GameObject.FindGameObjectWithTag("Loader") == null)
        {
            Runtime.Build(Scenes.LoaderObject);
            GameObject loader = GameObject.FindGameObjectWithTag("Loader");
            // As MainMenu's Start does, the database is set going before a scene uses it.
            Runtime.Run(loader.GetComponent<FirebaseZFHD>().Initialize);
            if (scene == "OnlineRaid" || scene == "OnlineBattle") HandBase(loader);
        }
        Runtime.Run(() => Runtime.LoadScene(scene));
        Runtime.Step();
        return new Shell();
    }

    /// <summary>What OnlineHome hands on to its raid and battle: the signed-in player's base, read from the database.</summary>
    static void HandBase(GameObject loader)
    {
        FirebaseZFHD firebase = loader.GetComponent<FirebaseZFHD>();
        if (Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser == null) return;
        Runtime.Run(firebase.GetZFHDData);
        while (firebase.isWorking) Runtime.Step();
        if (!firebase.haveErrors && firebase.snapshot.Exists)
            loader.GetComponent<Loader>().SetZFHDJSON(JsonUtility.FromJson<OnlineJSON.ZFHDJSON>(firebase.snapshot.GetRawJsonValue()));
    }

    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        if (words[0] == "wait")
            return float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) ? Wait(seconds) : "error: wait takes seconds";
        string output = "";
        Runtime.Run(() =>
        {
            try
            {
                switch (words[0])
                {
                    case "": break;
                    case "click": output = Click(rest); break;
                    case "set": output = Set(rest); break;
                    case "touch": output = Touch(rest); break;
                    case "screen": output = Screen(); break;
                    default: output = "unknown command: " + words[0]; break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
            {
                output = "error: " + e.Message;
            }
        });
        return output;
    }

    /// <summary>Frames until S seconds of game time pass; while time stands still, as many frames as S seconds would take.</summary>
    public string Wait(float seconds)
    {
        float end = Time.time + seconds;
        int frames = Mathf.CeilToInt(seconds / Runtime.FrameStep);
        for (int i = 0; Time.time < end - 1e-4f && (Time.timeScale > 0f || i < frames); i++) Runtime.Step();
        return "";
    }

    static Type FindType(string name)
    {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            if (t != null) return t;
        }
        throw new ArgumentException("no component type " + name);
    }

    /// <summary>"Type" or "Type#n": the n-th live component of that type in the scene, from 0.</summary>
    public static Component Find(string spec)
    {
        string[] parts = spec.Split('#');
        Type t = FindType(parts[0]);
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        List<Component> all = Runtime.SceneObjects().SelectMany(g => g.GetComponents<Component>()).Where(t.IsInstanceOfType).ToList();
        if (n >= all.Count) throw new ArgumentException("no " + spec + " in scene " + Runtime.SceneName);
        return all[n];
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static bool CanPress(Button b) { return b && b.gameObject.activeInHierarchy && b.enabled && b.interactable; }

    public string Click(string spec)
    {
        string[] words = spec.Split(' ', 2);
        int dot = words[0].LastIndexOf('.');
        Component target = Find(words[0].Substring(0, dot));
        string method = words[0].Substring(dot + 1);
        FieldInfo field = target.GetType().GetField(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field != null)
        {
            // A button that the component holds, or the n-th row of a list it holds: pressing it does what its listeners do.
            object held = field.GetValue(target);
            Button button = held as Button ?? (held as GameObject)?.GetComponent<Button>()
                ?? (held is Transform list && words.Length > 1 ? list.GetChild(int.Parse(words[1])).GetComponent<Button>() : null);
            if (button == null) throw new ArgumentException(words[0] + " is not a button");
            if (!CanPress(button)) return "(" + method + " can't be pressed)";
            button.onClick.Invoke();
            return "";
        }
        // A store's callback, not a button: no store exists here, so only a test calls it.
        if (method == "BuyProduct") throw new ArgumentException("BuyProduct is a store's callback, not a button");
        if (Scenes.LeftOut(target, method)) return "(no button for " + method + " in this scene)";
        List<Button> wired = Scenes.WiredTo(target, method, words.Length > 1 ? words[1] : null);
        if (wired.Count > 0 && !wired.Any(CanPress)) return "(the button for " + method + " can't be pressed)";
        string[] given = words.Length > 1 ? words[1].Split(' ') : new string[0];
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(x => x.Name == method).OrderBy(x => Math.Abs(x.GetParameters().Length - given.Length)).FirstOrDefault();
        if (m == null) throw new ArgumentException("no public method " + method + " on " + target.GetType().Name);
        ParameterInfo[] ps = m.GetParameters();
        // One word an argument; the last argument takes the rest of the line.
        if (ps.Length > 0 && given.Length > ps.Length) given = given.Take(ps.Length - 1).Append(string.Join(" ", given.Skip(ps.Length - 1))).ToArray();
        object[] args = ps.Select((p, i) => i < given.Length ? Convert(given[i], p.ParameterType) : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        m.Invoke(target, args);
        return "";
    }

    public string Set(string spec)
    {
        string[] words = spec.Split(' ', 2);
        int dot = words[0].LastIndexOf('.');
        Component owner = Find(words[0].Substring(0, dot));
        string name = words[0].Substring(dot + 1);
        string value = words.Length > 1 ? words[1] : "";
        FieldInfo f = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        object widget = f != null ? f.GetValue(owner) : owner;
        switch (widget)
        {
            case InputField input:
                input.text = value;
                input.onEndEdit.Invoke(input.text);
                break;
            case Slider slider: slider.value = float.Parse(value, CultureInfo.InvariantCulture); break;
            case Toggle toggle: toggle.isOn = (bool)Convert(value, typeof(bool)); break;
            case Dropdown drop:
                int index = drop.options.FindIndex(o => o.text == value);
                drop.value = index >= 0 ? index : int.Parse(value);
                break;
            default: throw new ArgumentException(words[0] + " is not an InputField, Slider, Toggle or Dropdown");
        }
        return "";
    }

    Vector2 lastPointer;

    public string Touch(string spec)
    {
        string[] words = spec.Split(' ');
        Component target = Find(words[0]);
        if (!target.gameObject.activeInHierarchy) return "(" + words[0] + " is hidden)";
        var data = new PointerEventData(EventSystem.current);
        if (words.Length >= 4) data.position = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
        data.delta = data.position - lastPointer;
        lastPointer = data.position;
        UnityEngine.Input.mousePosition = data.position;
        // The event system reaches only enabled behaviours.
        foreach (Component c in target.GetComponents<MonoBehaviour>().Where(b => b.enabled))
        {
            switch (words[1])
            {
                case "down":
                    (c as IPointerDownHandler)?.OnPointerDown(data);
                    Scenes.Message(c, "OnMouseDown");
                    break;
                case "up":
                    (c as IPointerUpHandler)?.OnPointerUp(data);
                    Scenes.Message(c, "OnMouseUp");
                    break;
                case "drag":
                    (c as IDragHandler)?.OnDrag(data);
                    Scenes.Message(c, "OnMouseDrag");
                    break;
                default: throw new ArgumentException("touch takes down, up or drag");
            }
        }
        return "";
    }

    /// <summary>What a person would see: the scene, the active widgets as `name: value`, the tagged objects.</summary>
    public string Screen()
    {
        var sb = new StringBuilder("scene: " + Runtime.SceneName + "\n");
        List<GameObject> shown = Runtime.SceneObjects().Where(g => g.activeInHierarchy).ToList();
        foreach (GameObject g in shown)
            foreach (Component c in g.GetComponents<Behaviour>().Where(b => b.enabled))
            {
                string value = c switch
                {
                    // A dropdown's caption is shown as the dropdown's value.
                    Text t when t.transform.parent == null || t.transform.parent.GetComponent<Dropdown>() == null => t.text,
                    InputField i => i.text,
                    Slider s => s.value.ToString(CultureInfo.InvariantCulture),
                    Toggle t => t.isOn ? "on" : "off",
                    Dropdown d => d.options.Count > d.value ? d.options[d.value].text : "",
                    _ => null,
                };
                if (value != null) sb.Append(g.name).Append(": ").Append(value).Append('\n');
            }
        foreach (GameObject g in shown.Where(g => g.tag != "Untagged"))
            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2:F2}, {3:F2})\n", g.tag, g.name, g.transform.position.x, g.transform.position.y));
        return sb.ToString().TrimEnd('\n');
    }
}
