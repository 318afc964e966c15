// Stand-in for the Unity engine's services and plain components: Input, Screen, Time, Debug, PlayerPrefs (in memory),
// QualitySettings, Application, Resources (blank placeholders), Ping (sends nothing), audio, particles, cameras,
// renderers, text meshes, the Animator (parameters and clip events) and the Android device (no packages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None, Space, Return, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and assignable, unlike Unity, where these are read-only and come
        /// from the display.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print("log: " + message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held only in memory and lost when the process ends, unlike Unity, which saves them to
        /// persistent storage.
        /// </summary>
        internal static Dictionary<string, object> prefs = new Dictionary<string, object>();
        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
    }

    public static class QualitySettings
    {
        internal static int level;
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// Only stores the index and ignores applyExpensiveChanges, whereas Unity switches its
        /// rendering settings to the chosen level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Host.Print("open URL: " + url); }
        /// <summary>
        /// Prints a line and keeps running, unlike Unity, where Quit ends the player.
        /// </summary>
        public static void Quit() { Host.Print("application quit"); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.Resource(path); }
    }

    public class Ping
    {
        /// <summary>
        /// Sends nothing: the ping is done at once with a time of 0, whereas Unity's Ping completes
        /// only when a reply arrives.
        /// </summary>
        public Ping(string address) { }
        public bool isDone { get { return true; } }
        public int time { get { return 0; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress;
        public bool allowSceneActivation = true;
        public bool isDone;
        internal string scene;
        internal Action completed;
        internal AsyncOperation(string scene) { this.scene = scene; }
    }

    public class Texture : Object { }
    public class AudioClip : Object { }
    public class Camera : Behaviour { }
    public class Renderer : Behaviour { }
    public class TextMesh : Component { public string text; }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged, whereas Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        class Particle
        {
            public Vector3 position, velocity;
            public float age;
        }

        public float startSpeed = 5, startLifetime = 5;
        public bool loop = true, playOnAwake = true;
        public bool isPlaying;
        bool awoken;
        List<Particle> particles = new List<Particle>();

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        internal override void OnCloned()
        {
            awoken = false;
            particles = new List<Particle>();
        }

        // plays on awake; while playing emits a particle a frame along its forward (one only when it does not loop);
        // a particle ends at the first collider of another root it touches, which the system's object is told of
        internal override void EngineUpdate()
        {
            if (!awoken)
            {
                awoken = true;
                if (playOnAwake) Play();
            }
            if (isPlaying)
            {
                particles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed });
                if (!loop) isPlaying = false;
            }
            foreach (Particle p in particles.ToArray())
            {
                Vector3 to = p.position + p.velocity * Time.deltaTime;
                Collider hit = Physics.Touching(p.position, to, transform.root);
                p.position = to;
                p.age += Time.deltaTime;
                if (hit || p.age >= startLifetime) particles.Remove(p);
                if (hit) Host.Send(gameObject, "OnParticleCollision", hit.gameObject);
            }
        }
    }

    public class Animator : Behaviour
    {
        internal class ClipEvent
        {
            public string parameter, function;
            public float every, timer;
        }

        internal List<ClipEvent> events = new List<ClipEvent>();
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public bool GetBool(string name) { float v; return parameters.TryGetValue(name, out v) && v != 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }

        internal override void OnCloned()
        {
            events = events.ConvertAll(e => new ClipEvent { parameter = e.parameter, function = e.function, every = e.every });
            parameters = new Dictionary<string, float>(parameters);
        }

        internal override void EngineUpdate()
        {
            foreach (ClipEvent e in events.ToArray())
            {
                if (!GetBool(e.parameter)) { e.timer = 0; continue; }
                e.timer += Time.deltaTime;
                if (e.timer < e.every - 1e-4f) continue;
                e.timer = 0;
                Host.Send(gameObject, e.function);
            }
        }
    }

    public class AndroidJavaObject
    {
        object value;
        internal AndroidJavaObject(object value) { this.value = value; }

        public T Call<T>(string methodName, params object[] args)
        {
            List<string> packages = value as List<string>;
            switch (methodName)
            {
                case "getPackageManager": return (T)(object)new AndroidJavaObject("packageManager");
                case "getInstalledPackages": return (T)(object)new AndroidJavaObject(new List<string>(Host.installedPackages));
                case "size": return (T)(object)packages.Count;
                case "get": return (T)(object)new AndroidJavaObject(packages[(int)args[0]]);
            }
            throw new InvalidOperationException("no Java method " + methodName + " on this device");
        }

        public T Get<T>(string fieldName) { return (T)value; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(fieldName); }
    }
}
