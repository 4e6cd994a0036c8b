/*
 * Shows a scrollable credits panel. Show fades it in, Update scrolls it from vertical input until
 * UICancel fades it out, and Init then resets and disables it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// クレジットUI
/// </summary>
public class UICredits : MonoBehaviour
{
    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas = null;

    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup = null;

    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime = 0f;

    [Header("スクロールバー")]
    [SerializeField] private Scrollbar m_scrollBar = null;

    [Header("スクロール速度")]
    [SerializeField] private float m_scrollSpeed = 0f;

    private bool m_nowFading = false; // フェード中フラグ

    // 表示中か
    public bool IsShowing { get; private set; } = false;

    private void Start()
    {
        Init();
    }

    // 初期化
    public void Init()
    {
        m_canvasGroup.alpha = 0f;
        // The scrollbar is reset to 1 on every close, so each opening starts at the same position.
        m_scrollBar.value = 1f;
        m_canvas.SetActive(false);
        IsShowing = false;
        m_nowFading = false;
        // Disabling stops Update until Show enables it again.
        enabled = false;
    }

    private void Update()
    {
        // Input is ignored while either fade runs.
        if (IsShowing && !m_nowFading)
        {
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                _Hide();
            }
            else
            {
                // The value changes by axis times speed times frame time, clamped to 0..1. With
                // speed 0.5, axis 1 and deltaTime 0.02, it rises by 0.01 per frame. Unlike the
                // fades, this depends on Time.timeScale.
                m_scrollBar.value = Mathf.Clamp01(m_scrollBar.value + SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("UIVertical") * m_scrollSpeed * Time.deltaTime);
            }
        }
    }

    // 表示
    public void Show()
    {
        m_canvas.SetActive(true);
        m_nowFading = true;
        m_canvasGroup.DOFade(1f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);
        IsShowing = true;
        enabled = true;
    }
    private void _ShowEnd()
    {
        m_nowFading = false;
    }

    // 非表示
    private void _Hide()
    {
        m_nowFading = true;
        m_canvasGroup.DOFade(0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }
    private void _HideEnd()
    {
        Init();
    }
}
