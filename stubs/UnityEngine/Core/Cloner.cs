// Stand-in for Unity's Object.Instantiate (internal): copies a GameObject with its children and components (references
// inside the copy point into the copy), or any other Object (its fields copied), then wakes the copy (Awake/OnEnable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoreCloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate has been destroyed.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (ReferenceEquals(srcGo, null)) return CloneObject(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            EngineCore.DeferDepth++;
            try
            {
                root = CloneTree(srcGo, map, pairs);
                foreach (var p in pairs) CoreSerializer.CopyFields(p.Key, p.Value, map, 0);
                foreach (var p in pairs)
                    if (p.Key is Behaviour sb && p.Value is Behaviour db) db.m_Enabled = sb.m_Enabled;

                root.m_Name = srcGo.m_Name + "(Clone)";
                int scene = ReferenceEquals(parent, null) ? UnityEngine.SceneManagement.SceneManager.CreationHandle : parent.m_GameObject.m_SceneHandle;
                bool asset = !ReferenceEquals(parent, null) && parent.m_GameObject.m_IsAsset;
                var all = new List<GameObject>();
                EngineCore.Collect(root, all);
                foreach (GameObject g in all) { g.m_SceneHandle = scene; g.m_IsAsset = asset; }

                Transform rt = root.m_Transform;
                if (!ReferenceEquals(parent, null))
                {
                    if (worldStays)
                    {
                        Transform st = srcGo.m_Transform;
                        Vector3 wp = st.position; Quaternion wr = st.rotation; Vector3 ws = st.lossyScale;
                        rt.m_Parent = parent; parent.m_Children.Add(rt);
                        rt.position = wp; rt.rotation = wr;
                        Vector3 ps = parent.lossyScale;
                        rt.m_LocalScale = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
                    }
                    else { rt.m_Parent = parent; parent.m_Children.Add(rt); }
                }
                if (setPose) { rt.position = pos; rt.rotation = rot; }
            }
            finally { EngineCore.DeferDepth--; }

            EngineCore.Refresh(root);
            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = src.m_Transform;
            var go = new GameObject(src.m_Name, null, false);
            go.AttachTransform(st is RectTransform ? new RectTransform() : new Transform());
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform t = go.m_Transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform srt && t is RectTransform drt)
            {
                drt.m_AnchorMin = srt.m_AnchorMin; drt.m_AnchorMax = srt.m_AnchorMax; drt.m_AnchoredPosition = srt.m_AnchoredPosition;
                drt.m_SizeDelta = srt.m_SizeDelta; drt.m_Pivot = srt.m_Pivot; drt.m_PosZ = srt.m_PosZ;
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)CoreSerializer.NewInstance(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                EngineCore.Components.Add(nc);
                if (nc is MonoBehaviour mb) EngineCore.Behaviours.Add(mb);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform ch in st.m_Children)
            {
                if (ch.m_GameObject.m_Destroyed) continue;
                GameObject cg = CloneTree(ch.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = t;
                t.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static Object CloneObject(Object original)
        {
            Object copy = (Object)CoreSerializer.NewInstance(original.GetType());
            if (copy.m_InstanceID == 0) copy.RegisterUninitialized();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, copy } };
            CoreSerializer.CopyFields(original, copy, map, 0);
            copy.m_Name = original.name + "(Clone)";
            copy.m_IsAsset = false;
            if (copy is ScriptableObject so) ScriptableObject.Wake(so);
            return copy;
        }
    }
}
