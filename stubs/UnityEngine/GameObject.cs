// Stand-in for UnityEngine's GameObject (the engine cannot run here): an ordered component list with the
// Transform first, an active flag, a tag, and a flag telling scene objects from prefab assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool active = true;

        public GameObject(string name) : this(name, false, new Transform()) { }

        internal GameObject(string name, bool asset, Transform t)
        {
            base.name = name;
            isAsset = asset;
            if (!asset) Engine.objects.Add(this);
            if (t != null) Attach(t);
        }

        // A prefab object: never awoken, updated, found or hit; Instantiate makes scene copies of it.
        internal static GameObject CreateAsset(string name) => new GameObject(name, true, new Transform());

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (isAsset) return;
            if (value) Engine.AwakePending();
            else Engine.StopInactiveCoroutines();
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isAsset && c is MonoBehaviour mb) Engine.AddBehaviour(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type != transform.GetType()) transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isAsset) Engine.AwakePending();
            return c;
        }

        /// <summary>
        /// Any T is accepted and simply gives default when nothing matches, whereas Unity throws an
        /// ArgumentException when T is neither a Component nor an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default;
        }

        // Pre-order from this object (always included); inactive descendants only with includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            foreach (Component c in t.go.components) if (c is T x) found.Add(x);
            foreach (Transform child in t.children)
                if (includeInactive || child.go.active) Collect(child, includeInactive, found);
        }

        // "a/b": the first part names an active root object, the rest is resolved below it.
        // Without '/': depth-first over the active scene objects.
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            foreach (GameObject root in Engine.objects.ToArray())
            {
                if (root.transform.parentT != null || !root.active) continue;
                if (slash >= 0)
                {
                    if (root.name != name.Substring(0, slash)) continue;
                    Transform t = root.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                else
                {
                    GameObject g = FindActive(root.transform, name);
                    if (g != null) return g;
                }
            }
            return null;
        }

        static GameObject FindActive(Transform t, string name)
        {
            if (!t.go.active) return null;
            if (t.go.name == name) return t.go;
            foreach (Transform child in t.children)
            {
                GameObject g = FindActive(child, name);
                if (g != null) return g;
            }
            return null;
        }
    }
}
