// Stand-in for Unity's UnityEngine.Transform: real local/world position, rotation and scale through the parent chain,
// parenting (worldPositionStays), children order, Find by path, point conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected internal Transform() { }

        internal virtual Vector3 LocalPositionRaw
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        // ---------------- local ----------------
        public Vector3 localPosition
        {
            get => LocalPositionRaw;
            set => LocalPositionRaw = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = Quaternion.Normalize(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        // ---------------- world ----------------
        public Vector3 position
        {
            get => ReferenceEquals(m_Parent, null) ? LocalPositionRaw : m_Parent.TransformPoint(LocalPositionRaw);
            set => LocalPositionRaw = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set
            {
                Quaternion v = Quaternion.Normalize(value);
                m_LocalRotation = ReferenceEquals(m_Parent, null) ? v : Quaternion.Normalize(Quaternion.Inverse(m_Parent.rotation) * v);
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// lossyScale multiplies the local scales axis by axis and leaves out the parents'
        /// rotations. Unity derives it from the world matrix, so under a rotated parent with
        /// non-uniform scale the two give different values. SetParent's worldPositionStays branch
        /// also divides by this value.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(m_Parent, null)) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // ---------------- conversions ----------------
        Vector3 LocalToParent(Vector3 p)
            => LocalPositionRaw + m_LocalRotation * new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);

        Vector3 ParentToLocal(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - LocalPositionRaw);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = LocalToParent(position);
            return ReferenceEquals(m_Parent, null) ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = ReferenceEquals(m_Parent, null) ? position : m_Parent.InverseTransformPoint(position);
            return ParentToLocal(p);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        // ---------------- hierarchy ----------------
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) && ReferenceEquals(m_Parent, null)) return;
            if (!ReferenceEquals(p, null))
            {
                if (ReferenceEquals(p, m_Parent)) return;
                if (ReferenceEquals(p, this) || p.IsChildOf(this))
                {
                    Debug.LogError("SetParent: cannot make '" + name + "' a child of itself or of its own child.");
                    return;
                }
            }
            GameObject go = m_GameObject;
            bool wasActive = EngineCore.IsLiveActive(go);
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;

            if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (!ReferenceEquals(p, null))
            {
                p.m_Children.Add(this);
                var all = new List<GameObject>();
                EngineCore.Collect(go, all);
                bool asset = p.m_GameObject.m_IsAsset;
                foreach (GameObject g in all)
                {
                    g.m_SceneHandle = p.m_GameObject.m_SceneHandle;
                    if (asset) g.m_IsAsset = true;
                }
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (ReferenceEquals(p, null)) m_LocalScale = ws;
                else
                {
                    Vector3 ps = p.lossyScale;
                    m_LocalScale = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
                }
            }
            if (wasActive != EngineCore.IsLiveActive(go)) EngineCore.Refresh(go);
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children) if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (ReferenceEquals(next, null)) return null;
                cur = next;
            }
            return cur;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t.m_Parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        List<Transform> SiblingList()
        {
            if (!ReferenceEquals(m_Parent, null)) return m_Parent.m_Children;
            var roots = new List<Transform>();
            foreach (GameObject g in EngineCore.GameObjects)
                if (!g.m_Destroyed && ReferenceEquals(g.m_Transform.m_Parent, null) && g.m_SceneHandle == m_GameObject.m_SceneHandle)
                    roots.Add(g.m_Transform);
            return roots;
        }

        public int GetSiblingIndex() => SiblingList().IndexOf(this);

        /// <summary>
        /// On a root transform this stub returns without changing anything, unlike Unity, where
        /// SetSiblingIndex also reorders root objects in the scene hierarchy. GetSiblingIndex still
        /// reports the position of a root among its scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (ReferenceEquals(m_Parent, null)) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
