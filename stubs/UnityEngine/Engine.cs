// Stand-in for Unity's player loop (the engine cannot run here): the host boots the scene and runs frames
// one by one; each frame delivers queued Android messages, runs Awake/Start/Update, resumes coroutines,
// advances animation, ends the frame and performs the deferred destroys. Also the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a fixed-step imitation of Unity's player loop, driven by Tick. Each frame, in order,
    /// delivers queued messages, calls Awake and Start, calls Update, resumes coroutines, advances
    /// the components of active objects, resumes end-of-frame coroutines, and then destroys the
    /// objects queued for destruction. A Coroutine holds a routine's current wait and the parent
    /// routine waiting on it.
    /// </summary>
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal Coroutine waiter;
        internal object wait;
        internal int frame, serial;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(GameObject go, string method, string arg)> messages = new List<(GameObject, string, string)>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static bool booted;
        static int frameCount, yieldSerial;

        public static void Boot()
        {
            booted = true;
            AwakePending();
        }

        public static void Tick(int frames = 1)
        {
            if (!booted) Boot();
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            frameCount++;
            // Time advances by a fixed step, timeScale divided by targetFrameRate (or by 30 when
            // no rate is set), instead of the measured real time Unity uses. At timeScale 1 with
            // no target rate, each frame adds 1/30 s, so WaitForSeconds(1) resumes about 30 frames
            // after its yield.
            Time.deltaTime = Time.timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            var queued = messages.ToArray();
            messages.Clear();
            foreach (var m in queued) Deliver(m.go, m.method, m.arg);

            AwakePending();
            foreach (MonoBehaviour mb in toStart.ToArray())
            {
                if (mb.IsDestroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
                toStart.Remove(mb);
                mb.started = true;
                Call(mb, "Start", null, null);
            }

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.IsDestroyed && mb.enabled && mb.go.activeInHierarchy) Call(mb, "Update", null, null);

            int frame = frameCount;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.frame >= frame || c.wait is WaitForEndOfFrame || c.wait is Coroutine) continue;
                if (c.wait is WaitForSeconds && Time.time < c.resumeAt) continue;
                Step(c);
            }

            foreach (GameObject go in objects.ToArray())
            {
                if (go.IsDestroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    try { c.Advance(Time.deltaTime); } catch (Exception e) { Report(e); }
                }
            }

            int serial = yieldSerial;
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame && c.serial <= serial) Step(c);

            var dead = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in dead) DestroyNow(o);
            Input.EndFrame();
        }

        // Queues a message for the next frame, as UnitySendMessage does.
        public static bool SendMessage(string gameObjectName, string method, string arg)
        {
            foreach (GameObject go in objects)
            {
                if (go.name != gameObjectName || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour && (Lookup(c.GetType(), method, typeof(string)) != null || Lookup(c.GetType(), method, null) != null))
                    {
                        messages.Add((go, method, arg));
                        return true;
                    }
            }
            return false;
        }

        static void Deliver(GameObject go, string method, string arg)
        {
            if (go.IsDestroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.IsDestroyed && !Call(mb, method, typeof(string), arg)) Call(mb, method, null, null);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentT == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            toAwake.Clear();
            toStart.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            messages.Clear();
            booted = false;
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            AndroidJavaObject.Calls.Clear();
            Resources.ClearCache();
        }

        // ---- lifecycle ----

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (!mb.awoken) toAwake.Add(mb);
            else if (!mb.started) toStart.Add(mb);
        }

        static void RemoveBehaviour(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            toAwake.Remove(mb);
            toStart.Remove(mb);
        }

        // Awake, in the order the components were added, for those now active in the scene (after Boot).
        internal static void AwakePending()
        {
            if (!booted) return;
            while (true)
            {
                MonoBehaviour mb = toAwake.Find(m => m.go.activeInHierarchy);
                if (mb == null) return;
                toAwake.Remove(mb);
                mb.awoken = true;
                toStart.Add(mb);
                Call(mb, "Awake", null, null);
            }
        }

        // Moves a hierarchy between the scene and the prefab assets.
        internal static void SetAsset(GameObject go, bool asset)
        {
            if (go.isAsset != asset)
            {
                go.isAsset = asset;
                if (asset) objects.Remove(go); else objects.Add(go);
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) { if (asset) RemoveBehaviour(mb); else AddBehaviour(mb); }
            }
            foreach (Transform child in go.transform.children) SetAsset(child.go, asset);
        }

        internal static GameObject Clone(GameObject original)
        {
            var clones = new List<Component>();
            GameObject root = CloneTree(original, null, clones);
            root.name = original.name + "(Clone)";
            root.transform.lp = original.transform.position;
            root.transform.lr = original.transform.rotation;
            foreach (Component c in clones) c.OnCloned();
            AwakePending();
            return root;
        }

        static GameObject CloneTree(GameObject original, Transform parent, List<Component> clones)
        {
            GameObject go = new GameObject(original.name, false, null);
            go.tag = original.tag;
            go.active = original.active;
            foreach (Component c in original.components)
            {
                Component k = c.CloneFor(go);
                if (k is MonoBehaviour mb) mb.awoken = mb.started = false;
                if (k is Transform t)
                {
                    t.children = new List<Transform>();
                    t.parentT = parent;
                    parent?.children.Add(t);
                }
                go.Attach(k);
                clones.Add(k);
            }
            foreach (Transform child in original.transform.children) CloneTree(child.go, go.transform, clones);
            return go;
        }

        static void DestroyNow(Object o)
        {
            if (o.IsDestroyed) return;
            if (o is GameObject go)
            {
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                DestroyTree(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.IsDestroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                RemoveBehaviour(mb);
                foreach (Coroutine r in routines.ToArray()) if (ReferenceEquals(r.owner, mb)) Stop(r);
                if (mb.awoken) Call(mb, "OnDestroy", null, null);
            }
            c.IsDestroyed = true;
        }

        // Finds a method by name taking (argType) or (), public or private, declared by the script's classes.
        static MethodInfo Lookup(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            Type[] args = argType == null ? Type.EmptyTypes : new[] { argType };
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            methods[key] = found;
            return found;
        }

        // Returns false when the script has no such method. An IEnumerator result is run as a coroutine.
        static bool Call(MonoBehaviour mb, string name, Type argType, object arg)
        {
            MethodInfo m = Lookup(mb.GetType(), name, argType);
            if (m == null) return false;
            try
            {
                // Any called method whose result is an IEnumerator is started as a coroutine,
                // Update included, whereas Unity does not run Update as a coroutine.
                if (m.Invoke(mb, argType == null ? null : new[] { arg }) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        // Like Unity, an exception in a script is printed and the frame goes on.
        static void Report(Exception e) => Debug.Out.WriteLine("exception: " + e);

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.IsDestroyed || (owner.go != null && !owner.go.activeInHierarchy))
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            routines.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine up to its next wait. A finished child resumes its parent at once.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                object y;
                try
                {
                    if (!c.routine.MoveNext()) { Finish(c); return; }
                    y = c.routine.Current;
                }
                catch (Exception e) { Report(e); Stop(c); return; }
                if (y is Coroutine child)
                {
                    if (child.done) continue;
                    child.waiter = c;
                    c.wait = child;
                    return;
                }
                c.wait = y;
                c.frame = frameCount;
                c.serial = ++yieldSerial;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            Coroutine parent = c.waiter;
            c.waiter = null;
            if (parent != null) Step(parent);
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        // Routines stop when their owner's object is no longer active in the hierarchy.
        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in routines.ToArray())
                if (c.owner.go != null && !c.owner.go.isAsset && !c.owner.go.activeInHierarchy) Stop(c);
        }
    }
}
