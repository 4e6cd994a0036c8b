// Stand-in for DOTween's Audio module (DOTweenModuleAudio): AudioSource volume/pitch shortcuts and AudioMixer.DOKill.
using UnityEngine;
using UnityEngine.Audio;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0) endValue = 0; else if (endValue > 1) endValue = 1;
            return TweenFactory.Float(target, () => target.volume, x => target.volume = x, endValue, duration);
        }

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.pitch, x => target.pitch = x, endValue, duration);
        }

        public static int DOKill(this AudioMixer target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
