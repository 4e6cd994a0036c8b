// Stand-in for DOTween's TweenManager: keeps the active tweens and advances them once a frame on
// UnityEngine.FrameDriver.Updating (scaled Time.deltaTime, or Time.unscaledDeltaTime for SetUpdate(true));
// FrameDriver.Resetting kills everything. Safe mode: a tween whose target object was destroyed is killed silently.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            FrameDriver.Updating += Update;
            FrameDriver.Resetting += Reset;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        static void Update()
        {
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            Tween[] snapshot = tweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (!t.active || t.sequenceParent != null || !t.isPlaying) continue;
                if (t.HasDestroyedTarget()) { KillTween(t); continue; }
                float d = t.isIndependentUpdate ? udt : dt;
                if (d > 0) t.Advance(d);   // like DOTween, a frame with no time (timeScale 0) leaves the tween alone
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        static void Reset()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }

        internal static void KillTween(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            (t as Sequence)?.KillNested();
        }

        // Top-level active tweens whose id or target equals the given object (all = every tween).
        internal static List<Tween> Filter(object targetOrId, bool all = false)
        {
            var list = new List<Tween>();
            foreach (Tween t in tweens)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (all || Equals(targetOrId, t.id) || (t.target != null && ReferenceEquals(targetOrId, t.target)))
                    list.Add(t);
            }
            return list;
        }

        internal static int Kill(object targetOrId, bool complete, bool all = false)
        {
            if (targetOrId == null && !all) return 0;
            return KillTweens(Filter(targetOrId, all), complete, all);
        }

        internal static int Kill(object target, object id, bool complete)
        {
            return KillTweens(Filter(target).FindAll(t => ReferenceEquals(target, t.target) && Equals(id, t.id)), complete, false);
        }

        static int KillTweens(List<Tween> found, bool complete, bool all)
        {
            int n = 0;
            foreach (Tween t in found)
            {
                if (!t.active) continue;
                if (complete) t.DoComplete();
                KillTween(t);
                n++;
            }
            if (all) tweens.RemoveAll(t => !t.active);
            return n;
        }
    }
}
