// Stand-in for UnityEngine's services: simulated Time, Debug, PlayerPrefs in a file, Application paths
// on the data folder, Resources, Screen, Input, LayerMask's table, and the empty device parts
// (rendering, animation, particles, audio, camera, light, Android bridge).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get { return Runtime.FrameStep; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { if (value < 0f || value > 100f) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); scale = value; }
        }
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledTime += step;
            deltaTime = step * scale;
            time += deltaTime;
        }
        internal static void Reset() { time = 0; deltaTime = 0; unscaledTime = 0; frameCount = 0; scale = 1f; }
    }

    public static class Debug
    {
        /// <summary>
        /// All four write plain text to the console with no mark of level, unlike Unity, which tags
        /// warnings and errors in its log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e) { Console.WriteLine(e); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        /// <summary>The data folder: GAME_DATA where set, else data/ under the working directory.</summary>
        public static string dataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Same folder as dataPath here; in Unity the persistent path is a separate per-user
        /// folder.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only six languages are recognised and any other culture gives Unknown, where
                // Unity reports the device language from its full list.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "es": return SystemLanguage.Spanish;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// Only prints the link; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
        /// <summary>
        /// Only prints, and the program keeps running, unlike Unity, where Quit closes the player.
        /// </summary>
        public static void Quit() { Console.WriteLine("[quit]"); }
    }

    /// <summary>Kept in prefs.json in the data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.dataPath, "prefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Each setter rewrites the whole file at once; Unity keeps changes in memory until Save or
        /// a normal quit.
        /// </summary>
        static void Put(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        /// <summary>A null default reads as "", as the engine gives it.</summary>
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Runtime.FindAll<T>(true).ToArray(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and settable here; in Unity these are read-only and follow the
        /// window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input
    {
        /// <summary>
        /// Settable here; every key, button, axis and touch query reports nothing pressed, while
        /// Unity reads the real devices.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axis) { return 0f; }
        public static int touchCount { get { return 0; } }
    }

    /// <summary>Layer names and numbers: one table; 12 is EnemyLayer and 16 is RaidLayer.</summary>
    public struct LayerMask
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI",
            [8] = "RoomsLayer", [9] = "DoorLayer", [10] = "SurvLayer", [12] = "EnemyLayer", [16] = "RaidLayer",
        };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static int NameToLayer(string layerName) { foreach (var p in names) if (p.Value == layerName) return p.Key; return -1; }
        public static string LayerToName(int layer) { return names.TryGetValue(layer, out string n) ? n : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps from 0.9 to 1 when isDone is set; in Unity progress climbs from 0 while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
    }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // ---------- empty device parts ----------

    public class Sprite : Object
    {
        /// <summary>
        /// Always a unit rect, and Create ignores its rect and pivot, unlike Unity, where a sprite
        /// keeps the rect it was made with.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, 1, 1); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture?.name ?? "" }; }
    }
    public class Material : Object { public Color color { get; set; } = Color.white; }
    public class Font : Object { }
    public class Texture : Object { public int width { get; protected set; } public int height { get; protected set; } }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>EncodeToPNG gives a valid blank PNG of the texture's size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// ReadPixels and Apply do nothing, so no screen pixels are copied; Unity fills the texture
        /// from the render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() { return Png.Blank(width, height); }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; } = new Material();
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public class LineRenderer : Renderer { }

    /// <summary>Keeps its parameters; plays nothing.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string state) { parameters["state"] = state; }
        public void SetLayerWeight(int layerIndex, float weight) { parameters["layer" + layerIndex] = weight; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int emitted { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Emit(int count) { emitted += count; }
        public void Clear() { }
        /// <summary>
        /// Each read gives a new struct, so a startColor set through it is lost; in Unity the
        /// module passes changes on to the system.
        /// </summary>
        public MainModule main { get { return new MainModule(); } }
        public struct MainModule { public Color startColor { get; set; } }
    }
    public class ParticleSystemRenderer : Renderer { }

    public class AudioClip : Object { public float length { get { return 1f; } } }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera found counts here; Unity gives the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), Vector3.forward); }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Always an orthographic mapping, though Unity also handles perspective cameras: at
            // 1280 by 720 with size 5, w = 5 * 1280 / 720 ≈ 8.89, so screen point (1280, 720)
            // becomes the camera position plus (8.89, 5).
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * w, c.y + (position.y / Screen.height * 2 - 1) * h, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(((position.x - c.x) / w + 1) / 2 * Screen.width, ((position.y - c.y) / h + 1) / 2 * Screen.height, position.z);
        }
    }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }
    public class Light : Behaviour { public float intensity { get; set; } = 1f; public Color color { get; set; } = Color.white; }

    /// <summary>Keeps what is put into it; startActivity prints the intent that would be sent.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public readonly string className;
        public readonly List<string> calls = new List<string>();
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T Call<T>(string method, params object[] args)
        {
            calls.Add(method + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.Describe() : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
            // Calls are only recorded, where Unity calls into Java; a result typed
            // AndroidJavaObject is this same object, any other type gives its default.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }
        public void Call(string method, params object[] args)
        {
            if (method == "startActivity") Console.WriteLine("[android] startActivity " + string.Join(", ", args.OfType<AndroidJavaObject>().Select(a => a.Describe())));
            else Call<object>(method, args);
        }
        public T GetStatic<T>(string field) { return typeof(T) == typeof(string) ? (T)(object)field : typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(field) : default(T); }
        public T CallStatic<T>(string method, params object[] args)
        {
            AndroidJavaObject o = new AndroidJavaObject(className + "." + method);
            o.Call<object>(method, args);
            return (T)(object)o;
        }
        public string Describe() { return className + (calls.Count > 0 ? "[" + string.Join("; ", calls) + "]" : ""); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    internal static class Png
    {
        /// <summary>A valid PNG of the given size, every pixel black.</summary>
        internal static byte[] Blank(int width, int height)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            WriteBE(ihdr, width); WriteBE(ihdr, height);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        static void WriteBE(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, data.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t); s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in t.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(s, (int)~crc);
        }
    }
}
