// Stand-in for DOTween's Tween, Tweener, TweenerCore and Sequence (DG.Tweening): real tweens with delay, ease,
// loops (Restart/Yoyo/Incremental), ids, targets, callbacks, relative and speed-based values; a Sequence drives
// its nested tweens on its own timeline. Advanced once a frame by TweenManager (FrameDriver.Updating).
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;
        public object target;

        internal Ease easeType = Ease.OutQuad;
        internal float delay, elapsedDelay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isIndependentUpdate;
        internal bool isRelative, isSpeedBased;
        internal bool autoKill = true;
        internal TweenCallback onComplete, onUpdate;

        internal bool active = true, isPlaying = true, isComplete, startupDone;
        internal float elapsed;          // time since the end of the delay, all loops included
        internal int completedLoops;
        internal Sequence sequenceParent;
        internal float sequencedPosition, sequencedEndPosition;

        internal Tween() { TweenManager.Add(this); }

        // Frame times add up with float rounding: 60 steps of 1/60 s must complete a 1 s tween.
        internal const float Epsilon = 0.0001f;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool HasDestroyedTarget() => target is UnityEngine.Object o && o == null;

        // Captures start values (after the delay); false if it failed (the tween is then killed).
        internal virtual bool Startup() { return true; }
        // Shows the tween at a position (0..duration) inside the current loop.
        internal abstract void Render(float position);
        // A loop boundary was crossed (from loop index 'from' to 'to').
        internal virtual void OnLoopChange(int from, int to) { }

        // Advances by dt (seconds, already scaled or unscaled).
        internal void Advance(float dt)
        {
            if (!startupDone && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon) return;
                dt = Math.Max(0, elapsedDelay - delay);
            }
            Goto(elapsed + dt);
        }

        internal void Goto(float to)
        {
            if (!active) return;
            if (!startupDone)
            {
                startupDone = true;
                bool ok;
                try { ok = Startup(); }
                catch (Exception e) { ok = false; SafeModeWarning(e); }
                if (!ok) { TweenManager.KillTween(this); return; }
            }
            bool wasComplete = isComplete;
            int loopIdx;
            float pos;
            if (to < 0) to = 0;
            if (duration <= 0)
            {
                isComplete = loops >= 0;
                loopIdx = loops > 0 ? loops - 1 : 0;
                pos = 0;
            }
            else if (loops >= 0 && to >= duration * loops - Epsilon)
            {
                isComplete = true;
                to = duration * loops;
                loopIdx = loops - 1;
                pos = duration;
            }
            else
            {
                isComplete = false;
                loopIdx = (int)(to / duration);
                pos = to - loopIdx * duration;
            }
            elapsed = to;
            if (loopIdx != completedLoops)
            {
                int from = completedLoops;
                completedLoops = loopIdx;
                OnLoopChange(from, loopIdx);
            }
            if (loopType == LoopType.Yoyo && (loopIdx & 1) == 1) pos = duration - pos;
            if (duration <= 0) pos = loopType == LoopType.Yoyo && (loopIdx & 1) == 1 ? -1 : 0;

            try { Render(pos); }
            catch (Exception e) { SafeModeWarning(e); TweenManager.KillTween(this); return; }
            if (!active) return;
            Call(onUpdate);
            if (isComplete && !wasComplete && active)
            {
                Call(onComplete);
                if (autoKill && sequenceParent == null) TweenManager.KillTween(this);
            }
        }

        // Jumps to the end (non-infinite tweens), firing OnComplete.
        internal void DoComplete()
        {
            if (!active || loops < 0 || isComplete) return;
            Goto(FullDuration);
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        static void SafeModeWarning(Exception e)
        {
            UnityEngine.Debug.LogWarning("DOTween: target or field is missing/null, tween killed: " + e.Message);
        }

        // Fraction 0..1 of a position in the loop (a zero-duration tween is at its end; -1 means "at its start").
        internal float Fraction(float position)
        {
            if (duration <= 0) return position < 0 ? 0 : 1;
            return position / duration;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Func<bool> startup;        // captures start/end values; false = target missing
        internal Action<float> apply;       // applies a value at an eased (or raw) fraction
        internal Func<float> distance;      // for speed-based tweens: distance between start and end
        internal Action increment;          // LoopType.Incremental: shift start and end by the change
        internal bool rawTime;              // apply gets the raw fraction (shake/punch evaluate ease per segment)

        internal override bool Startup()
        {
            if (startup != null && !startup()) return false;
            if (isSpeedBased && distance != null)
            {
                float speed = duration;
                duration = speed > 0 ? Math.Abs(distance()) / speed : 0;
            }
            return true;
        }

        internal override void OnLoopChange(int from, int to)
        {
            if (loopType == LoopType.Incremental && increment != null)
                for (int i = from; i < to; i++) increment();
        }

        internal override void Render(float position)
        {
            float f = Fraction(position);
            apply?.Invoke(rawTime ? f : EaseManager.Evaluate(easeType, f));
        }
    }

    /// <summary>
    /// Unlike DOTween's TweenerCore, this stub has no start, end or change values, no getter,
    /// setter or plug-in options; it only gives the type.
    /// </summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore() { }
    }

    internal sealed class BasicTweener : Tweener { }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> sequencedTweens = new List<Tween>();
        internal float lastTweenInsertTime;
        float lastTime;

        internal Sequence() { easeType = Ease.Linear; }

        internal Sequence DoInsert(Tween t, float atPosition)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return this;
            atPosition += t.delay;
            lastTweenInsertTime = atPosition;
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0;
            t.isSpeedBased = false;
            t.sequencedPosition = atPosition;
            t.sequencedEndPosition = atPosition + t.duration * t.loops;
            if (t.sequencedEndPosition > duration) duration = t.sequencedEndPosition;
            sequencedTweens.Add(t);
            return this;
        }

        internal override void OnLoopChange(int from, int to)
        {
            if (loopType == LoopType.Yoyo) return;
            // Restart: rewind the nested tweens (last first), then play forward again.
            for (int i = sequencedTweens.Count - 1; i >= 0; i--)
            {
                Tween t = sequencedTweens[i];
                if (t.startupDone && t.elapsed > 0) RenderChild(t, 0);
            }
            lastTime = 0;
        }

        internal override void Render(float position)
        {
            float time = duration > 0 ? EaseManager.Evaluate(easeType, position / duration) * duration : (position < 0 ? 0 : duration);
            bool backwards = time < lastTime;
            int n = sequencedTweens.Count;
            for (int k = 0; k < n; k++)
            {
                Tween t = sequencedTweens[backwards ? n - 1 - k : k];
                if (!t.active) continue;
                float local = time - t.sequencedPosition;
                float full = t.sequencedEndPosition - t.sequencedPosition;
                if (local < 0)
                {
                    if (!t.startupDone || t.elapsed <= 0) continue;
                    local = 0;
                }
                if (local >= full - Epsilon)
                {
                    local = full;
                    if (t.isComplete) continue;
                }
                RenderChild(t, local);
            }
            lastTime = time;
        }

        static void RenderChild(Tween t, float local)
        {
            if (t.HasDestroyedTarget()) return;
            t.Goto(local);
        }

        internal void KillNested()
        {
            foreach (Tween t in sequencedTweens)
            {
                t.active = false;
                (t as Sequence)?.KillNested();
            }
        }
    }
}
