// Stands in for the Unity engine core: the player loop, component lifecycle and messages, coroutines,
// Invoke, Destroy and scene loading. Engine is the host's handle on it (step frames, quit, reset, assets, records).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static readonly List<string> Records = new List<string>();
        public static bool Echo;
        public static event Action Resetting;

        // Every live GameObject and component, in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Component> held = new List<Component>();
        static int hold;
        static bool inStep, inEndOfFrame;
        static float fixedClock;

        public static void Record(string line)
        {
            Records.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        // The root and everything under it: no scene, no messages, never found.
        public static void MarkAsset(GameObject root)
        {
            root.asset = true;
            RefreshTree(root);
        }

        // A frame: touches advance, time, pending scene loads, Start, FixedUpdate per fixed step of scaled time, Update,
        // coroutines, Invoke, OnGUI, end-of-frame coroutines, deferred destroys, scene loads and unloads.
        public static void Step(int frames = 1)
        {
            for (int n = 0; n < frames; n++)
            {
                inStep = true;
                Input.Advance();
                Time.unscaledDeltaTime = FrameTime;
                Time.delta = FrameTime * Time.timeScale;
                Time.time += Time.delta;
                Time.frameCount++;
                SceneManager.Process();
                for (int i = 0; i < components.Count; i++)
                {
                    var c = components[i];
                    if (c.enabledAndActive && !c.started) { c.started = true; Send(c, "Start"); }
                }
                // Scaled time builds up with no ceiling, so a long frame runs as many FixedUpdate
                // steps as fit in it; Unity caps the time it catches up by Time.maximumDeltaTime.
                for (fixedClock += Time.delta; Time.fixedDeltaTime > 0 && fixedClock >= Time.fixedDeltaTime - 1e-6f; fixedClock -= Time.fixedDeltaTime)
                {
                    Time.inFixed = true;
                    Broadcast("FixedUpdate");
                    Time.inFixed = false;
                }
                Broadcast("Update");
                RunCoroutines(false);
                RunInvokes();
                Broadcast("OnGUI");
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                RunDestroys();
                SceneManager.Process();
                RunDestroys();
                inStep = false;
            }
        }

        /// <summary>
        /// Only OnApplicationQuit is sent and prefs saved; nothing is destroyed, so the OnDisable
        /// and OnDestroy that Unity sends while quitting do not follow.
        /// </summary>
        public static void Quit()
        {
            foreach (var c in components.ToArray()) if (c.enabledAndActive) Send(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Destroys everything without messages and puts every stand-in back to its start state.
        public static void Reset()
        {
            foreach (var g in objects) g.destroyed = true;
            foreach (var c in components) { c.destroyed = true; c.enabledAndActive = false; }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            held.Clear();
            hold = 0;
            inStep = inEndOfFrame = false;
            fixedClock = 0;
            FrameTime = 1f / 60f;
            SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            Screen.Reset();
            Application.targetFrameRate = -1;
            LayerMask.Reset();
            EventSystem.HostPointerOverUI = false;
            GUI.HostPressedLabel = null;
            Random.InitState(0);
            Records.Clear();
            Echo = false;
            Resetting?.Invoke();
        }

        static void Broadcast(string message)
        {
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                if (c.enabledAndActive && c.started) Send(c, message);
            }
        }

        internal static void Register(GameObject g)
        {
            g.home = SceneManager.building ?? SceneManager.active;
            objects.Add(g);
        }

        internal static Component Create(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = g;
            g._transform = g._transform ?? (Transform)c;
            g.components.Add(c);
            components.Add(c);
            if (hold > 0) { c.held = true; held.Add(c); }
            else Refresh(c);
            return c;
        }

        // AddComponent: required components first; a RectTransform replaces the plain Transform.
        internal static Component Add(GameObject g, Type type)
        {
            Hold();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && g.GetComponent(t) == null) Add(g, t);
            Component c = g._transform;
            if (type == typeof(RectTransform) && !(g._transform is RectTransform))
            {
                var old = g._transform;
                var rt = (RectTransform)Create(g, type);
                rt._localPosition = old._localPosition; rt._localRotation = old._localRotation; rt._localScale = old._localScale; rt._parent = old._parent; rt.children = old.children;
                foreach (var k in rt.children) k._parent = rt;
                if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
                g.components.Remove(rt);
                g.components[0] = g._transform = rt;
                old.destroyed = true;
                components.Remove(old);
                c = rt;
            }
            else if (!typeof(Transform).IsAssignableFrom(type))
            {
                c = Create(g, type);
                FillDefaults(c, 0);
            }
            Release();
            return c;
        }

        // While held (a scene builder runs, or a copy or component is being set up), Awake and OnEnable wait.
        internal static void Hold() => hold++;

        internal static void Release()
        {
            if (--hold > 0) return;
            var list = held.ToArray();
            held.Clear();
            foreach (var c in list) { c.held = false; Refresh(c); }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's state.
        internal static void Refresh(Component c)
        {
            if (c.held || c.destroyed) return;
            if (!c.awoken && c.gameObject.Live) { c.awoken = true; Send(c, "Awake"); }
            if (!c.gameObject.activeInHierarchy && c is MonoBehaviour m) StopCoroutines(x => x.owner == m);
            bool on = !c.destroyed && c.gameObject.Live && (!(c is Behaviour b) || b._enabled);
            if (on != c.enabledAndActive) { c.enabledAndActive = on; Send(c, on ? "OnEnable" : "OnDisable"); }
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Refresh(c);
            foreach (var k in g._transform.children.ToArray()) RefreshTree(k.gameObject);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // An engine message: the most derived parameterless method of that name, any visibility.
        static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m != null) Call(c, m, null);
        }

        // Exceptions are logged and the frame goes on, as in the engine.
        static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        // To every component with a method of that name taking nothing or one parameter that accepts value.
        internal static void SendMessage(GameObject g, string name, object value)
        {
            foreach (var c in g.components.ToArray())
            {
                var key = (c.GetType(), name);
                if (!named.TryGetValue(key, out var ms))
                {
                    var list = new List<MethodInfo>();
                    for (var t = key.Item1; t != null; t = t.BaseType)
                        list.AddRange(t.GetMethods(Declared).Where(x => x.Name == name && x.GetParameters().Length <= 1));
                    named[key] = ms = list.ToArray();
                }
                var none = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
                var one = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                var m = value == null ? none ?? one : one ?? none;
                // A GameObject where no component takes the message is passed over silently;
                // Unity's SendMessage, with its default RequireReceiver option, logs an error in
                // that case.
                if (m == null) continue;
                var ps = m.GetParameters();
                Call(c, m, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
        }

        // Deferred to the end of the frame inside Step; at once otherwise.
        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (inStep) doomed.Add(o);
            else DestroyNow(o);
        }

        static void RunDestroys()
        {
            for (int i = 0; i < doomed.Count; i++) DestroyNow(doomed[i]);
            doomed.Clear();
        }

        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform does nothing here and logs nothing; Unity logs an error for
            // it.
            if (o.destroyed || o is Transform) return;
            if (o is GameObject g) { Kill(g); g._transform._parent?.children.Remove(g._transform); }
            else if (o is Component c) { Goodbye(c); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
            objects.RemoveAll(x => x.destroyed);
            components.RemoveAll(x => x.destroyed);
        }

        static void Kill(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Goodbye(c);
            foreach (var k in g._transform.children.ToArray()) Kill(k.gameObject);
            g.destroyed = true;
        }

        /// <summary>
        /// Goodbye sends OnDisable but no OnDestroy, which Unity sends to a destroyed component
        /// whose Awake has run.
        /// </summary>
        static void Goodbye(Component c)
        {
            if (c.enabledAndActive) { c.enabledAndActive = false; Send(c, "OnDisable"); }
            c.destroyed = true;
            if (c is MonoBehaviour m) { StopCoroutines(x => x.owner == m); invokes.RemoveAll(i => i.target == m); }
        }

        internal static void DestroyRoots(Func<GameObject, bool> which)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g._transform._parent == null && !g.asset && which(g)) DestroyNow(g);
        }

        // Runs synchronously up to the first yield.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Run(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (which(co)) co.done = true;
        }

        static void Run(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                object y = co.routine.Current;
                co.frame = Time.frameCount + 1;
                co.until = 0;
                co.endOfFrame = false;
                co.waitFor = null;
                if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
                if (y is Coroutine other) { if (other.done) continue; co.waitFor = other; }
                else if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) { co.endOfFrame = true; if (inStep && !inEndOfFrame) co.frame = Time.frameCount; }
                return;
            }
        }

        // A coroutine waiting on this one goes on at once.
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var w in coroutines.ToArray()) if (w.waitFor == co && !w.done) Run(w);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var co = coroutines[i];
                if (!co.done && co.waitFor == null && co.endOfFrame == endOfFrame && co.frame <= Time.frameCount && co.until <= Time.time) Run(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            var due = invokes.Where(x => x.time <= Time.time).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var (target, method, _) in due)
                if (!target.destroyed) Send(target, method);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
    }

    // Loads and unloads wait for the end of the frame (or the next frame's start when asked outside one).
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode? mode)> requests = new List<(string, LoadSceneMode?)>();
        internal static SceneData building, active;

        public static void Register(string name, Action build) => builders[name] = build;
        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (builders.ContainsKey(sceneName)) requests.Add((sceneName, mode));
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
        }

        /// <summary>
        /// Returns nothing where Unity returns an AsyncOperation; the unload waits for the next
        /// Process, as a load does.
        /// </summary>
        public static void UnloadSceneAsync(string sceneName) => requests.Add((sceneName, null));

        internal static void Process()
        {
            var list = requests.ToArray();
            requests.Clear();
            foreach (var (name, mode) in list)
                if (mode == null) Unload(name);
                else Load(name, mode.Value);
        }

        // Objects the builder creates belong to the new scene; their Awake/OnEnable run when it returns.
        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyRoots(g => true);
                loaded.Clear();
            }
            var scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            building = scene;
            Engine.Hold();
            builders[name]();
            building = null;
            Engine.Release();
        }

        /// <summary>
        /// The last loaded scene can be unloaded here, leaving active null, while Unity refuses to
        /// unload the last loaded scene.
        /// </summary>
        static void Unload(string name)
        {
            var scene = loaded.FirstOrDefault(s => s.name == name);
            if (scene == null) { Debug.LogError("Scene to unload is invalid: " + name); return; }
            Engine.DestroyRoots(g => g.Home == scene);
            loaded.Remove(scene);
            if (active == scene) active = loaded.FirstOrDefault();
        }

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            requests.Clear();
            building = active = null;
        }
    }
}
