// Stand-in for UnityEngine's Transform and RectTransform (the engine cannot run here): local position,
// rotation and scale under an ordered parent/child tree; world values are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Set-only in this stub; Unity's localPosition can also be read.
        /// </summary>
        public Vector3 localPosition { set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>
        /// Internal in this stub; Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public Transform parent { get => parentT; set => SetParent(value); }

        public void SetParent(Transform p) => SetParent(p, true);

        // The object becomes the last child, keeping its world pose or (false) its local values.
        // Children of a prefab asset are assets.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (Transform a = p; a != null; a = a.parentT)
                if (ReferenceEquals(a, this)) { Debug.Log("Cannot parent '" + name + "' under its own child."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
                if (p.go.isAsset != go.isAsset) Engine.SetAsset(go, p.go.isAsset);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 s = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            }
            if (!go.isAsset)
            {
                if (go.activeInHierarchy) Engine.AwakePending();
                else Engine.StopInactiveCoroutines();
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // "a/b" paths; each part is the exact name of a direct child, active or not.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) => Find(path);

        // AddComponent<RectTransform>() puts a RectTransform in the Transform's place.
        internal void ReplaceWith(Transform r)
        {
            r.lp = lp; r.lr = lr; r.ls = ls;
            r.parentT = parentT;
            r.children = children;
            foreach (Transform c in children) c.parentT = r;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
            r.go = go;
            go.components[0] = r;
            IsDestroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
