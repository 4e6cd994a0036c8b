// Stand-in for Unity's UnityEngine.ParticleSystem (engine module): no particles are drawn, but the system keeps
// Unity's clock: it emits for main.duration (wrapping when looping), its particles live main.startLifetime
// after emission ends, then it stops. Time advances in EngineUpdate (scaled time); it starts when its GameObject
// becomes active (play on awake), and deactivating the object stops and clears it. Play, Stop, IsAlive and Simulate
// act on the child systems too.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [System.Serializable]
        public struct MinMaxCurve
        {
            internal float m_Constant;

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { m_Constant = constant }; }
        }

        // The modules are views onto the system, as in Unity: `var m = ps.main; m.loop = false;` changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }

            public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return m_ps.m_loop; } set { m_ps.m_loop = value; } }
            public MinMaxCurve startLifetime { get { return m_ps.m_startLifetime; } set { m_ps.m_startLifetime = value; } }
        }

        // Unity's defaults for a new particle system.
        [SerializeField] private float m_duration = 5f;
        [SerializeField] private bool m_loop = true;
        [SerializeField] private MinMaxCurve m_startLifetime = 5f;

        [System.NonSerialized] private bool m_playing;        // started and not stopped (emitting or its particles still alive)
        [System.NonSerialized] private bool m_paused;
        [System.NonSerialized] private bool m_emitting;
        [System.NonSerialized] private float m_time;          // position in the emission cycle, 0..duration
        [System.NonSerialized] private float m_particlesLeft; // seconds the last emitted particles still live after emission ended

        public MainModule main { get { return new MainModule(this); } }

        private float Lifetime { get { return m_startLifetime.m_Constant; } }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play()
        {
            foreach (ParticleSystem ps in Targets(true)) ps.PlaySelf();
        }

        private void PlaySelf()
        {
            if (m_paused) { m_paused = false; if (m_playing) return; }
            if (!m_playing) m_time = 0f;
            m_playing = true;
            m_emitting = true;
        }

        // Stops emitting; the particles already emitted live on.
        public void Stop()
        {
            foreach (ParticleSystem ps in Targets(true)) ps.StopSelf();
        }

        private void StopSelf()
        {
            if (m_emitting) m_particlesLeft = Lifetime;
            m_emitting = false;
            m_paused = false;
            m_playing = m_particlesLeft > 0f;
            if (!m_playing) m_time = 0f;
        }

        public bool IsAlive()
        {
            foreach (ParticleSystem ps in Targets(true)) if (ps.IsAliveSelf()) return true;
            return false;
        }

        private bool IsAliveSelf() { return m_playing && (m_emitting || m_particlesLeft > 0f); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (restart || !ps.m_playing)
                {
                    ps.m_time = 0f;
                    ps.m_particlesLeft = 0f;
                    ps.m_playing = true;
                    ps.m_emitting = true;
                }
                ps.Advance(t);
                ps.m_paused = true;
            }
        }

        private void Advance(float dt)
        {
            if (!m_playing || dt <= 0f) return;
            if (m_emitting)
            {
                m_time += dt;
                if (m_time >= m_duration)
                {
                    if (m_loop)
                    {
                        m_time %= m_duration;
                    }
                    else
                    {
                        float over = m_time - m_duration;
                        m_time = m_duration;
                        m_emitting = false;
                        m_particlesLeft = Lifetime - over;
                        if (m_particlesLeft <= 0f) { m_playing = false; m_particlesLeft = 0f; }
                    }
                }
            }
            else
            {
                m_particlesLeft -= dt;
                if (m_particlesLeft <= 0f) { m_particlesLeft = 0f; m_playing = false; }
            }
        }

        // Play on awake: the system starts when its GameObject becomes active; deactivating it stops and clears it.
        internal override void EngineEnable()
        {
            PlaySelf();
        }

        internal override void EngineDisable()
        {
            m_playing = false;
            m_paused = false;
            m_emitting = false;
            m_particlesLeft = 0f;
            m_time = 0f;
        }

        internal override void EngineUpdate()
        {
            if (m_paused) return;
            Advance(Time.deltaTime);
        }
    }
}
