// Stand-in for DOTween's EaseManager: Robert Penner's easing curves on a normalized time (0..1), DOTween's defaults.
using System;

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;   // DOTween.defaultEaseOvershootOrAmplitude
        const float TwoPi = (float)(Math.PI * 2);
        const float HalfPi = (float)(Math.PI * 0.5);

        /// <summary>
        /// Unlike DOTween's EaseManager.Evaluate, which takes elapsed time, duration, an overshoot
        /// or amplitude, a period and a custom ease function, this stub takes a time already
        /// divided by duration and always uses the default overshoot of 1.70158 and, for the
        /// elastic eases, a period of 0.3.
        /// </summary>
        internal static float Evaluate(Ease ease, float t)
        {
            float s = Overshoot;
            switch (ease)
            {
                // INTERNAL_Custom returns t here, where DOTween calls the tween's custom ease
                // function; Flash also returns t, and InFlash, InOutFlash and OutFlash get the
                // matching quad curves below, where DOTween runs its flash curves for all four.
                case Ease.Linear: case Ease.INTERNAL_Custom: case Ease.Flash: return t;
                case Ease.INTERNAL_Zero: return 1;
                case Ease.InSine: return -(float)Math.Cos(t * HalfPi) + 1;
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: case Ease.InFlash: return t * t;
                case Ease.InOutQuad: case Ease.InOutFlash:
                    t *= 2; if (t < 1) return 0.5f * t * t;
                    t -= 1; return -0.5f * (t * (t - 2) - 1);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InOutCubic:
                    t *= 2; if (t < 1) return 0.5f * t * t * t;
                    t -= 2; return 0.5f * (t * t * t + 2);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1; return -(t * t * t * t - 1);
                case Ease.InOutQuart:
                    t *= 2; if (t < 1) return 0.5f * t * t * t * t;
                    t -= 2; return -0.5f * (t * t * t * t - 2);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1; return t * t * t * t * t + 1;
                case Ease.InOutQuint:
                    t *= 2; if (t < 1) return 0.5f * t * t * t * t * t;
                    t -= 2; return 0.5f * (t * t * t * t * t + 2);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : -(float)Math.Pow(2, -10 * t) + 1;
                case Ease.InOutExpo:
                    if (t == 0) return 0;
                    if (t == 1) return 1;
                    t *= 2; if (t < 1) return 0.5f * (float)Math.Pow(2, 10 * (t - 1));
                    return 0.5f * (-(float)Math.Pow(2, -10 * (t - 1)) + 2);
                case Ease.InCirc: return -((float)Math.Sqrt(1 - t * t) - 1);
                case Ease.OutCirc: t -= 1; return (float)Math.Sqrt(1 - t * t);
                case Ease.InOutCirc:
                    t *= 2; if (t < 1) return -0.5f * ((float)Math.Sqrt(1 - t * t) - 1);
                    t -= 2; return 0.5f * ((float)Math.Sqrt(1 - t * t) + 1);
                case Ease.InElastic:
                {
                    if (t == 0) return 0;
                    if (t == 1) return 1;
                    float p = 0.3f, s0 = p / TwoPi * (float)Math.Asin(1 / s);
                    t -= 1;
                    return -(s * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s0) * TwoPi / p));
                }
                case Ease.OutElastic:
                {
                    if (t == 0) return 0;
                    if (t == 1) return 1;
                    float p = 0.3f, s1 = p / TwoPi * (float)Math.Asin(1 / s);
                    return s * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s1) * TwoPi / p) + 1;
                }
                case Ease.InOutElastic:
                {
                    if (t == 0) return 0;
                    t *= 2;
                    if (t == 2) return 1;
                    float p = 0.3f * 1.5f, s2 = p / TwoPi * (float)Math.Asin(1 / s);
                    if (t < 1) { t -= 1; return -0.5f * (s * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s2) * TwoPi / p)); }
                    t -= 1;
                    return s * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s2) * TwoPi / p) * 0.5f + 1;
                }
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2; if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2; return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                case Ease.InBounce: return 1 - BounceOut(1 - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce:
                    if (t < 0.5f) return (1 - BounceOut(1 - t * 2)) * 0.5f;
                    return BounceOut(t * 2 - 1) * 0.5f + 0.5f;
                default: // Unset, OutQuad, OutFlash: DOTween's fallback is OutQuad
                    return -t * (t - 2);
            }
        }

        static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}
