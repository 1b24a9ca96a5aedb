// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): no renderer,
// physics or sound output, only the members that the game's scripts, the other stand-ins and the start
// call. The class Engine at the end is the start's side (the player loop), not Unity's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661 // == follows Unity; Equals stays by reference
namespace UnityEngine
{
    public class Object
    {
        internal virtual bool destroyed { get { return false; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T FindObjectOfType<T>() where T : Component { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(original.activeSelf);
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                Component cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                MonoBehaviour m = cc as MonoBehaviour;
                if (m != null) m.awoken = m.started = false;
                copy.components.Add(cc);
            }
            // References to the original's own parts point at the copy's.
            foreach (Component cc in copy.components)
                foreach (FieldInfo f in cc.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object v = f.GetValue(cc);
                    int i = original.components.IndexOf(v as Component);
                    if (i >= 0) f.SetValue(cc, copy.components[i]);
                    else if (ReferenceEquals(v, original)) f.SetValue(cc, copy);
                }
            Engine.Wake(copy);
            return copy;
        }

        public static void Destroy(GameObject obj) { Engine.dying.Add(obj); }
        public static void DontDestroyOnLoad(GameObject obj) { obj.kept = true; }
    }

    public class GameObject : Object
    {
        public string name;
        internal List<Component> components = new List<Component>();
        internal bool kept, removed;
        bool active = true;
        internal override bool destroyed { get { return removed; } }

