// Stand-in for DOTween's static DOTween class (DG.Tweening): To, Sequence, Kill (by target or id, or by both), KillAll, IsTweening, Pause, Play, ClearCachedTweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Tweens a float through a getter/setter (start value read when the tween starts, after its delay).
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, FloatOptions>();
            TweenFactory.FloatTween(t, () => getter(), x => setter(x), endValue, duration);
            return t;
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Kill(targetOrId, complete); }

        // Kills the tweens that have both this target and this id.
        public static int Kill(object target, object id, bool complete = false) { return TweenManager.Kill(target, id, complete); }

        public static int KillAll(bool complete = false) { return TweenManager.Kill(null, complete, true); }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            if (targetOrId == null) return false;
            foreach (Tween t in TweenManager.Filter(targetOrId))
                if ((!t.isComplete || !t.autoKill) && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
            return false;
        }

        public static int Pause(object targetOrId)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in TweenManager.Filter(targetOrId))
                if (t.isPlaying) { t.isPlaying = false; n++; }
            return n;
        }

        public static int Play(object targetOrId)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in TweenManager.Filter(targetOrId))
                if (!t.isPlaying && !t.isComplete) { t.isPlaying = true; n++; }
            return n;
        }

        // DOTween pools killed tweens; the stand-in does not, so there is nothing to clear.
        public static void ClearCachedTweens() { }
    }
}
