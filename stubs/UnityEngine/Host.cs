// Stand-in for the Unity engine's player loop and editor: the host API that the example and the tests drive
// (scene builders, frames, a person's input, what is drawn and printed). Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace UnityEngine
{
    /// <summary>
    /// Runs a frame loop for tests. Load runs a scene builder that was registered by name, then
    /// calls Awake over the scene. Step advances time, passes queued touches and keys to Input, and
    /// calls Start, Update, component updates, due invokes, coroutines and OnGUI on live scripts.
    /// It then carries out due destroys and finished async loads. Click, Type and Slide values are
    /// kept until the next OnGUI pass and cleared after it. Clone copies a tree and points its
    /// references at the copies before Awake runs.
    /// </summary>
    public class Control
    {
        public string kind, style, text;
        public Rect rect;
        public override string ToString() { return kind + " " + style + " \"" + text + "\" " + rect; }
    }

    public static class Host
    {
        internal static double now;
        internal static long frame;
        internal static bool makingPrefab, building;
        internal static string sceneName = string.Empty;
        static List<GameObject> scene = new List<GameObject>();
        static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static List<AsyncOperation> loads = new List<AsyncOperation>();
        static Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<Touch> pendingTouches = new List<Touch>();
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();

        internal static List<Control> drawing = new List<Control>();
        internal static string clickName, typed;
        internal static int clickIndex, clickSeen;
        internal static float? slid;

        /// <summary>Every line printed: scene loads, logs, errors, opened addresses, ads, store answers.</summary>
        public static List<string> log = new List<string>();
        public static Action<string> output = Console.WriteLine;
        /// <summary>The controls drawn in the last frame.</summary>
        public static List<Control> controls = new List<Control>();
        /// <summary>Packages installed on the plain Android device (none unless added).</summary>
        public static List<string> installedPackages = new List<string>();

        public static void Print(string line)
        {
            log.Add(line);
            if (output != null) output(line);
        }

        internal static void Error(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string at = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
            Print("error: " + e.GetType().Name + ": " + e.Message + " " + at);
        }

        public static void Reset()
        {
            scene.Clear(); destroys.Clear(); builders.Clear(); loads.Clear(); resources.Clear();
            pendingTouches.Clear(); pendingKeys.Clear(); lastTouch.Clear(); log.Clear(); controls.Clear(); installedPackages.Clear();
            now = 0; frame = 0; sceneName = string.Empty; building = makingPrefab = false;
            clickName = typed = null; slid = null;
            Time.time = Time.deltaTime = Time.timeSinceLevelLoad = 0;
            Input.touchList = new Touch[0]; Input.keys = new HashSet<KeyCode>();
            PlayerPrefs.prefs.Clear();
            QualitySettings.level = 0;
            AudioListener.volume = 1;
            Random.rng = new System.Random(0);
            NetworkServer.active = NetworkClient.active = false;
            NetworkManager.singleton = null;
            NetworkManager.networkSceneName = string.Empty;
            NetworkMatch.list.Clear();
            UnityEngine.Purchasing.Store.paysForTests = false;
        }

        public static void Register(string sceneName, Action builder) { builders[sceneName] = builder; }

        /// <summary>Loads a scene at once, as opening it in the editor.</summary>
        public static void Load(string name)
        {
            Action builder;
            if (!builders.TryGetValue(name, out builder))
            {
                Print("error: no scene named " + name);
                return;
            }
            foreach (GameObject go in scene.ToArray())
                if (go.transform.parent == null && !go.kept) DestroyNow(go);
            sceneName = name;
            Time.timeSinceLevelLoad = 0;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (GameObject go in scene.ToArray()) AwakeTree(go);
            Print("scene loaded: " + name);
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            AsyncOperation op = new AsyncOperation(name);
            loads.Add(op);
            return op;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step(float dt = 1f / 30)
        {
            frame++;
            now += dt;
            Time.time = (float)now;
            Time.deltaTime = dt;
            Time.timeSinceLevelLoad += dt;
            Input.touchList = pendingTouches.ToArray();
            Input.keys = new HashSet<KeyCode>(pendingKeys);
            pendingTouches.Clear();
            pendingKeys.Clear();

            // The only script messages this loop sends are Start, Update and OnGUI, with OnGUI
            // once per frame. There is no FixedUpdate, LateUpdate or OnEnable, and no separate
            // layout and repaint passes of OnGUI, unlike Unity.
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && b.enabled && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && b.enabled && b.started) Call(b, "Update");
            foreach (GameObject go in scene.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (go.activeInHierarchy && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)) c.EngineUpdate();
            foreach (AsyncOperation op in loads)
                if (op.progress < 0.9f) op.progress = Math.Min(op.progress + 0.3f, 0.9f);

            foreach (MonoBehaviour b in Behaviours())
                foreach (Invocation i in b.invokes.ToArray())
                    if (Live(b) && i.due <= now + 1e-6 && b.invokes.Contains(i))
                    {
                        if (i.repeat < 0) b.invokes.Remove(i);
                        else i.due += Math.Max(i.repeat, dt);
                        if (!Call(b, i.method)) Print("error: Trying to Invoke method: " + b.GetType().Name + "." + i.method + " couldn't be called.");
                    }
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine c in b.routines.ToArray())
                    if (Live(b) && c.Due) c.Advance();
                b.routines.RemoveAll(c => c.done);
            }

            drawing = new List<Control>();
            clickSeen = 0;
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && b.enabled && b.started)
                {
                    GUI.color = Color.white;
                    GUI.skin = null;
                    GUILayout.Reset();
                    Call(b, "OnGUI");
                }
            controls = drawing;
            clickName = typed = null;
            slid = null;

            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
                if (d.Value <= now + 1e-6) { destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
            foreach (AsyncOperation op in loads.ToArray())
                if (op.progress == 0.9f && op.allowSceneActivation)
                {
                    loads.Remove(op);
                    Load(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                    if (op.completed != null) op.completed();
                    break;
                }
            Input.touchList = new Touch[0];
            Input.keys = new HashSet<KeyCode>();
        }

        /// <summary>Runs frames of 1/30 s for that much game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 30); i++) Step();
        }

        /// <summary>Queues a click on the control with that style or text ("NAME#2": the second such) for the next frame.</summary>
        public static void Click(string name)
        {
            ParseName(name, out clickName, out clickIndex);
        }

        /// <summary>Whether a button with that style or text was drawn in the last frame.</summary>
        public static bool OnScreen(string name)
        {
            string n;
            int k;
            ParseName(name, out n, out k);
            return controls.FindAll(c => c.kind.EndsWith("Button") && (c.style == n || c.text == n)).Count >= k;
        }

        static void ParseName(string name, out string n, out int k)
        {
            int hash = name.LastIndexOf('#');
            k = 1;
            n = name;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) n = name.Substring(0, hash);
            else k = 1;
        }

        public static void Type(string text) { typed = text; }
        public static void Slide(float value) { slid = value; }
        public static void Key(KeyCode key) { pendingKeys.Add(key); }

        public static void Touch(float x, float y, TouchPhase phase, int finger = 0)
        {
            Vector2 p = new Vector2(x, y);
            Vector2 last;
            if (!lastTouch.TryGetValue(finger, out last)) last = p;
            pendingTouches.Add(new Touch { fingerId = finger, position = p, deltaPosition = p - last, phase = phase });
            lastTouch[finger] = p;
        }

        /// <summary>A prefab: kept out of the scene until instantiated. Children parented to it become part of it.</summary>
        public static GameObject Prefab(string name)
        {
            makingPrefab = true;
            try { return new GameObject(name); }
            finally { makingPrefab = false; }
        }

        public static GameObject Find(string name)
        {
            // Falls back to an inactive object with that name, which Unity's GameObject.Find never
            // returns.
            return scene.Find(g => g.name == name && g.activeInHierarchy) ?? scene.Find(g => g.name == name);
        }

        /// <summary>As an animation clip's event: while the bool holds, sends the function to the animator's GameObject every so many seconds.</summary>
        public static void SendWhile(Animator animator, string boolParameter, string function, float every)
        {
            animator.events.Add(new Animator.ClipEvent { parameter = boolParameter, function = function, every = every });
        }

        /// <summary>Sends a message (as the engine's physics or SendMessage do) to every script on the GameObject.</summary>
        public static void Send(GameObject go, string method, object value = null)
        {
            // A script without the method is passed over silently, whereas Unity's SendMessage by
            // default logs an error when nothing receives the message.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, method, value);
        }

        internal static GameObject Resource(string name)
        {
            GameObject g;
            if (!resources.TryGetValue(name, out g)) resources[name] = g = Prefab(name);
            return g;
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.go.activeInHierarchy; }

        internal static List<GameObject> SceneObjects() { return new List<GameObject>(scene); }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in scene.ToArray())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
            return all;
        }

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            return methods[key] = found;
        }

        internal static bool Call(MonoBehaviour b, string name, object value = null)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { value } : null);
                if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
            }
            catch (Exception e) { Error(e); }
            return true;
        }

        internal static void Register(GameObject go) { if (!go.prefab) scene.Add(go); }

        internal static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            scene.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, double>(obj, now + t)); }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (obj.destroyed) return;
            if (ReferenceEquals(go, null))
            {
                Component c = (Component)obj;
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            scene.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) DestroyTree(child.gameObject);
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> made = new List<Component>();
            GameObject root = CloneTree(original, null, map, made);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            // Only fields that hold an Object directly, or arrays of them, are pointed at the
            // copies. References kept in a List still point into the original tree, whereas
            // Unity's Instantiate also remaps serialized lists.
            foreach (Component c in made) Remap(c, map);
            if (beforeAwake != null) beforeAwake(root);
            AwakeTree(root);
            return root;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            bool wasMakingPrefab = makingPrefab;
            makingPrefab = false;
            GameObject copy = new GameObject(source.name);
            makingPrefab = wasMakingPrefab;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeFlag = source.activeFlag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null) copy.transform.SetParentRaw(parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component k = (Component)c.CloneRaw();
                k.OnCloned();
                copy.Attach(k);
                map[c] = k;
                made.Add(k);
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map, made);
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    Object mapped;
                    if (v is Object && map.TryGetValue((Object)v, out mapped)) f.SetValue(c, mapped);
                    else if (v is Array)
                    {
                        Array copy = (Array)((Array)v).Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object && map.TryGetValue((Object)copy.GetValue(i), out mapped)) copy.SetValue(mapped, i);
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
