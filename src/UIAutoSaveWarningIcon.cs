/*
 * Plays a one-shot "saving" animation on two canvas groups each time the object is enabled. The
 * icon fades in, holds, then fades out, while the light fades to a base alpha, swings around it a
 * set number of times, then fades out. The two sequences are built in the same call and run side
 * by side, independent of each other. Every tween and both sequences use unscaled time, so the
 * animation still plays while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIAutoSaveWarningIcon : MonoBehaviour
{
    /// <summary>
    /// カンバスグループ(アイコン)
    /// </summary>
    [Header("カンバスグループ(アイコン)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupIcon;

    /// <summary>
    /// カンバスグループ(光)
    /// </summary>
    [Header("カンバスグループ(光)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupLight;

    /// <summary>
    /// アイコンのフェード時間(開始)
    /// </summary>
    [Header("アイコンのフェード時間(開始)")]
    [SerializeField]
    private float m_iconFadeTimeIn = 0f;

    /// <summary>
    /// アイコンの遷移タイプ(開始)
    /// </summary>
    [Header("アイコンの遷移タイプ(開始)")]
    [SerializeField]
    private Ease m_iconEaseIn;

    /// <summary>
    /// アイコンのフェード時間(終了)
    /// </summary>
    [Header("アイコンのフェード時間(終了)")]
    [SerializeField]
    private float m_iconFadeTimeOut = 0f;

    /// <summary>
    /// アイコンの遷移タイプ(終了)
    /// </summary>
    [Header("アイコンの遷移タイプ(開始)")]
    [SerializeField]
    private Ease m_iconEaseOut;

    /// <summary>
    /// アイコンの表示時間
    /// </summary>
    [Header("アイコンの表示時間")]
    [SerializeField]
    private float m_iconStayTime = 0f;

    /// <summary>
    /// 光のフェード時間(開始)
    /// </summary>
    [Header("光のフェード時間(開始)")]
    [SerializeField]
    private float m_lightFadeTimeIn = 0f;

    /// <summary>
    /// 光の遷移タイプ(開始)
    /// </summary>
    [Header("光の遷移タイプ(開始)")]
    [SerializeField]
    private Ease m_lightEaseIn;

    /// <summary>
    /// 光のフェード時間(終了)
    /// </summary>
    [Header("光のフェード時間(終了)")]
    [SerializeField]
    private float m_lightFadeTimeOut = 0f;

    /// <summary>
    /// 光の遷移タイプ(終了)
    /// </summary>
    [Header("光の遷移タイプ(終了)")]
    [SerializeField]
    private Ease m_lightEaseOut;

    /// <summary>
    /// 光の透明度
    /// </summary>
    [Header("光の透明度")]
    [SerializeField]
    private float m_lightAlpha = 0f;

    /// <summary>
    /// 光の透明度の振幅
    /// </summary>
    [Header("光の透明度の振幅")]
    [SerializeField]
    private float m_lightAlphaAmplitude = 0f;

    /// <summary>
    /// 光の透明度の周期
    /// </summary>
    [Header("光の透明度の周期")]
    [SerializeField]
    private float m_lightAlphaPeriod = 0f;

    /// <summary>
    /// 光の振動の繰り返し回数
    /// </summary>
    [Header("光の振動の繰り返し回数")]
    [SerializeField]
    private float m_lightBlinkNum = 0;

    /// <summary>
    /// アクティブになった時の処理
    /// </summary>
    private void OnEnable()
    {
        // 初期設定
        m_canvasGroupIcon.alpha = 0f;
        // Both groups start fully transparent so the fade-ins always begin from invisible,
        // whatever alpha a previous activation left behind.
        m_canvasGroupLight.alpha = 0f;

        // セーブ中アイコン表示
        ShowSavingIcon();
    }

    /// <summary>
    /// セーブ中アイコン表示
    /// </summary>
    public void ShowSavingIcon()
    {
        // アイコンアニメーション
        Sequence sqFadeIcon = DOTween.Sequence();
        // Marking the sequence unscaled as well as each tween keeps the whole timeline running
        // during a pause.
        sqFadeIcon.SetUpdate(true);
        sqFadeIcon.Append(
            m_canvasGroupIcon.DOFade(1.0f, m_iconFadeTimeIn)
            .SetEase(m_iconEaseIn).SetUpdate(true));
        // The delay is inserted before the fade-out inside the sequence, so the icon's total time
        // is in + stay + out, for example 0.2 + 1.0 + 0.3 = 1.5 seconds.
        sqFadeIcon.Append(
           m_canvasGroupIcon.DOFade(0.0f, m_iconFadeTimeOut)
            .SetEase(m_iconEaseOut).SetUpdate(true).SetDelay(m_iconStayTime));

        // 光アニメーション
        Sequence sqFadeLight = DOTween.Sequence();
        sqFadeLight.SetUpdate(true);
        sqFadeLight.Append(
            m_canvasGroupLight.DOFade(m_lightAlpha, m_lightFadeTimeIn)
            .SetEase(m_lightEaseIn).SetUpdate(true));

        // The int counter is compared with a float, so a count of 2.5 gives three swings (n = 0,
        // 1, 2), and zero or less gives none.
        for (int n = 0; n < m_lightBlinkNum; n++)
        {
            // One swing is a quarter period up, a half period down and a quarter period back, for
            // example base 0.5, amplitude 0.2, period 1.0 gives 0.7 over 0.25 s, 0.3 over 0.5 s,
            // then 0.5 over 0.25 s.
            sqFadeLight.Append(
                 m_canvasGroupLight.DOFade(m_lightAlpha + m_lightAlphaAmplitude, m_lightAlphaPeriod / 4.0f)
                .SetEase(Ease.OutSine).SetUpdate(true));
            sqFadeLight.Append(
                m_canvasGroupLight.DOFade(m_lightAlpha - m_lightAlphaAmplitude, m_lightAlphaPeriod / 2.0f)
                .SetEase(Ease.InOutSine).SetUpdate(true));
            sqFadeLight.Append(
                m_canvasGroupLight.DOFade(m_lightAlpha, m_lightAlphaPeriod / 4.0f)
                .SetEase(Ease.InSine).SetUpdate(true));
        }
        // The fade to zero comes after all swings, so the light's total time is in + count ×
        // period + out.
        sqFadeLight.Append(
            m_canvasGroupLight.DOFade(0.0f, m_lightFadeTimeOut)
            .SetEase(m_lightEaseOut).SetUpdate(true));
    }
}
