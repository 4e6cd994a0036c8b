/*
 * Shows one control-help panel at a time on a fading canvas and holds the PAUSE_MENU control lock
 * while it is open. Show takes the lock once, fades in and turns on only the help object for the
 * given type. Hide fades out, then _HideEnd releases the lock and resets the objects.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 操作指南UI
/// </summary>
public class UIControlGuide : SingletonMonoBehaviour<UIControlGuide>
{
    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas = null;

    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup = null;

    [Header("ヘルプオブジェクト一覧")]
    [SerializeField] private GameObject[] m_helpObjects = null;

    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime = 0f;

    // ヘルプの種類
    public enum ControlGuideType
    {
        /// <summary>
        /// m_helpObjects is indexed by this enum's order, so entry i must be the help for member i.
        /// </summary>
        DialLock,         // ダイヤル錠
        Phone,            // 電話
        ArcadeGame,       // アーケードゲーム
        EmblemPuzzle,     // 紋章パズル
        GimmickBoxPut,    // ボックスピース_設置
        GimmickBoxLook,   // ボックスピース_調べる
    }

    // 表示中か
    public bool IsShowing { get; private set; } = false;

    private void Start()
    {
        _Init();
        enabled = false;
    }

    // 初期化処理
    private void _Init()
    {
        m_canvasGroup.alpha = 0;
        for (int i = 0; i < m_helpObjects.Length; i++)
        {
            m_helpObjects[i].SetActive(false);
        }
        m_canvas.SetActive(false);
    }

    // 表示
    public void Show(ControlGuideType type)
    {
        // The lock is taken only on the first Show, so switching the shown type does not lock
        // twice.
        if (!IsShowing)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        }
        for(int i = 0; i < m_helpObjects.Length; i++)
        {
            if(i == (int)type)
            {
                m_helpObjects[i].SetActive(true);
            }
            else
            {
                m_helpObjects[i].SetActive(false);
            }
        }
        m_canvas.SetActive(true);
        // Killing a running fade-out keeps its _HideEnd from releasing the lock after a new Show.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1f, m_fadeTime).SetUpdate(true);
        IsShowing = true;
    }

    // 非表示
    public void Hide()
    {
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }
    private void _HideEnd()
    {
        if (IsShowing)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        }
        _Init();
        IsShowing = false;
    }
}
