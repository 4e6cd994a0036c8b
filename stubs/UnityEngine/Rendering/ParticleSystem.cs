// Stand-in for Unity's UnityEngine.ParticleSystem (engine module): no particles are drawn, but the system keeps
// Unity's clock: it emits for main.duration (wrapping when looping), its particles live main.startLifetime
// after emission ends, then it stops. Time advances in EngineUpdate (scaled, or unscaled with useUnscaledTime);
// playOnAwake starts it when its GameObject becomes active, and deactivating the object stops and clears it.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [System.Serializable]
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [System.Serializable]
        public struct MinMaxGradient
        {

            public MinMaxGradient(Color color) { }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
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
        [SerializeField] private float m_simulationSpeed = 1f;
        [SerializeField] private MinMaxCurve m_startLifetime = 5f;
        [SerializeField] private MinMaxCurve m_startDelay = 0f;
        [SerializeField] private MinMaxCurve m_startSpeed = 5f;
        [SerializeField] private MinMaxCurve m_startSize = 1f;
        [SerializeField] private MinMaxGradient m_startColor = Color.white;
        [SerializeField] private bool m_playOnAwake = true;
        [SerializeField] private bool m_useUnscaledTime;
        [SerializeField] private int m_maxParticles = 1000;
        [SerializeField] private bool m_emissionEnabled = true;
        [SerializeField] private MinMaxCurve m_rateOverTime = 10f;

        [System.NonSerialized] private bool m_playing;        // started and not stopped (emitting or its particles still alive)
        [System.NonSerialized] private bool m_paused;
        [System.NonSerialized] private bool m_emitting;
        [System.NonSerialized] private float m_time;          // position in the emission cycle, 0..duration
        [System.NonSerialized] private float m_particlesLeft; // seconds the last emitted particles still live after emission ended

        public MainModule main { get { return new MainModule(this); } }

        private float Lifetime { get { return Mathf.Max(m_startLifetime.constantMin, m_startLifetime.constantMax); } }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.PlaySelf();
        }

        private void PlaySelf()
        {
            if (m_paused) { m_paused = false; if (m_playing) return; }
            if (!m_playing) m_time = 0f;
            m_playing = true;
            m_emitting = true;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.StopSelf(stopBehavior);
        }

        private void StopSelf(ParticleSystemStopBehavior stopBehavior)
        {
            if (m_emitting) m_particlesLeft = Lifetime;
            m_emitting = false;
            m_paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_particlesLeft = 0f;
            m_playing = m_particlesLeft > 0f;
            if (!m_playing) m_time = 0f;
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) if (ps.IsAliveSelf()) return true;
            return false;
        }

        private bool IsAliveSelf() { return m_playing && (m_emitting || m_particlesLeft > 0f); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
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

        // playOnAwake: the system starts when its GameObject becomes active; deactivating it stops and clears it.
        internal override void EngineEnable()
        {
            if (m_playOnAwake) PlaySelf();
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
            Advance((m_useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_simulationSpeed);
        }
    }
}
