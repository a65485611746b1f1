// Stand-in for the Unity engine's player loop: the part of the engine that the host (the example,
// the tests) drives. It keeps the scene's objects, sends the scripts their messages in the engine's
// order, runs coroutines, physics, agents and animators, destroys objects and loads scenes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<Action> deliveries = new List<Action>();
        static int building;
        static bool appStarted;
        internal static string pendingScene;

        public static int frameCount { get; private set; }
        public static bool quit { get; set; }

        /// <summary>The builder makes the scene's objects, as the engine loads a scene file.</summary>
        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>The builder makes the prefab's objects, as the engine loads an asset.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabs[path] = builder; }

        /// <summary>Destroys the scene and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject o in objects.ToArray())
                if (o.transform.parent == null) DestroyNow(o);
            coroutines.Clear();
            destroyQueue.Clear();
            Build(() => { scenes[name](); return null; });
        }

        /// <summary>Runs frames of the given length for the given time, or until the game quits.</summary>
        public static void Run(float seconds, float frameTime = 0.02f)
        {
            for (float t = 0; t < seconds - frameTime * 0.5f && !quit; t += frameTime) Step(frameTime);
        }

        /// <summary>The device's application going to the background (true) or coming back (false).</summary>
        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", false, paused); }

        public static void Step(float frameTime = 0.02f)
        {
            frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            Action[] calls = deliveries.ToArray();
            deliveries.Clear();
            foreach (Action call in calls) {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Awaken();
            if (!appStarted) {
                appStarted = true;
                ApplicationPause(false);
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>(false))
                if (b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Send(b, "Start");
                }
            if (Time.deltaTime > 0) {
                Broadcast("FixedUpdate", true);
                Resume(c => c.wait is WaitForFixedUpdate);
                Physics.Step();
            }
            Broadcast("Update", true);
            Resume(c => c.frame < frameCount && !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame)
                && (!(c.wait is WaitForSeconds) || Time.time >= c.resumeTime));
            foreach (NavMeshAgent agent in Live<NavMeshAgent>(true)) agent.Step();
            foreach (Animator animator in Live<Animator>(true)) {
                animator.Step();
                foreach (MonoBehaviour b in animator.gameObject.components.FindAll(c => c is MonoBehaviour))
                    if (b.started && b.enabled) Send(b, "OnAnimatorIK");
            }
            Broadcast("LateUpdate", true);
            Resume(c => c.wait is WaitForEndOfFrame);
            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
                if (Time.time >= d.Value) {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        /// <summary>A call from outside the game, such as a service's callback, made at the next frame.</summary>
        internal static void Deliver(Action call) { deliveries.Add(call); }

        internal static GameObject Build(Func<GameObject> builder)
        {
            GameObject made;
            building++;
            try { made = builder(); }
            finally { building--; }
            Awaken();
            return made;
        }

        /// <summary>Awake, then OnEnable, for the components of active objects that have not had them.</summary>
        internal static void Awaken()
        {
            if (building > 0) return;
            for (int i = 0; i < objects.Count; i++) {
                if (!objects[i].activeInHierarchy) continue;
                foreach (Component c in objects[i].components.ToArray()) {
                    if (!c.awoken) {
                        c.awoken = true;
                        Send(c, "Awake");
                    }
                    Behaviour b = c as Behaviour;
                    if (b != null && b.enabled && c.gameObject.activeInHierarchy) SetEnabled(b, true);
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (value == b.enableSent) return;
            b.enableSent = value;
            Send(b, value ? "OnEnable" : "OnDisable");
        }

        /// <summary>An object was switched off: its live components get OnDisable and lose their coroutines.</summary>
        internal static void Deactivated(GameObject go)
        {
            foreach (Component c in go.components) {
                if (c is Behaviour) SetEnabled((Behaviour)c, false);
                StopCoroutines(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivated(child.gameObject);
        }

        static void StopCoroutines(Component owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go == null) {
                Component component = (Component)obj;
                Teardown(component);
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray()) Teardown(c);
            go.destroyed = true;
            objects.Remove(go);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        static void Teardown(Component c)
        {
            if (c is Behaviour) SetEnabled((Behaviour)c, false);
            if (c.awoken) Send(c, "OnDestroy");
            StopCoroutines(c);
            c.destroyed = true;
        }

        internal static void Advance(Coroutine c)
        {
            c.frame = frameCount;
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more) {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            WaitForSeconds w = c.wait as WaitForSeconds;
            if (w != null) c.resumeTime = Time.time + w.seconds;
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c)) Advance(c);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>The enabled components of type T on active objects (or every one, enabled or not).</summary>
        static List<T> Live<T>(bool enabledOnly) where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject o in objects.ToArray())
                if (o.activeInHierarchy)
                    foreach (Component c in o.components)
                        if (c is T && (!enabledOnly || ((Behaviour)c).enabled)) found.Add((T)c);
            return found;
        }

        static void Broadcast(string message, bool startedOnly, params object[] args)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>(startedOnly))
                if (!b.destroyed && b.gameObject.activeInHierarchy && (startedOnly ? b.started && b.enabled : b.awoken))
                    Send(b, message, args);
        }

        /// <summary>
        /// Calls the script's method of that name, private ones too, found up the class chain from the
        /// most derived class, so a method hidden with `new` is called once. An exception is logged, as
        /// the engine does, and the loop goes on.
        /// </summary>
        internal static void Send(object target, string message, params object[] args)
        {
            Type type = target.GetType();
            string key = type.FullName + ":" + message + ":" + args.Length;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method)) {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
