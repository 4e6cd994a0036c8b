// Stand-in for Unity's animation module (UnityEngine.Animator, AnimatorStateInfo, AnimatorTransitionInfo):
// no animation data; the Animator keeps its parameters and the current state per layer, and the state's time advances
// once a frame (Time.deltaTime * speed; every state lasts 1 s).
// Play/CrossFade switch state at once. A state's tag is its name unless the stand-in SetStateTag gives it one.
// Stand-in AddExitTransition lets a test give a state the controller's exit transition (to another state, with Unity's
// "user name"), which IsInTransition and GetAnimatorTransitionInfo(...).IsUserName then report while it runs.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_ShortHash, m_FullHash, m_TagHash;
        internal float m_NormalizedTime;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullHash || h == m_ShortHash;
        }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_TagHash;
        public int shortNameHash => m_ShortHash;
        public float normalizedTime => m_NormalizedTime;
    }

    public struct AnimatorTransitionInfo
    {
        internal int m_UserNameHash;
        public bool IsUserName(string name) => m_UserNameHash != 0 && Animator.StringToHash(name) == m_UserNameHash;
    }

    public class Animator : Behaviour
    {
        class Layer
        {
            public string state = "";
            public float time;          // seconds in the current state
            public ExitTransition running;  // exit transition in progress
            public float transitionTime;
        }
        class ExitTransition
        {
            public string from, to, userName;
            public float exitTime, duration;
        }

        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        readonly List<Layer> m_Layers = new List<Layer> { new Layer() };
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        readonly List<ExitTransition> m_Exits = new List<ExitTransition>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        // Unity's hash is a CRC32 of the name.
        public static int StringToHash(string name)
        {
            if (name == null) name = "";
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int h = (int)~crc;
            lock (s_Names) s_Names[h] = name;
            return h;
        }
        static string NameOf(int hash)
        {
            // A hash never returned by StringToHash becomes a state named # plus the number, and
            // that name hashes differently, so IsName with the original name then fails; Unity
            // plays states by hash directly.
            lock (s_Names) return s_Names.TryGetValue(hash, out string n) ? n : "#" + hash;
        }
        public void SetStateTag(string stateName, string tag) => m_Tags[stateName] = tag;
        public void AddExitTransition(string fromState, string toState, string userName = "", float exitTime = 1f, float duration = 0.25f)
        {
            StringToHash(userName);
            m_Exits.Add(new ExitTransition { from = fromState, to = toState, userName = userName ?? "", exitTime = exitTime, duration = duration });
        }

        Layer GetLayer(int layer)
        {
            // A negative index means layer 0 here, while for Unity's Play a layer of -1 plays the
            // first state with that name found in any layer.
            if (layer < 0) layer = 0;
            while (m_Layers.Count <= layer) m_Layers.Add(new Layer());
            return m_Layers[layer];
        }
        static string LayerName(int layer) => layer == 0 ? "Base Layer" : "Layer " + layer;

        // ---- parameters ----
        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        // A trigger stays set until reset (nothing consumes it here).
        public void SetTrigger(string name) => m_Bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Bools[id] = true;

        // ---- states ----
        void Enter(string stateName, int layer, float seconds)
        {
            Layer l = GetLayer(layer);
            StringToHash(stateName);
            l.state = stateName ?? "";
            l.time = seconds > 0f ? seconds : 0f;
            l.running = null;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Enter(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
            => Enter(stateName, layer, float.IsNegativeInfinity(fixedTime) ? 0f : fixedTime);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
            => PlayInFixedTime(NameOf(stateNameHash), layer, fixedTime);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1,
            float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(stateName, layer, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1,
            float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(NameOf(stateHashName), layer, fixedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(layerIndex, GetLayer(layerIndex).state, GetLayer(layerIndex).time);
        AnimatorStateInfo Info(int layerIndex, string state, float time)
        {
            return new AnimatorStateInfo
            {
                m_ShortHash = StringToHash(state),
                m_FullHash = StringToHash(LayerName(layerIndex < 0 ? 0 : layerIndex) + "." + state),
                m_TagHash = StringToHash(m_Tags.TryGetValue(state, out string tag) ? tag : state),
                m_NormalizedTime = time,
            };
        }
        public bool IsInTransition(int layerIndex) => GetLayer(layerIndex).running != null;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            if (l.running == null) return default;
            return new AnimatorTransitionInfo
            {
                m_UserNameHash = l.running.userName.Length > 0 ? StringToHash(l.running.userName) : 0,
            };
        }

        // Back to the default (empty) state with default parameters.
        public void Rebind()
        {
            foreach (Layer l in m_Layers) { l.state = ""; l.time = 0f; l.running = null; }
            m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear();
        }

        // Evaluates the animator by hand (Unity's Animator.Update(deltaTime)).
        public void Update(float deltaTime) => Advance(deltaTime);

        void Advance(float dt)
        {
            if (dt <= 0f) return;
            for (int i = 0; i < m_Layers.Count; i++)
            {
                Layer l = m_Layers[i];
                l.time += dt;
                if (l.running != null)
                {
                    l.transitionTime += dt;
                    if (l.transitionTime >= l.running.duration)
                    {
                        string to = l.running.to;
                        float t = l.transitionTime;
                        l.running = null;
                        l.state = to;
                        l.time = t;
                    }
                    continue;
                }
                foreach (ExitTransition e in m_Exits)
                {
                    if (e.from == l.state && l.time >= e.exitTime)
                    {
                        l.running = e;
                        l.transitionTime = 0f;
                        break;
                    }
                }
            }
        }

        internal override void EngineUpdate()
        {
            Advance(Time.deltaTime * speed);
        }
    }
}
