/*
 * Fades the alpha of the Image on this object with DOTween and tracks whether a fade is running.
 * Init must cache the Image before any other call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : SingletonMonoBehaviour<FadeController>
{
    public bool IsFading { get; private set; }

    private Image m_fadeImage;

    public bool IsCleared()
    {
        // Approximately tolerates small float error, so the alpha left at the end of a fade counts
        // as fully cleared or covered.
        if (Mathf.Approximately(m_fadeImage.color.a, 0.0f))
        {
            return true;
        }
        return false;
    }

    public bool IsCovered()
    {
        if (Mathf.Approximately(m_fadeImage.color.a, 1.0f))
        {
            return true;
        }
        return false;
    }

    public float GetAlpha()
    {
        return m_fadeImage.color.a;
    }

    public void Init()
    {
        m_fadeImage = GetComponent<Image>();
    }

    public void FadeIn(Ease easeType, bool isRealTime, float fadeTime, Color fadeColor)
    {
        // Killing the image's tweens first stops any fade still running, so a new fade never
        // fights an opposite one over alpha.
        DOTween.Kill(m_fadeImage);
        // Only the RGB comes from fadeColor; the current alpha is kept, so the tween continues
        // from wherever a stopped fade left off.
        m_fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, m_fadeImage.color.a);
        IsFading = true;
        m_fadeImage.DOFade(0.0f, fadeTime).
            SetEase(easeType).
            SetUpdate(isRealTime).
            OnComplete(_EndFadeScreen);
    }

    public void FadeOut(Ease easeType, bool isRealTime, float fadeTime, Color fadeColor)
    {
        DOTween.Kill(m_fadeImage);
        m_fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, m_fadeImage.color.a);
        IsFading = true;
        m_fadeImage.DOFade(1.0f, fadeTime).
            SetEase(easeType).
            SetUpdate(isRealTime).
            OnComplete(_EndFadeScreen);
    }

    private void _EndFadeScreen()
    {
        IsFading = false;
    }
}
