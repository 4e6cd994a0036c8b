// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene). A scene is built by a builder the
// host or a test registered (SceneManager.RegisterScene); loading destroys every root object that is not DontDestroyOnLoad,
// then runs the builder with Awake/OnEnable held back until it returns (as a scene file's objects wake together).
// LoadScene takes effect at the start of the next frame; LoadSceneAsync reports progress over 3 frames, then activates.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }
        public string name => SceneManager.Info(m_Handle)?.Name;

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
        }

        sealed class PendingLoad
        {
            public string Name;
            public int BuildIndex;
            public AsyncOperation Op;   // null for LoadScene
        }

        const int DontDestroyHandle = 1;
        static int s_NextHandle = 2;
        static readonly List<SceneInfo> s_Loaded = new List<SceneInfo>();
        static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static SceneInfo s_Active;
        static SceneInfo s_DontDestroy;
        static int s_BuildHandle;   // scene receiving new objects while a builder runs

        static SceneManager() { ResetAll(); }

        internal static int CreationHandle => s_BuildHandle != 0 ? s_BuildHandle : s_Active.Handle;

        internal static SceneInfo Info(int handle)
        {
            if (handle == 0) return null;
            if (handle == DontDestroyHandle) return s_DontDestroy;
            foreach (SceneInfo s in s_Loaded) if (s.Handle == handle) return s;
            return null;
        }

        /// <summary>Stand-in only: registers the builder that creates the objects of the named scene (build index = order of
        /// registration). Registering a name again replaces its builder.</summary>
        public static void RegisterScene(string name, Action build)
        {
            for (int i = 0; i < s_Builders.Count; i++)
                if (s_Builders[i].Key == name) { s_Builders[i] = new KeyValuePair<string, Action>(name, build); return; }
            s_Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() => new Scene(s_Active.Handle);

        public static void LoadScene(string sceneName) => Queue(sceneName, false);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName, true);

        static int IndexOf(string name)
        {
            for (int i = 0; i < s_Builders.Count; i++) if (s_Builders[i].Key == name) return i;
            return -1;
        }

        static AsyncOperation Queue(string name, bool async)
        {
            var p = new PendingLoad { Name = name, BuildIndex = IndexOf(name), Op = async ? new AsyncOperation() : null };
            s_Pending.Add(p);
            return p.Op;
        }

        // Called by the frame driver at the start of each frame.
        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                PendingLoad p = s_Pending[0];
                if (p.Op != null)
                {
                    if (p.Op.m_Progress < 0.9f - 1e-4f)
                    {
                        p.Op.m_Progress = Math.Min(0.9f, p.Op.m_Progress + 0.3f);
                        return;
                    }
                    if (!p.Op.allowSceneActivation) return;
                }
                s_Pending.RemoveAt(0);
                DoLoad(p.Name, p.BuildIndex);
                if (p.Op != null) p.Op.m_Progress = 1f;
                if (p.Op != null) return;   // one async activation per frame
            }
        }

        static void DoLoad(string name, int buildIndex)
        {
            foreach (GameObject g in EngineCore.GameObjects.ToArray())
                if (!g.m_Destroyed && !g.m_IsAsset && g.m_SceneHandle != DontDestroyHandle && ReferenceEquals(g.m_Transform.m_Parent, null))
                    EngineCore.DestroyNow(g);
            s_Loaded.Clear();
            var info = new SceneInfo { Handle = s_NextHandle++, Name = name };
            s_Loaded.Add(info);
            s_Active = info;
            Time.s_LevelLoadTime = Time.s_Time;
            Action build = buildIndex >= 0 ? s_Builders[buildIndex].Value : null;
            s_BuildHandle = info.Handle;
            EngineCore.DeferDepth++;
            try { build?.Invoke(); }
            catch (Exception e) { EngineCore.LogException(e, "scene builder '" + name + "'"); }
            finally
            {
                EngineCore.DeferDepth--;
                s_BuildHandle = 0;
            }
            foreach (GameObject g in EngineCore.GameObjects.ToArray())
                if (!g.m_Destroyed && !g.m_IsAsset && ReferenceEquals(g.m_Transform.m_Parent, null))
                    EngineCore.Refresh(g);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            var all = new List<GameObject>();
            EngineCore.Collect(root, all);
            foreach (GameObject g in all) g.m_SceneHandle = DontDestroyHandle;
        }

        internal static void ResetAll()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Builders.Clear();
            s_BuildHandle = 0;
            s_DontDestroy = new SceneInfo { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad" };
            s_Active = new SceneInfo { Handle = s_NextHandle++, Name = "Default" };
            s_Loaded.Add(s_Active);
        }
    }
}
