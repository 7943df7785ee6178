// Stand-in for the Unity engine (namespace UnityEngine): not Unity itself, only the members the
// scripts call, with the player loop that plays the phone's part (frames, lifecycle, coroutines,
// deferred Destroy, Instantiate of prefab views read from Resources/, taps from typed commands).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp01(float f) { return f < 0f ? 0f : (f > 1f ? 1f : f); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Player.Print("log", message); }
        public static void LogError(object message) { Player.Print("error", message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;
        public static int width { get { return _orientation == ScreenOrientation.Portrait ? 1080 : 1920; } }
        public static int height { get { return _orientation == ScreenOrientation.Portrait ? 1920 : 1080; } }
        public static ScreenOrientation orientation
        {
            get { return _orientation; }
            set { _orientation = value; Player.Print("screen", "orientation " + value); }
        }
    }

    public class AsyncOperation { }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>Setting GAME_SAVE_DIR; by default a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "orepachi");
                return dir;
            }
        }
        public static void OpenURL(string url) { Player.Print("open url", url); }
        public static void LoadLevel(string name)
        {
            Player.Print("error", "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }
        public static void Quit() { Player.Print("app", "quit"); Player.quitRequested = true; }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;
        static string _prefsPath;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (_prefs == null || _prefsPath != FilePath)
                {
                    _prefsPath = FilePath;
                    _prefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _prefs;
            }
        }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Prefs.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static void DeleteAll() { Prefs.Clear(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj, float t = 0f) { Player.ScheduleDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Prefab.Clone((GameObject)original);
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Player.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
    }

    public class ScriptableObject : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool _active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy
        {
            get { return _active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (!asset) Player.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Player.Awaken(c);
            return c;
        }
        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return c as T;
            return null;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _active = value;
            if (!was && activeInHierarchy) Player.Activated(this);
        }
        internal void SetActiveQuiet(bool value) { _active = value; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, true); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true); }
        internal bool SendMessage(string methodName, object value, bool requireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = Player.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                Player.Call(() => m.Invoke(c, args));
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
            return received;
        }

        /// <summary>Active objects only; a name with '/' is a path from an object of its first part.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Player.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.FindChild(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>Setting it moves the object under the new parent (callers then set local position and scale).</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                bool was = gameObject.activeInHierarchy;
                if (_parent != null) _parent.children.Remove(this); else Player.roots.Remove(gameObject);
                _parent = value;
                if (value != null) value.children.Add(this); else if (!gameObject.isAsset) Player.roots.Add(gameObject);
                if (!was && gameObject.activeInHierarchy) Player.Activated(gameObject);
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>Finds a child by name or "a/b" path, inactive ones included.</summary>
        public Transform FindChild(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                bool was = _enabled;
                _enabled = value;
                if (!was && value && awoken && gameObject.activeInHierarchy) Player.CallMessage(this, "OnEnable");
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int lastStep;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Player.FindMethod(GetType(), methodName);
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Player.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Player.coroutines)
                if (c.owner == this && c.methodName == methodName) c.done = true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        float _volume = 1f;
        /// <summary>The speaker: a change of the playing volume is logged by its first decimal.</summary>
        public float volume
        {
            get { return _volume; }
            set
            {
                bool show = isPlaying && Math.Round(value, 1) != Math.Round(_volume, 1);
                _volume = value;
                if (show) Player.Print("speaker", ClipName(clip) + " volume " + value.ToString("F2"));
            }
        }
        static string ClipName(AudioClip c) { return c == null ? "(no clip)" : c.name; }
        public void Play()
        {
            isPlaying = true;
            Player.Print("speaker", "plays " + ClipName(clip) + (loop ? " looped" : "") + " at volume " + _volume.ToString("F2"));
        }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            Player.Print("speaker", "plays " + ClipName(oneShot) + " at volume " + (_volume * volumeScale).ToString("F2"));
        }
        public void Stop()
        {
            if (isPlaying) Player.Print("speaker", "stops " + ClipName(clip));
            isPlaying = false;
        }
    }

    /// <summary>Resources/&lt;path&gt;.txt is a prefab view, .json a ScriptableObject, any other file an AudioClip placeholder.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            Object found;
            if (loaded.TryGetValue(key, out found)) return found;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null) return null;
            if (file.EndsWith(".txt") && type.IsAssignableFrom(typeof(GameObject)))
                found = Prefab.Parse(file, Path.GetFileName(path));
            else if (file.EndsWith(".json") && typeof(ScriptableObject).IsAssignableFrom(type))
                found = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, new JsonSerializerOptions { IncludeFields = true });
            else if (type.IsAssignableFrom(typeof(AudioClip)))
                found = new AudioClip();
            if (found != null) found.name = Path.GetFileName(path);
            loaded[key] = found;
            return found;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>A GET over HttpClient (which takes HTTP_PROXY from the environment).</summary>
    public class WWW : IDisposable
    {
        internal static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool _done;
        string _error;

        public WWW(string url)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage res = await http.GetAsync(url);
                    if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
                catch (Exception e) { _error = e.Message; }
                _done = true;
            });
        }
        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public Texture2D textureNonReadable { get { return new Texture2D { name = "texture" }; } }
        /// <summary>Unity frees the download's native buffers here; the stand-in holds none.</summary>
        public void Dispose() { }
    }
}
