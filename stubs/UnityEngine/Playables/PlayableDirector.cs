// Stand-in for Unity's UnityEngine.Playables (PlayableDirector, PlayableGraph, Playable, PlayableAsset) and
// UnityEngine.Timeline.TimelineAsset: nothing is animated, but the director keeps Unity's clock: while playing,
// time advances by Time.deltaTime * the root playable's speed (EngineUpdate) up to the asset's duration, then
// the director stops (wrap mode None), holds the last frame (Hold) or starts over (Loop).
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get { return 0.0; } }
    }

    public struct Playable
    {
        private readonly PlayableDirector m_director;
        internal Playable(PlayableDirector director) { m_director = director; }
        public double GetSpeed() { return m_director != null ? m_director.m_speed : 1.0; }
        public void SetSpeed(double value) { if (m_director != null) m_director.m_speed = value; }
    }

    public struct PlayableGraph
    {
        private readonly PlayableDirector m_director;
        internal PlayableGraph(PlayableDirector director) { m_director = director; }

        public bool IsValid() { return m_director != null; }
        public Playable GetRootPlayable(int index) { return new Playable(index == 0 ? m_director : null); }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.None;
        public double initialTime;
        public event Action<PlayableDirector> stopped;

        private PlayState m_state = PlayState.Paused;
        private bool m_graphBuilt;
        private double m_time;
        internal double m_speed = 1.0;

        public PlayState state { get { return m_state; } }
        public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }
        public double time { get { return m_time; } set { m_time = value; } }

        // The graph exists from Play until Stop (invalid otherwise), as in Unity.
        public PlayableGraph playableGraph { get { return new PlayableGraph(m_graphBuilt ? this : null); } }

        public void Play()
        {
            if (playableAsset == null) return;
            if (!m_graphBuilt)
            {
                m_graphBuilt = true;
                m_speed = 1.0;
            }
            if (m_state == PlayState.Playing) return;
            m_state = PlayState.Playing;
        }

        public void Pause()
        {
            if (m_state != PlayState.Playing) return;
            m_state = PlayState.Paused;
        }

        public void Resume()
        {
            if (!m_graphBuilt || m_state == PlayState.Playing) return;
            m_state = PlayState.Playing;
        }

        public void Stop()
        {
            bool wasActive = m_graphBuilt;
            m_state = PlayState.Paused;
            m_graphBuilt = false;
            m_speed = 1.0;
            m_time = initialTime;
            if (wasActive && stopped != null) stopped(this);
        }

        // Shows the timeline at its current time: nothing to draw here.
        public void Evaluate() { }

        internal override void EngineUpdate()
        {
            if (m_state != PlayState.Playing) return;
            m_time += Time.deltaTime * m_speed;
            double d = duration;
            if (m_time < d) return;
            switch (extrapolationMode)
            {
                case DirectorWrapMode.Loop:
                    m_time = d > 0.0 ? m_time % d : 0.0;
                    break;
                case DirectorWrapMode.Hold:
                    m_time = d;
                    break;
                default:
                    Stop();
                    break;
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    // Stand-in for Unity's TimelineAsset: it has no tracks here, so its length is its fixed duration.
    public class TimelineAsset : Playables.PlayableAsset
    {
        public double fixedDuration;

        public override double duration { get { return fixedDuration; } }
    }
}