        // prefab: an asset outside the scene, which is never found and gets no messages.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            AddComponent<Transform>();
            if (!prefab) Engine.objects.Add(this);
        }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        /// <summary>
        /// No OnEnable or OnDisable message is sent here, unlike Unity; activating only runs Awake
        /// on scripts that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this);
        }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Engine.Wake(this);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal override bool destroyed { get { return gameObject.removed; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) { Engine.invokes.Add(Tuple.Create(this, methodName, Time.time + time)); }
        public static void print(object message) { Console.WriteLine(message); }

        // Sends a message by name, public or private, when the script has that method.
        internal void Send(string message, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, args.Select(a => a.GetType()).ToArray(), null);
            if (m != null) m.Invoke(this, args);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public class SerializeField : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    // A blank sprite of one world unit.
    public class Sprite
    {
        public Bounds bounds = new Bounds { size = new Vector3(1, 1, 0) };
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color = new Color(1, 1, 1);
        public int sortingOrder;
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait screen, unlike Unity, which reports the device's real size;
        /// Camera.aspect gives 1080 / 1920 = 0.5625.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1;
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

    public static class Application
    {
        /// <summary>
        /// Stored only: frames come at whatever pace the driver calls Engine.Frame, never by this
        /// value.
        /// </summary>
        public static int targetFrameRate = -1;
        public static bool isMobilePlatform;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Read from the LANG environment variable rather than the device's setting: zh_TW
                // or zh_HK gives ChineseTraditional, other zh values Simplified, anything else or
                // unset English.
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK")) return SystemLanguage.ChineseTraditional;
                return lang.StartsWith("zh") ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            // Nothing ends here: this prints, sends OnApplicationQuit to enabled scripts at once
            // and sets the flag the driver's loop checks.
            Console.WriteLine("Application: quit");
            Engine.quitCalled = true;
            Engine.SendAll("OnApplicationQuit");
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool touched;
        internal static KeyCode? key;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode k) { return key == k; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && touched; }
    }

    // Values live in a text file, a key and a value a line; PLAYERPREFS_PATH names it.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string path;

        internal static void Load()
        {
            path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt";
            values = File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { values[key] = value; }
        /// <summary>
        /// Unity also writes PlayerPrefs when the application quits; this stub writes only when
        /// Save is called, so values set without Save are lost.
        /// </summary>
        public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value)); }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name, so machines sharing a name share an id, whereas Unity's
        /// identifier comes from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName.ToLowerInvariant(); } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // The sign-in and leaderboard service: a local user named after the system user.
    public class LocalUser
    {
        public string userName = "";
        public bool authenticated;

        /// <summary>
        /// Always succeeds at once with the system user's name; Unity's social platform may fail or
        /// answer later.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            userName = Environment.UserName;
            authenticated = true;
            callback(true);
        }
    }

    public static class Social
    {
        public static LocalUser localUser = new LocalUser();
        public static List<long> reportedScores = new List<long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // The board id is ignored, and scores are only kept in reportedScores, and only while
            // signed in.
            if (localUser.authenticated) reportedScores.Add(score);
            callback(localUser.authenticated);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
    }

    public class AudioClip
    {
        public string name;
        public float length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: " + clip.name); }
    }

    // The start's side, not Unity's API: the scenes it registers, and the player loop.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static HashSet<GameObject> dying = new HashSet<GameObject>();
        internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static List<Action> scenes = new List<Action>();
        internal static int activeScene, pendingScene = -1;
        static bool loading;
        public static bool quitCalled;

        // Starts the player afresh with one scene, built in code, and loads it.
        public static void Launch(Action buildScene)
        {
            Load(-1);
            dying.Clear();
            invokes.Clear();
            pendingScene = -1;
            scenes = new List<Action> { buildScene };
            Time.time = Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            quitCalled = false;
            PlayerPrefs.Load();
            Load(0);
        }

        // Destroys what is not kept (everything when index is -1), then builds the scene.
        internal static void Load(int index)
        {
            foreach (GameObject g in objects.Where(g => index < 0 || !g.kept).ToList()) Remove(g);
            if (index < 0) return;
            activeScene = index;
            loading = true;
            scenes[index]();
            loading = false;
            foreach (GameObject g in objects.ToList()) Wake(g);
        }

        static void Remove(GameObject g)
        {
            // Unity sends OnDestroy to a destroyed object's scripts; nothing is sent here, and
            // pending Invoke calls on the object are dropped.
            g.removed = true;
            objects.Remove(g);
            invokes.RemoveAll(i => ReferenceEquals(i.Item1.gameObject, g));
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            return objects.ToList().Where(g => g.activeSelf && !dying.Contains(g)).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        internal static void Wake(GameObject g)
        {
            if (loading || !objects.Contains(g) || !g.activeSelf) return;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
                if (!m.awoken && !dying.Contains(g)) { m.awoken = true; m.Send("Awake"); }
        }

        public static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour m in Scripts()) if (m.enabled) m.Send(message, args);
        }

        // One frame of the given real length, with the input of that frame.
        public static void Frame(float seconds, Vector3? touch = null, KeyCode? key = null)
        {
            // Unlike Unity's loop there is no FixedUpdate, LateUpdate or coroutine step: Start for
            // scripts not yet started, Update, due Invoke calls, destruction, then any pending
            // scene load.
            Time.realtimeSinceStartup += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.touched = touch != null;
            if (touch != null) Input.mousePosition = touch.Value;
            Input.key = key;
            foreach (MonoBehaviour m in Scripts()) if (m.enabled && !m.started) { m.started = true; m.Send("Start"); }
            foreach (MonoBehaviour m in Scripts()) if (m.enabled && m.started) m.Send("Update");
            foreach (var i in invokes.Where(i => i.Item3 <= Time.time).OrderBy(i => i.Item3).ToList())
            {
                invokes.Remove(i);
                if (!dying.Contains(i.Item1.gameObject)) i.Item1.Send(i.Item2);
            }
            foreach (GameObject g in dying.ToList()) Remove(g);
            dying.Clear();
            Input.touched = false;
            Input.key = null;
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; Load(s); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public class ButtonClickedEvent
        {
            List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void RemoveAllListeners() { listeners.Clear(); }
            public void Invoke() { foreach (Action a in listeners.ToList()) a(); }
        }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // As in Unity, the scene loads at the end of the frame.
        public static void LoadScene(int index) { Engine.pendingScene = index; }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }
    }
}
