// Part of the stand-in for the Unity engine: the frame loop, levels, messages and coroutines (the host's side).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int frameCount;
        private static bool inFrame;
        private static bool loading;
        internal static List<GameObject> built;     // objects created by the scene build under way, else null
        private static int pendingLevel = -1;
        private static HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        private static List<string> pendingTaps = new List<string>();
        private static List<string> tapsThisFrame = new List<string>();
        internal static List<GuiDraw> guiBuilding;  // the OnGUI draws of the frame under way

        // Set by Application.Quit.
        public static bool quit;

        // Debug.Log, print, "sound: <clip>", "level: <name>", and "error: ..." when a script throws.
        public static event Action<string> Log;

        // The fingers on the screen; they stay until the host changes the list.
        public static List<Touch> touches = new List<Touch>();

        // The GUI draws of the last completed frame's OnGUI.
        public static IReadOnlyList<GuiDraw> GuiDraws { get; private set; } = new GuiDraw[0];

        public static IReadOnlyList<GameObject> Objects => objects.ToArray();

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void ClearScenes()
        {
            scenes.Clear();
        }

        // Clears every object and loads scene index at once.
        public static void Start(int index = 0)
        {
            DestroyAll();
            LoadNow(index, false);
            LoadPending();
        }

        public static void Reset()
        {
            DestroyAll();
            frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            touches.Clear();
            pressedKeys.Clear();
            keysThisFrame.Clear();
            pendingTaps.Clear();
            tapsThisFrame.Clear();
            quit = false;
            GuiDraws = new GuiDraw[0];
            GUI.color = Color.white;
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
            Network.ResetState();
        }

        // One frame of 0.02 s: Start, FixedUpdate, agents, Update, coroutines, OnGUI, then destroys and a level load.
        public static void Frame()
        {
            if (inFrame)
                throw new InvalidOperationException("Engine.Frame called inside a frame");
            DestroyDue();   // what was destroyed between frames (by the host, or in Awake during a load)
            inFrame = true;
            try
            {
                frameCount++;
                Time.time = (float)(frameCount * (double)FrameTime);
                // Time.time and deltaTime here follow a fixed 0.02 s step per frame, not the wall
                // clock as in Unity; FixedUpdate likewise runs exactly once per frame, where Unity
                // may run it zero or several times per rendered frame.
                Time.deltaTime = FrameTime;
                keysThisFrame = pressedKeys;
                pressedKeys = new HashSet<KeyCode>();
                tapsThisFrame = pendingTaps;
                pendingTaps = new List<string>();
                Network.Poll();     // while connected: waits for the wall clock, then handles what arrived

                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.live)
                        EnsureStarted(mb);
                RunPhase("FixedUpdate");
                foreach (AI.NavMeshAgent agent in Components<AI.NavMeshAgent>())
                    if (agent.isActiveAndEnabled)
                        agent.Move(Time.deltaTime);
                RunPhase("Update");
                RunCoroutines();
                guiBuilding = new List<GuiDraw>();
                GUI.color = Color.white;
                // OnGUI is called once per frame here, whereas Unity calls it several times per
                // frame, once for each GUI event such as layout and repaint.
                RunPhase("OnGUI");
                GuiDraws = guiBuilding;
                guiBuilding = null;
                tapsThisFrame.Clear();
            }
            finally
            {
                inFrame = false;
            }

            DestroyDue();
            LoadPending();
        }

        // Frames until that much game time has passed; stops early on Application.Quit.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quit; i++)
                Frame();
        }

        // The first active object with that name, or null.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        // A template for Instantiate: outside the scene (no messages, not found by tag), cleared by a level load
        // unless DontDestroyOnLoad. Its clones are ordinary scene objects.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        // During the next frame's OnGUI, the first GUI.Button with this text returns true.
        public static void TapButton(string text)
        {
            pendingTaps.Add(text);
        }

        // Input.GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key)
        {
            pressedKeys.Add(key);
        }

        // Calls the message on every active, enabled script (the network's messages use it).
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.live)
                    Call(mb, message, args);
        }

        // ---- inside the stand-in ----

        internal static void Write(string line)
        {
            Log?.Invoke(line);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            built?.Add(go);
        }

        internal static bool KeyDown(KeyCode key) => keysThisFrame.Contains(key);

        internal static bool ConsumeTap(string text) => tapsThisFrame.Remove(text);

        internal static IEnumerable<T> Components<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed)
                        found.Add(t);
            return found;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var found = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in Components<MonoBehaviour>())
                if (mb.live)
                    found.Add(mb);
            return found;
        }

        private static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.live)
                    EnsureStarted(mb);
                if (mb.live)
                    Call(mb, message);
            }
        }

        private static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.started)
                return;
            mb.started = true;
            if (Call(mb, "Start") is IEnumerator routine)
                StartCoroutine(mb, routine);
        }

        // Awake when the object is first active, then OnEnable / OnDisable as the script goes live or not.
        internal static void SyncObject(GameObject go)
        {
            if (built != null || go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                    continue;
                if (!mb.awoken && go.activeInHierarchy)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                bool live = mb.awoken && mb.enabled && !mb.destroyed && go.activeInHierarchy;
                if (live != mb.live)
                {
                    mb.live = live;
                    Call(mb, live ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void SyncTree(GameObject go)
        {
            SyncObject(go);
            foreach (Transform child in go.transform.childList.ToArray())
                SyncTree(child.gameObject);
        }

        // Calls a message method found by name (any access); args must match, or the method takes none.
        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (Exception e)
            {
                Error(mb.GetType().Name + "." + message, e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0))
                    {
                        found = m;
                        break;
                    }
            methods[key] = found;
            return found;
        }

        internal static void Error(string where, Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            string trace = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            Write("error: " + where + ": " + e.GetType().Name + ": " + e.Message + trace);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Error(co.owner.GetType().Name + " coroutine", e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            object yielded = co.routine.Current;
            co.waitFor = yielded is WWW || yielded is Coroutine ? yielded : null;
            co.resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.seconds : float.NegativeInfinity;
            co.resumeFrame = frameCount + 1;
        }

        // A script's coroutines pause while it is disabled or its object inactive; they end with the script.
        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed)
                    co.done = true;
                if (!co.done && co.owner.live && Ready(co))
                    Step(co);
                if (co.done)
                    coroutines.Remove(co);
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.waitFor is WWW www)
                return www.isDone;
            if (co.waitFor is Coroutine other)
                return other.done;
            return frameCount >= co.resumeFrame && Time.time >= co.resumeTime - 1e-4f;
        }

        // ---- destroying ----

        private static void DestroyDue()
        {
            float now = Time.time + 1e-4f;
            var due = destroyQueue.FindAll(d => d.Value <= now);
            destroyQueue.RemoveAll(d => d.Value <= now);
            foreach (var d in due)
                DestroyNow(d.Key);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                DisableTree(go);
                if (go.destroyed)
                    return;
                Transform parent = go.transform.parentTransform;
                if (!(parent is null))
                    parent.childList.Remove(go.transform);
                KillTree(go);
            }
            else if (obj is Transform)
            {
                Write("error: Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
            foreach (Transform child in go.transform.childList.ToArray())
                DisableTree(child.gameObject);
        }

        private static void KillTree(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.childList)
                KillTree(child.gameObject);
        }

        private static void DestroyAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentTransform is null)
                    DestroyNow(go);
            foreach (GameObject go in objects.ToArray())
                KillTree(go);     // anything an OnDisable created meanwhile
            coroutines.Clear();
            destroyQueue.Clear();
            pendingLevel = -1;
        }

        // ---- levels ----

        internal static void RequestLoad(int index)
        {
            pendingLevel = index;
            if (!inFrame && !loading)
                LoadPending();
        }

        internal static void RequestLoad(string name)
        {
            foreach (var scene in scenes)
                if (scene.Value.Key == name)
                {
                    RequestLoad(scene.Key);
                    return;
                }
            Write("error: Level '" + name + "' is not registered.");
        }

        private static void LoadPending()
        {
            while (pendingLevel >= 0)
            {
                int index = pendingLevel;
                pendingLevel = -1;
                LoadNow(index, true);
            }
        }

        // Destroys the roots not kept, builds the scene, wakes what it built, then tells the kept objects.
        private static void LoadNow(int index, bool notifyKept)
        {
            if (!scenes.TryGetValue(index, out var scene))
            {
                Write("error: Level " + index + " is not registered.");
                return;
            }
            loading = true;
            try
            {
                var kept = new List<GameObject>();
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentTransform is null)
                    {
                        if (go.keepOnLoad)
                            kept.Add(go);
                        else
                            DestroyNow(go);
                    }
                Application.loadedLevel = index;
                Application.loadedLevelName = scene.Key;

                built = new List<GameObject>();
                List<GameObject> created = built;
                try
                {
                    scene.Value();
                }
                finally
                {
                    built = null;
                }
                foreach (GameObject go in created)
                    SyncObject(go);
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parentTransform is null)
                        SyncTree(go);
                Write("level: " + scene.Key);

                if (notifyKept)
                    foreach (GameObject go in kept)
                        foreach (MonoBehaviour mb in TreeBehaviours(go))
                            if (mb.live)
                                Call(mb, "OnLevelWasLoaded", index);
            }
            finally
            {
                loading = false;
            }
        }

        private static List<MonoBehaviour> TreeBehaviours(GameObject go)
        {
            var found = new List<MonoBehaviour>();
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb)
                    found.Add(mb);
            foreach (Transform child in go.transform.childList)
                found.AddRange(TreeBehaviours(child.gameObject));
            return found;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";

        // Carried out at the end of the frame (at once outside a frame).
        public static void LoadLevel(int index)
        {
            Engine.RequestLoad(index);
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }

        public static void Quit()
        {
            // Only sets the flag that Engine.Run checks, and the current frame still finishes;
            // unlike Unity, nothing here closes the running program.
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Write(message == null ? "Null" : message.ToString());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Imported by the game but not used.
    internal class Placeholder { }
}
