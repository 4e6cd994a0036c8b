/*
 * Computes the normalized scroll position that brings a target's center to the middle of the
 * viewport. It then either sets that position at once or tweens to it with DOTween on unscaled
 * time. Both entry points first kill running tweens and inertia so nothing fights the new
 * position. Axes that cannot scroll keep their current value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ScrollRectの拡張
/// </summary>
public static class ScrollRectExtension
{
    /// <summary>
    /// 対象が表示領域の中央に来るようにスクロールする
    /// </summary>
    public static void ScrollToCentering(this ScrollRect scrollRect, GameObject target)
    {
        // Without killing tweens and stopping inertia, an earlier tween or leftover velocity would
        // move the view away again.
        scrollRect.DOKill();
        scrollRect.StopMovement();
        scrollRect.normalizedPosition = _GetCenteringPosition(scrollRect, target);
    }

    /// <summary>
    /// 対象が表示領域の中央に来るように時間をかけてスクロールする
    /// </summary>
    public static void ScrollToCenteringMove(this ScrollRect scrollRect, GameObject target, float time)
    {
        scrollRect.DOKill();
        scrollRect.StopMovement();
        // SetUpdate(true) uses unscaled time, so the scroll still moves while timeScale is 0.
        scrollRect.DONormalizedPos(_GetCenteringPosition(scrollRect, target), time).SetEase(Ease.OutQuad).SetUpdate(true);
    }

    /// <summary>
    /// 中央に来る正規化位置を計算
    /// </summary>
    private static Vector2 _GetCenteringPosition(ScrollRect scrollRect, GameObject target)
    {
        Vector2 result = scrollRect.normalizedPosition;
        RectTransform content = scrollRect.content;
        RectTransform targetRect = target.transform as RectTransform;
        // Returns the current position unchanged when there is no content or the target has no
        // RectTransform.
        if (content == null || targetRect == null)
        {
            return result;
        }
        // Without a viewport, the ScrollRect's own rect is the visible area.
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;

        // コンテンツ座標系での対象の中心
        Vector3 center = content.InverseTransformPoint(targetRect.TransformPoint(targetRect.rect.center));
        Rect contentRect = content.rect;
        Rect viewRect = viewport.rect;

        // 横(0=左端、1=右端)
        float scrollWidth = contentRect.width - viewRect.width;
        // Only content wider than the view can scroll; otherwise the current x is kept.
        if (scrollRect.horizontal && scrollWidth > 0.0f)
        {
            // Example: content xMin −500, width 1000, view 400, target x 0 gives left = 300; 300 /
            // 600 = 0.5.
            float left = center.x - contentRect.xMin - viewRect.width * 0.5f;
            result.x = Mathf.Clamp01(left / scrollWidth);
        }

        // 縦(0=下端、1=上端)
        float scrollHeight = contentRect.height - viewRect.height;
        if (scrollRect.vertical && scrollHeight > 0.0f)
        {
            float top = contentRect.yMax - center.y - viewRect.height * 0.5f;
            // Flipped because normalized y is 1 at the top: a target at the very top gives top ≤
            // 0, so y = 1.
            result.y = 1.0f - Mathf.Clamp01(top / scrollHeight);
        }
        return result;
    }
}
