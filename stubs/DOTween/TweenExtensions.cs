// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening): chained settings, callbacks,
// Sequence Append/Join, and Kill (an extension method, so calling it on a null tween is harmless, as in DOTween).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Unlike DOTween, this stub has no SetEase overloads that take an overshoot, amplitude or
        /// period.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null && !t.startupDone) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.active) t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && t.active && !t.startupDone) t.isRelative = isRelative;
            return t;
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null && !t.startupDone) t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active) return s;
            return s.DoInsert(t, s.duration);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s == null || !s.active) return s;
            return s.DoInsert(t, s.lastTweenInsertTime);
        }
    }

    public static class TweenExtensions
    {
        // Kills the tween (a tween nested in a Sequence can't be killed on its own). complete: jump to the end first.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete) t.DoComplete();
            TweenManager.KillTween(t);
        }

        // Plays a paused tween (a playing one is left as it is).
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete) t.isPlaying = true;
            return t;
        }
    }
}
