// Stand-in for Unity's UnityEngine.Time: clocks advanced only by the frame driver (FrameDriver.Step), so runs repeat exactly.
// Inside FixedUpdate, time/deltaTime report the fixed clock as in Unity.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_Realtime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;
        const float MaximumDeltaTime = 1f / 3f;
        static int s_FrameCount;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float unscaledDeltaTime => s_InFixedStep ? fixedUnscaledDeltaTime : s_UnscaledDeltaTime;
        /// <summary>
        /// realtimeSinceStartup advances only by the steps passed to Advance in this stub, unlike
        /// Unity, where it follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static int frameCount => s_FrameCount;

        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0f || value > 100f || float.IsNaN(value))
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        /// <summary>
        /// fixedDeltaTime is fixed at 0.02 with no setter in this stub, unlike Unity, where scripts
        /// can assign it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        public static float fixedUnscaledDeltaTime => s_TimeScale > 0f ? fixedDeltaTime / s_TimeScale : fixedDeltaTime;

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_UnscaledTime += step;
            s_Realtime += step;
            s_DeltaTime = Math.Min(step, MaximumDeltaTime) * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void ResetAll()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_Realtime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FrameCount = 0;
        }
    }
}
