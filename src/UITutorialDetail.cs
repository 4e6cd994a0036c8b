/*
 * Runs a paged tutorial panel: Show instantiates every page prefab of the chosen entry under one
 * parent and locks player, camera and pause menu. When eventDriven is set, Show also pauses sound
 * and time and dims the other caption, item and simple tutorial UIs. Update reads paging and
 * cancel input only while the panel is shown and no fade is running, and each page change goes
 * through _UpdatePage. Closing is allowed once the last page has been reached. Hide fades out, and
 * _HideEnd undoes the locks and pausing before _Init clears everything and disables the component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// チュートリアル【詳細】UIクラス
/// </summary>
public class UITutorialDetail : SingletonMonoBehaviour<UITutorialDetail>
{
    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas = null;
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup = null;
    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime = 0;
    [Header("見出しテキスト")]
    [SerializeField]
    private TextMeshProUGUI m_headerText = null;
    [Header("ページテキスト【現在】")]
    [SerializeField]
    private TextMeshProUGUI m_nowPageText = null;
    [Header("ページテキスト【最大】")]
    [SerializeField]
    private TextMeshProUGUI m_maxPageText = null;
    [Header("ページ送り表示【前】")]
    [SerializeField]
    private Image[] m_prevPage = null;
    [Header("ページ送り表示【次】")]
    [SerializeField]
    private Image[] m_nextPage = null;
    [Header("コンテンツ親オブジェクト")]
    [SerializeField]
    private Transform m_contentsParent = null;
    [Header("ページ表示")]
    [SerializeField]
    private GameObject[] m_pageGuide = null;
    [Header("ヘルプ表示【進む】")]
    [SerializeField]
    private GameObject[] m_nextGuide = null;
    [Header("ヘルプ表示【閉じる】")]
    [SerializeField]
    private GameObject[] m_closeGuide = null;
    [Header("チュートリアル一覧")]
    [SerializeField]
    private TutorialDetailData[] m_tutorials = null;

    /// <summary>
    /// True from the start of a fade until its OnComplete, and Update ignores all input while it is
    /// set.
    /// </summary>
    private bool m_nowFading = false;
    /// <summary>
    /// Set only by _UpdatePage on reaching the last page, and cleared again by Show and _Init.
    /// </summary>
    private bool m_closeEnabled = false;
    /// <summary>
    /// Remembered from Show so that Hide and _HideEnd undo only what Show did for event-driven
    /// calls.
    /// </summary>
    private bool m_eventDriven = false;

    private TutorialDetailType m_type = TutorialDetailType.UseItem;
    /// <summary>
    /// Zero-based; the page counter shows m_page + 1.
    /// </summary>
    private int m_page = 0;

    public bool IsShowing { get; private set; } = false;



    void Start()
    {
        _Init();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void _Init()
    {
        m_headerText.SetText("");

        foreach (GameObject pageGuide in m_pageGuide)
        {
            pageGuide.SetActive(false);
        }

        foreach (GameObject closeGuide in m_closeGuide)
        {
            closeGuide.SetActive(false);
        }

        // Removes the page instances Show created, so the next Show starts from an empty parent.
        foreach (Transform child in m_contentsParent)
        {
            Destroy(child.gameObject);
        }

        m_canvasGroup.alpha = 0.0f;
        m_canvas.SetActive(false);

        m_nowFading = false;
        m_closeEnabled = false;
        m_eventDriven = false;

        m_type = TutorialDetailType.UseItem;
        m_page = 0;

        IsShowing = false;
        // Disabling the component stops Update until Show enables it again.
        enabled = false;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // UIが表示されていて、閉じていないとき
        if ((IsShowing) && (!m_nowFading))
        {
            // Cancel takes priority over paging, and it only works after the last page has been
            // shown once.
            if ((m_closeEnabled) && (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")))
            {
                // 決定音を再生
                SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

                // 非表示
                Hide();
            }
            else if (m_tutorials[(int)m_type].m_pageObjects.Count >= 2)
            {
                if (m_page > 0)
                {
                    if ((SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButtonDown("UIHorizontal")) ||
                        (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIPrevTab")))
                    {
                        // カーソル移動音を再生
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);

                        // Returning here keeps a prev and a next press in the same frame from both
                        // applying.
                        _UpdatePage((m_page - 1));
                        return;
                    }
                }
                if (m_page < (m_tutorials[(int)m_type].m_pageObjects.Count - 1))
                {
                    // Submit also advances, but on the last page this branch is skipped, so only
                    // cancel closes the panel.
                    if ((SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIHorizontal")) ||
                        (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UINextTab")) ||
                        (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UISubmit")))
                    {
                        // カーソル移動音を再生
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);

                        _UpdatePage((m_page + 1));
                    }
                }
            }
        }
    }

    /// <summary>
    /// UI表示処理
    /// </summary>
    /// <param name="type">種類</param>
    /// <param name="eventDriven">イベント駆動型か</param>
    public void Show(TutorialDetailType type, bool eventDriven = false)
    {
        // プレイヤーとカメラとポーズメニューを操作不可にする
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // イベント駆動型UIだったとき
        if (eventDriven)
        {
            // 鳴っている全てのSE、ボイスポーズ
            AudioManager.Instance.PauseAllSeAndVoice();

            // 時間速度をゼロにする
            TimeController.Instance.ChangeTimeScale(0.0f, 0.0f);
        }


        // The enum value selects the entry in m_tutorials by index.
        m_type = type;

        foreach (GameObject pageObject in m_tutorials[(int)m_type].m_pageObjects)
        {
            // Placing each instance last keeps its sibling index equal to its position in
            // m_pageObjects, which _UpdatePage uses to choose the visible page.
            Instantiate(pageObject, m_contentsParent).transform.SetAsLastSibling();
        }

        if (m_tutorials[(int)m_type].m_pageObjects.Count >= 2)
        {
            foreach (GameObject pageGuide in m_pageGuide)
            {
                pageGuide.SetActive(true);
            }
        }

        // The page total is written once here, and _UpdatePage only changes the current number.
        m_maxPageText.SetText(m_tutorials[(int)m_type].m_pageObjects.Count.ToString());


        m_closeEnabled = false;
        // Resets close to disabled before the first page is shown; a one-page tutorial becomes
        // closable at once, because page 0 is also its last.
        _UpdatePage(0);

        // チュートリアルSEを再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Tutorial);

        m_canvas.SetActive(true);
        m_nowFading = true;
        if (eventDriven)
        {
            // These UIs fade out over half the panel's fade time, so they are gone before the
            // panel is fully visible.
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, (m_fadeTime * 0.5f));
            SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(false, (m_fadeTime * 0.5f));
            SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(false, (m_fadeTime * 0.5f));
        }
        m_canvasGroup.DOKill();
        // SetUpdate(true) runs the fade on unscaled time, so it still completes when Show has set
        // the time scale to zero.
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);
        m_eventDriven = eventDriven;
        IsShowing = true;
        enabled = true;
    }

    /// <summary>
    /// UI表示終了処理
    /// </summary>
    private void _ShowEnd()
    {
        m_nowFading = false;
    }

    /// <summary>
    /// UI非表示処理
    /// </summary>
    public void Hide()
    {
        // Blocks input during the fade-out. IsShowing stays true until _Init runs.
        m_nowFading = true;
        if (m_eventDriven)
        {
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, (m_fadeTime * 0.5f));
            SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, (m_fadeTime * 0.5f));
            SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, (m_fadeTime * 0.5f));
        }
        // The fade-out also uses unscaled time, so it completes while time is paused and _HideEnd
        // can restore the time scale.
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }

    /// <summary>
    /// UI非表示終了処理
    /// </summary>
    private void _HideEnd()
    {
        // プレイヤーとカメラとポーズメニューを操作可にする
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // イベント駆動型UIだったとき
        if (m_eventDriven)
        {
            // 全てのSE、ボイスを再開
            AudioManager.Instance.ResumeAllSeAndVoice();

            // 時間速度をもとに戻す
            TimeController.Instance.ChangeTimeScale(1.0f, 0.0f);
        }

        // Resets all fields, destroys the page instances and disables the component, ready for the
        // next Show.
        _Init();
    }

    /// <summary>
    /// ページ 更新処理
    /// </summary>
    /// <param name="page">ページ番号</param>
    private void _UpdatePage(int page)
    {
        m_page = page;

        // m_headerLabels is indexed by page, so it needs at least as many entries as
        // m_pageObjects.
        m_headerText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.System, m_tutorials[(int)m_type].m_headerLabels[m_page]));
        m_nowPageText.SetText((m_page + 1).ToString());

        // Shows only the child whose sibling index equals m_page; for example, with three pages
        // and m_page 1, only the second instance is active.
        foreach (Transform child in m_contentsParent)
        {
            // 現在ページのとき
            if (child.GetSiblingIndex() == m_page)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }

        // Arrows and the next guide are updated only for multi-page tutorials; with one page they
        // keep whatever state they had.
        if (m_tutorials[(int)m_type].m_pageObjects.Count >= 2)
        {
            if (m_page < (m_tutorials[(int)m_type].m_pageObjects.Count - 1))
            {
                foreach (GameObject nextGuide in m_nextGuide)
                {
                    nextGuide.SetActive(true);
                }
                foreach (Image nextPage in m_nextPage)
                {
                    nextPage.enabled = true;
                }
            }
            else
            {
                foreach (GameObject nextGuide in m_nextGuide)
                {
                    nextGuide.SetActive(false);
                }
                foreach (Image nextPage in m_nextPage)
                {
                    nextPage.enabled = false;
                }
            }


            if (m_page > 0)
            {
                foreach (Image prevPage in m_prevPage)
                {
                    prevPage.enabled = true;
                }
            }
            else
            {
                foreach (Image prevPage in m_prevPage)
                {
                    prevPage.enabled = false;
                }
            }
        }

        // Only the last page enables closing. Paging back afterwards leaves closing enabled,
        // because nothing here clears it.
        if (m_page == (m_tutorials[(int)m_type].m_pageObjects.Count - 1))
        {
            m_closeEnabled = true;

            foreach (GameObject closeGuide in m_closeGuide)
            {
                closeGuide.SetActive(true);
            }
        }
    }



    #region 【列挙型、内部アクセスクラス】

    /// <summary>
    /// チュートリアル_詳細_種類 列挙型
    /// </summary>
    public enum TutorialDetailType
    {
        // アイテム使用方法
        UseItem,
        // 持ち物
        Inventory,
        // 覚書
        Save,
        // お守りの札
        Talisman,
        // 敵
        Enemy,
        // 懐中電灯
        Flashlight,
        // 骨董店
        Shop,
        // ボーナスコンテンツ【詳細】
        BonusContents,
    }

    /// <summary>
    /// チュートリアルデータ クラス
    /// </summary>
    [System.Serializable]
    public class TutorialDetailData
    {
        public string[] m_headerLabels = null;
        public List<GameObject> m_pageObjects = null;
    }

    #endregion
}
