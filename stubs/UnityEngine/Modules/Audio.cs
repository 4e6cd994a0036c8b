// Stand-in for Unity's audio module (UnityEngine.AudioClip, AudioSource, AudioListener, audio filters):
// no sound; an AudioSource "plays" for its clip's length at its pitch, its clock advanced once a frame by the frame driver
// in unscaled time (as in Unity, audio ignores Time.timeScale; AudioListener.pause and Pause() stop it).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;

        internal AudioClip() { }

        public float length => m_Length;

        // Stand-in only: a silent clip of the given length in seconds.
        public static AudioClip Create(string name, float lengthSeconds)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.m_Length = lengthSeconds < 0f ? 0f : lengthSeconds;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Time;
        bool m_Playing;
        bool m_Paused;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Playback position in seconds.
        public float time
        {
            get => m_Time;
            set
            {
                float len = m_Clip != null ? m_Clip.length : 0f;
                m_Time = value < 0f ? 0f : (len > 0f && value > len ? len : value);
            }
        }

        public bool isPlaying
            => isActiveAndEnabled && !m_Paused && m_Playing && m_Clip != null;

        public void Play()
        {
            if (m_Awoken && !m_EnabledCalled) return;   // Unity: "Can not play a disabled audio source"
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
        }
        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        // Unity plays a playOnAwake source when it becomes enabled and stops a source that is disabled.
        internal override void EngineEnable()
        {
            if (playOnAwake && m_Clip != null) Play();
        }
        internal override void EngineDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (m_Paused || AudioListener.pause) return;
            float dt = Time.unscaledDeltaTime;   // Unity's audio does not follow Time.timeScale
            if (dt <= 0f) return;
            if (!m_Playing) return;
            if (m_Clip == null) { m_Playing = false; return; }
            float rate = pitch < 0f ? -pitch : pitch;
            float len = m_Clip.length;
            m_Time += dt * rate;
            if (m_Time >= len - 1E-04f)
            {
                if (loop && len > 0f) m_Time %= len;
                else { m_Playing = false; m_Time = 0f; }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        internal static void ResetAll() { pause = false; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioReverbFilter : Behaviour
    {
        public float room { get; set; }
        public float reverbLevel { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public AudioMixer() { }

        // Stand-in: every parameter counts as exposed; a value that was never set reads as 0.
        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value)
        {
            if (!m_Floats.TryGetValue(name, out value)) value = 0f;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }
}
