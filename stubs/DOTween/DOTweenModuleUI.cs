// Stand-in for DOTween's UI module (DOTweenModuleUI): shortcuts on Image, CanvasGroup, Slider, LayoutElement and
// RectTransform (anchoredPosition, sizeDelta) that the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return TweenFactory.Color(target, () => target.color, x => target.color = x, endValue, duration);
        }

        // Alpha only: the other channels stay as they are when each frame is applied.
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.color.a,
                a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1) endValue = 1; else if (endValue < 0) endValue = 0;
            return TweenFactory.Float(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Float(target, () => target.value, x => target.value = ShortcutExtensions.Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2(target, () => new Vector2(target.minWidth, target.minHeight), x =>
            {
                x = ShortcutExtensions.Snap(x, snapping);
                target.minWidth = x.x;
                target.minHeight = x.y;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2(target, () => target.anchoredPosition, x => target.anchoredPosition = ShortcutExtensions.Snap(x, snapping), endValue, duration);
        }

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2(target, () => target.normalizedPosition, x => target.normalizedPosition = ShortcutExtensions.Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Float(target, () => target.anchoredPosition.y,
                y => { Vector2 p = target.anchoredPosition; p.y = ShortcutExtensions.Snap(y, snapping); target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2(target, () => target.sizeDelta, x => target.sizeDelta = ShortcutExtensions.Snap(x, snapping), endValue, duration);
        }
    }
}
