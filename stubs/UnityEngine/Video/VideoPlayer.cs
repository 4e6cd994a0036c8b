// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): no frames are decoded; the player keeps
// Unity's clock: it plays its clip for the clip's length at playbackSpeed in real (unscaled) time, as Unity's
// default DSP-time player does, and loops or stops at the end. Advances in EngineUpdate.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;

        // Stand-in only: a blank clip of the given length, for hosts and tests.
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class VideoPlayer : Behaviour
    {
        private VideoClip m_clip;
        private double m_time;
        private bool m_playing;
        private bool m_paused;

        public float playbackSpeed = 1f;
        public bool isLooping;

        public VideoClip clip
        {
            get { return m_clip; }
            set
            {
                if (ReferenceEquals(m_clip, value)) return;
                m_clip = value;
                m_time = 0.0;
                if (value == null) { m_playing = false; m_paused = false; }
            }
        }

        public bool isPlaying { get { return m_playing && !m_paused; } }
        public double length { get { return m_clip != null ? m_clip.length : 0.0; } }

        public double time
        {
            get { return m_time; }
            set { m_time = System.Math.Max(0.0, System.Math.Min(value, length)); }
        }

        public void Play()
        {
            if (m_clip == null) return;
            m_playing = true;
            m_paused = false;
        }

        public void Pause()
        {
            if (m_clip == null) return;
            m_playing = true;
            m_paused = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_time = 0.0;
        }

        // Disabling the player (or its GameObject) stops it, as in Unity.
        internal override void EngineDisable() { Stop(); }

        internal override void EngineUpdate()
        {
            if (!isPlaying) return;
            m_time += Time.unscaledDeltaTime * playbackSpeed;
            if (m_time >= length)
            {
                if (isLooping && length > 0.0)
                {
                    m_time %= length;
                }
                else
                {
                    m_time = length;
                    m_playing = false;
                }
            }
        }
    }
}
