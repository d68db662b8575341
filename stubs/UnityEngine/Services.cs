// Stand-in for the Unity engine's services: Time, Debug, Input, Application, Screen, PlayerPrefs,
// Resources, WWW, scenes and assets. The device's answers come from DeviceSettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The device as the game sees it, read from environment variables with working defaults:
    /// GAME_DATA_DIR (saved data), GAME_LOCALE (e.g. en_US, ko_KR), GAME_ONLINE (0 = offline),
    /// GAME_SCREEN (WIDTHxHEIGHT), GAME_VERSION, GAME_VERSION_CODE, GAME_PACKAGE.
    /// </summary>
    public static class DeviceSettings
    {
        static string Env(string name, string fallback) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        public static string dataPath = Env("GAME_DATA_DIR", Path.Combine(Environment.CurrentDirectory, "savedata"));
        public static string locale = Env("GAME_LOCALE", "en_US");
        public static bool online = Env("GAME_ONLINE", "1") != "0";
        public static int screenWidth = int.Parse(Env("GAME_SCREEN", "1080x1920").Split('x')[0]);
        public static int screenHeight = int.Parse(Env("GAME_SCREEN", "1080x1920").Split('x')[1]);
        public static string version = Env("GAME_VERSION", "1.0.0");
        public static int versionCode = int.Parse(Env("GAME_VERSION_CODE", "1"));
        public static string packageName = Env("GAME_PACKAGE", "com.example.zombiedefense");
        public static string region { get { return locale.Contains("_") ? locale.Split('_')[1].ToLowerInvariant() : ""; } }
    }

    public static class Time
    {
        static double now;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)now; } }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { frameCount++; deltaTime = dt * timeScale; now += deltaTime; }
        internal static void Reset() { now = 0; frameCount = 0; deltaTime = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { output("Warning: " + message); }
        public static void LogError(object message) { output("Error: " + message); }
        public static void LogException(Exception e) { output("Exception: " + e); }
    }

    public enum KeyCode { None, Escape }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; }
        /// <summary>Presses a key for the next frame (the host's `key` command).</summary>
        public static void Press(KeyCode key) { down.Add(key); }
        /// <summary>
        /// Unity's GetKeyDown is true only in the frame the key went down. Here a pressed key stays
        /// down until Clear empties the set.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        internal static void Clear() { down.Clear(); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string lastOpenedURL;
        public static string persistentDataPath { get { return DeviceSettings.dataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string version { get { return DeviceSettings.version; } }
        public static int targetFrameRate { get; set; }
        public static NetworkReachability internetReachability
        {
            get { return DeviceSettings.online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        /// <summary>
        /// Unity hands the URL to the system to open; this stub only records it in lastOpenedURL
        /// and logs it.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Unity's Quit closes the player; here it only logs, and the program keeps running.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        public static int width { get { return DeviceSettings.screenWidth; } }
        public static int height { get { return DeviceSettings.screenHeight; } }
        /// <summary>
        /// This stub always gives 440, where Unity reports the device's own DPI.
        /// </summary>
        public static float dpi { get { return 440f; } }
    }

    public static class QualitySettings { public static int vSyncCount { get; set; } }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        /// <summary>
        /// Unity returns -1 for an undefined layer name; this stub adds the new name and returns
        /// its index, so the first new name gets 1.
        /// </summary>
        public static int NameToLayer(string name) { if (!names.Contains(name)) names.Add(name); return names.IndexOf(name); }
    }

    /// <summary>Kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        public static void Reload() { values = null; }
        static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != File)
            {
                loadedFrom = File;
                values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
            }
            return values;
        }
        static void Set(string key, string value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }
        static string Get(string key) { string v; return Values().TryGetValue(key, out v) ? v : null; }

        /// <summary>
        /// This is empty because each Set already writes the whole file; in Unity, Save writes
        /// pending changes to disk.
        /// </summary>
        public static void Save() { }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { float v; return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture
    {
        public byte[] data;
        /// <summary>
        /// Unity decodes PNG or JPG data, sets the size and returns false for data it cannot
        /// decode. Here the bytes are only kept, width and height are left as they were, and any
        /// non-empty array counts as success.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes; return bytes != null && bytes.Length > 0; }
    }
    public class Material : Object { public Color color = Color.white; }
    public class AudioClip : Object { public float length; }
    public class AnimationClip : Object { }

    /// <summary>Loads from the game's Resources folder beside the program; the host registers prefab content.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>Prefab content by path, filled by the host: each builds on a blank root named after the path.</summary>
        public static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// Unity returns null when no asset exists at the path. This stub never does: it gives a
        /// blank texture under Graphics/, a blank clip under Sounds/, and otherwise a GameObject,
        /// empty if no prefab is registered.
        /// </summary>
        public static Object Load(string path)
        {
            Object found;
            if (loaded.TryGetValue(path, out found) && !found.destroyed) return found;
            string file = new[] { ".json", ".txt", ".bytes" }.Select(e => Path.Combine(root, path + e)).FirstOrDefault(System.IO.File.Exists);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (file != null) found = new TextAsset { name = name, text = System.IO.File.ReadAllText(file) };
            else if (path.StartsWith("Graphics/")) found = new Texture2D { name = name };
            else if (path.StartsWith("Sounds/")) found = new AudioClip { name = name };
            else
            {
                GameObject prefab = null;
                bool was = Engine.assetBuild;
                Engine.assetBuild = true;
                try
                {
                    Engine.Build(() =>
                    {
                        prefab = new GameObject(name) { isContent = true };
                        Action<GameObject> build;
                        if (prefabs.TryGetValue(path, out build)) build(prefab);
                    });
                }
                finally { Engine.assetBuild = was; }
                found = prefab;
            }
            loaded[path] = found;
            return found;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        int steps;
        public bool allowSceneActivation = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        // Loading rises to exactly 0.9 and holds there until activation is allowed.
        internal void Step()
        {
            if (progress < 0.9f) { steps++; progress = steps >= 3 ? 0.9f : steps * 0.3f; return; }
            if (!allowSceneActivation) return;
            Engine.loads.Remove(this);
            SceneManagement.SceneManager.Activate(scene);
            progress = 1f;
            isDone = true;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<HttpResponseMessage> request;
        byte[] body;
        string failure;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (!DeviceSettings.online) { failure = "Cannot resolve destination host: the device is offline"; return; }
            try { request = client.GetAsync(url); }
            catch (Exception e) { failure = e.Message; }
        }

        // The download is real; a frame that asks waits for it, so the simulated clock stays repeatable.
        public bool isDone
        {
            // Unity's isDone never blocks; reading it here waits until the download has finished.
            get
            {
                if (body != null || failure != null) return true;
                try
                {
                    HttpResponseMessage response = request.GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
                catch (Exception e) { failure = e.GetBaseException().Message; }
                return true;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(); t.LoadImage(bytes); return t; } }
        public void Dispose() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>Triggers are spheres of this radius around the object.</summary>
        public float radius = 0.5f;
    }

    public class Camera : Behaviour { }
    public class Renderer : Component
    {
        Material[] instances;
        public bool enabled = true;
        /// <summary>The renderer's own copies of its materials, made when first asked for.</summary>
        public Material[] materials { get { return instances ?? (instances = new[] { new Material() }); } set { instances = value; } }
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }
    public class Animator : Behaviour { public float speed = 1f; public string playing; public void Play(string stateName, int layer, float normalizedTime) { playing = stateName; } }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Scene content by name, registered by the host: no scene file can be read here.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string activeScene = "";

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(op);
            return op;
        }

        /// <summary>
        /// Unity loads the scene at the next frame; here the scene is built at once, inside this
        /// call.
        /// </summary>
        public static void LoadScene(string sceneName) { Activate(sceneName); }

        internal static void Activate(string sceneName)
        {
            Action build;
            if (!scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in Engine.SceneObjects().Where(g => g.transform.parent == null && !g.keep).ToList())
                Engine.DestroyNow(go);
            activeScene = sceneName;
            Debug.Log("Scene: " + sceneName);
            Engine.Build(build);
        }
    }
}

namespace UnityEngine
{
    public class AnimationState
    {
        public string name;
        public float speed = 1f, time, length = 1f;
    }

    /// <summary>Keeps which clip plays and at what speed; nothing is animated.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string playing;
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState { name = name };
                return state;
            }
        }
        /// <summary>
        /// Unity returns false when no clip has that name; this stub plays any name and always
        /// returns true.
        /// </summary>
        public bool Play(string name) { playing = name; return true; }
        public void CrossFade(string name, float fadeLength) { playing = name; }
        public void Blend(string name, float targetWeight, float fadeLength) { playing = name; }
        public bool IsPlaying(string name) { return playing == name; }
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing == name) playing = null; }
    }
}
