// Part of the Unity engine stand-in: the player loop, the scene registry and the objects' life cycle.
// The example drives it (Step, RunSeconds) and registers the scene builders that stand in for
// Unity's scene files.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameTime = 0.02f;

        internal static event Action PhysicsStep;
        internal static event Action AnimationStep;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<ScriptableObject> pendingAssets = new List<ScriptableObject>();
        static bool loading, inFrame, inEndOfFrame;
        static string pendingScene;

        public static string activeScene { get; private set; }

        public static IEnumerable<string> SceneNames
        {
            get { return scenes.Keys; }
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        // ---- life cycle ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
                return;
            behaviours.Add(mb);
            Refresh(mb);
        }

        internal static void Track(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void AssetCreated(ScriptableObject so)
        {
            if (loading)
                pendingAssets.Add(so);
            else
                WakeAsset(so);
        }

        internal static void WakeAsset(ScriptableObject so)
        {
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (loading || mb.destroyed)
                return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake", null);
                if (mb.destroyed)
                    return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool shouldLive = active && mb.enabled;
            if (shouldLive != mb.live)
            {
                mb.live = shouldLive;
                Messages.Send(mb, shouldLive ? "OnEnable" : "OnDisable", null);
                if (shouldLive && !mb.started && !pendingStart.Contains(mb))
                    pendingStart.Add(mb);
            }
            if (!active)
                StopCoroutines(mb, null);
        }

        internal static void HierarchyChanged(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    Refresh(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    HierarchyChanged(child.gameObject);
        }

        static void WakeAll()
        {
            foreach (ScriptableObject so in pendingAssets.ToArray())
                WakeAsset(so);
            pendingAssets.Clear();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour)
                            Refresh((MonoBehaviour)c);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.SetActiveRaw(false);
                    HierarchyChanged(go);
                }
                DestroyHierarchy(go);
                go.transform.SetParentRaw(null);
                return;
            }
            Component c = obj as Component;
            // Destroying a Transform is silently ignored here, unlike Unity, which logs an error
            // asking for the GameObject to be destroyed instead.
            if (c is Transform)
                return;
            if (c != null)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
            Messages.Send(obj, "OnDestroy", null);
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyHierarchy(child.gameObject);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Messages.Send(mb, "OnDisable", null);
                }
                StopCoroutines(mb, null);
                if (mb.awoken)
                    Messages.Send(mb, "OnDestroy", null);
                behaviours.Remove(mb);
            }
            c.OnComponentDestroyed();
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // No check of the owner's state: the routine starts and runs to its first yield even
            // when the owner's GameObject is inactive, unlike Unity, which logs an error and does
            // not start it.
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && (routine == null || co.routine == routine))
                    co.done = true;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            object yielded = co.routine.Current;
            co.waitingFor = yielded;
            co.yieldFrame = Time.frameCount;
            co.yieldedAtEnd = inEndOfFrame;
            WaitForSeconds ws = yielded as WaitForSeconds;
            if (ws != null)
                co.resumeAt = Time.time + ws.seconds;
            CustomYieldInstruction custom = yielded as CustomYieldInstruction;
            if (custom != null)
                custom.MoveNext();
            IEnumerator nested = yielded as IEnumerator;
            if (nested != null && custom == null)
                co.waitingFor = StartCoroutine(co.owner, nested);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object waitingFor = co.waitingFor;
            if (waitingFor is WaitForEndOfFrame)
                return endOfFrame && (!co.yieldedAtEnd || co.yieldFrame < Time.frameCount);
            if (endOfFrame || co.yieldFrame >= Time.frameCount)
                return false;
            if (waitingFor is WaitForSeconds)
                return Time.time >= co.resumeAt;
            CustomYieldInstruction custom = waitingFor as CustomYieldInstruction;
            if (custom != null)
                return !custom.keepWaiting;
            Coroutine other = waitingFor as Coroutine;
            return other == null || other.done;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame))
                    Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            inEndOfFrame = false;
        }

        // ---- the player loop ----

        static void ForEachLive(Func<MonoBehaviour, Action> pick)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || !mb.live || mb.destroyed)
                    continue;
                if (!mb.messagesBound)
                {
                    mb.messagesBound = true;
                    mb.update = Messages.Bind(mb, "Update");
                    mb.fixedUpdate = Messages.Bind(mb, "FixedUpdate");
                    mb.lateUpdate = Messages.Bind(mb, "LateUpdate");
                }
                Action a = pick(mb);
                if (a != null)
                    Messages.Call(a);
            }
        }

        public static void Step()
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDelta = frameTime;
            Time.scaledDelta = frameTime * Time.timeScale;
            Time.unscaledNow += Time.unscaledDelta;
            Time.now += Time.scaledDelta;

            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                pendingStart.Remove(mb);
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Messages.Send(mb, "Start", null);
                }
            }

            // No bound on the catch-up: every due fixed step runs however long the frame, unlike
            // Unity, which caps a frame's time step with Time.maximumDeltaTime and so limits the
            // fixed steps.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-4f)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                ForEachLive(mb => mb.fixedUpdate);
                if (PhysicsStep != null)
                    PhysicsStep();
                Time.inFixedStep = false;
            }

            ForEachLive(mb => mb.update);
            RunCoroutines(false);
            if (AnimationStep != null)
                AnimationStep();
            ForEachLive(mb => mb.lateUpdate);
            RunCoroutines(true);

            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            inFrame = false;
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledNow + seconds - frameTime * 0.5f;
            while (Time.unscaledNow < end)
                Step();
        }

        // ---- scenes ----

        // Loads a registered scene: the objects of the current scene are destroyed (not those kept by
        // DontDestroyOnLoad) and the builder makes the new one. A load asked for during a frame happens at its end.
        public static bool LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            // A load asked for outside a frame happens at once here, unlike Unity's
            // SceneManager.LoadScene, which completes the load in the next frame.
            if (inFrame)
            {
                pendingScene = name;
                return true;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
                    DestroyNow(go);
            destroyQueue.Clear();
            activeScene = name;
            Time.levelLoadTime = Time.now;
            loading = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                loading = false;
            }
            WakeAll();
            return true;
        }

        // Builds objects outside a scene load with the same deferral: fields are set before Awake runs.
        public static void Build(Action builder)
        {
            bool wasLoading = loading;
            loading = true;
            try
            {
                builder();
            }
            finally
            {
                loading = wasLoading;
            }
            if (!wasLoading)
                WakeAll();
        }

        // Sends OnApplicationQuit, as Unity does when the player closes.
        public static void Quit()
        {
            // Only OnApplicationQuit is sent and nothing is destroyed, unlike Unity, which after
            // quitting also disables and destroys the objects, so OnDisable and OnDestroy follow.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed)
                    Messages.Send(mb, "OnApplicationQuit", null);
        }

        // Destroys everything, kept objects included, and restarts the clock (tests start each case from here).
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingAssets.Clear();
            pendingScene = null;
            activeScene = null;
            loading = false;
            Time.now = Time.unscaledNow = Time.fixedNow = Time.levelLoadTime = 0f;
            Time.scaledDelta = Time.unscaledDelta = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
        }

        internal static GameObject Find(string name)
        {
            // Compares the plain name only, unlike Unity's GameObject.Find, which also accepts a
            // path with '/' separators.
            foreach (GameObject go in objects)
                if (!go.destroyed && go.activeInHierarchy && go.name == name)
                    return go;
            return null;
        }
    }
}
