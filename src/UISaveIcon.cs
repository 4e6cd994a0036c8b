/*
 * Plays a save indicator by fading an icon in and out while a separate light layer pulses its
 * alpha. Start hides both canvas groups. Each call to ShowSavingIcon kills the previous sequences
 * by their ids before building new ones, so repeated calls restart the animation rather than
 * stacking it. Both sequences run independently of Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//セーブアイコンの処理
public class UISaveIcon : SingletonMonoBehaviour<UISaveIcon>
{
    [Header("カンバスグループ(アイコン)")]
    [SerializeField] private CanvasGroup m_canvasGroupIcon;

    [Header("カンバスグループ(光)")]
    [SerializeField] private CanvasGroup m_canvasGroupLight;

    [Header("アイコンのフェード時間(開始)")]
    [SerializeField] private float m_iconFadeTimeIn;

    [Header("アイコンの遷移タイプ(開始)")]
    [SerializeField] private Ease m_iconEaseIn;

    [Header("アイコンのフェード時間(終了)")]
    [SerializeField] private float m_iconFadeTimeOut;

    [Header("アイコンの遷移タイプ(開始)")]
    [SerializeField] private Ease m_iconEaseOut;

    [Header("アイコンの表示時間")]
    [SerializeField] private float m_iconStayTime;

    [Header("光のフェード時間(開始)")]
    [SerializeField] private float m_lightFadeTimeIn;

    [Header("光の遷移タイプ(開始)")]
    [SerializeField] private Ease m_lightEaseIn;

    [Header("光のフェード時間(終了)")]
    [SerializeField] private float m_lightFadeTimeOut;

    [Header("光の遷移タイプ(終了)")]
    [SerializeField] private Ease m_lightEaseOut;

    [Header("光の透明度")]
    [SerializeField] private float m_lightAlpha;

    /// <summary>
    /// The light swings this far above and below m_lightAlpha during each blink.
    /// </summary>
    [Header("光の透明度の振幅")]
    [SerializeField] private float m_lightAlphaAmplitude;

    /// <summary>
    /// Duration of one blink, split into quarter, half and quarter segments below.
    /// </summary>
    [Header("光の透明度の周期")]
    [SerializeField] private float m_lightAlphaPeriod;

    [Header("光の振動の繰り返し回数")]
    [SerializeField] private float m_lightBlinkNum;

    private void Start()
    {
        m_canvasGroupIcon.alpha = 0;
        m_canvasGroupLight.alpha = 0;
    }

    /// <summary>
    /// セーブアイコンを表示
    /// </summary>
    public void ShowSavingIcon()
    {
        //アイコンをフェードし
        DOTween.Kill("SaveIcon");
        Sequence seq = DOTween.Sequence().SetId("SaveIcon").SetUpdate(true);
        seq.Append(m_canvasGroupIcon.DOFade(1, m_iconFadeTimeIn).SetEase(m_iconEaseIn).SetUpdate(true));
        // SetDelay inside the sequence holds the icon at full opacity for m_iconStayTime before
        // the fade-out starts.
        seq.Append(m_canvasGroupIcon.DOFade(0, m_iconFadeTimeOut).SetEase(m_iconEaseOut).SetUpdate(true).SetDelay(m_iconStayTime));

        //光を瞬かして
        DOTween.Kill("SaveIconLight");
        Sequence lightSeq = DOTween.Sequence().SetId("SaveIconLight").SetUpdate(true); ;
        lightSeq.Append(m_canvasGroupLight.DOFade(m_lightAlpha, m_lightFadeTimeIn).SetEase(m_lightEaseIn).SetUpdate(true));
        // The count is a float, so a fractional value rounds up: 2.5 runs the loop for i = 0, 1
        // and 2.
        for(int i = 0; i < m_lightBlinkNum; i ++)
        {
            // One blink: with alpha 0.5, amplitude 0.2 and period 1, the light goes from 0.5 to
            // 0.7 in 0.25 s, down to 0.3 in 0.5 s, and back to 0.5 in 0.25 s.
            lightSeq.Append(m_canvasGroupLight.DOFade(m_lightAlpha + m_lightAlphaAmplitude, m_lightAlphaPeriod/4).SetEase(Ease.OutSine).SetUpdate(true));
            lightSeq.Append(m_canvasGroupLight.DOFade(m_lightAlpha - m_lightAlphaAmplitude, m_lightAlphaPeriod/2).SetEase(Ease.InOutSine).SetUpdate(true));
            lightSeq.Append(m_canvasGroupLight.DOFade(m_lightAlpha, m_lightAlphaPeriod/4).SetEase(Ease.InSine).SetUpdate(true));
        }
        lightSeq.Append(m_canvasGroupLight.DOFade(0, m_lightFadeTimeOut).SetEase(m_lightEaseOut).SetUpdate(true));

    }
}
