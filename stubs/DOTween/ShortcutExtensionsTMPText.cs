// Stand-in for DOTween Pro's TextMeshPro shortcuts (ShortcutExtensionsTMPText): colour, alpha and font size of a TMP_Text.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return TweenFactory.Color(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.color.a,
                a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFontSize(this TMP_Text target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.fontSize, x => target.fontSize = x, endValue, duration);
        }
    }
}
