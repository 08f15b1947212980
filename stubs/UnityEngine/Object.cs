// Stand-in for UnityEngine's Object, Component, Behaviour and MonoBehaviour (the engine cannot run here):
// destroyed objects compare equal to null, Destroy of a GameObject waits for the end of the frame,
// Instantiate deep-clones a hierarchy into the scene.
using System.Collections;

namespace UnityEngine
{
    public class Object
    {
        internal bool IsDestroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => IsDestroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.Log("Can't destroy Transform component of '" + obj.name + "'."); return; }
            if (obj is GameObject || obj is Component) Engine.pendingDestroy.Add(obj);
            else obj.IsDestroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.Clone(go);
            if (original is Component c)
            {
                GameObject copy = Engine.Clone(c.gameObject);
                return (T)(Object)copy.components[c.gameObject.components.IndexOf(c)];
            }
            Object o = (Object)original.MemberwiseClone();
            o.name = original.name + "(Clone)";
            return (T)o;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name
        {
            get => go != null ? go.name : base.name;
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        // Instantiate gives each cloned component a chance to copy its own mutable state.
        internal virtual void OnCloned() { }
        // Called once per frame in the animation phase (for a Behaviour only while enabled).
        internal virtual void Advance(float deltaTime) { }
        internal Component CloneFor(GameObject owner)
        {
            Component c = (Component)MemberwiseClone();
            c.go = owner;
            c.IsDestroyed = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }
}
