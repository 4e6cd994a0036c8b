/*
 * Runs a single confirmation panel with yes/no, hold yes/no or OK choices and reports the answer
 * through TemporaryData.m_confirmStatus. ShowConfirm fills the texts, shows the buttons for the
 * chosen ConfirmType and fades the canvas in. Only when that fade ends does _ShowEnd make the
 * buttons interactable and select a default. Decide can be called from outside or from the
 * UICancel input in Update. It writes NO, YES or OK and, unless the parameters keep the panel,
 * fades it out so _HideEnd can call Init, which resets everything and disables the component.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// 選択肢UI
/// </summary>
public class UIConfirm : SingletonMonoBehaviour<UIConfirm>
{
    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas = null;

    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup = null;

    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime = 0f;

    [Header("見出しオブジェクト")]
    [SerializeField] private GameObject m_headerObj = null;

    [Header("見出しテキスト")]
    [SerializeField] private TextMeshProUGUI m_headerText = null;

    [Header("ラインオブジェクト")]
    [SerializeField] private GameObject m_lineObj = null;

    [Header("説明テキスト")]
    [SerializeField] private TextMeshProUGUI m_descriptionText = null;

    [Header("ボタン項目")]
    [SerializeField] private NsButton[] m_buttons = null;

    [Header("ボタンテキスト")]
    [SerializeField] private TextMeshProUGUI[] m_buttonTexts = null;

    [Header("ヘルプ表示【選択】")]
    [SerializeField] private GameObject[] m_selectButton = null;

    [Header("ヘルプ表示【閉じる】")]
    [SerializeField] private GameObject[] m_closeButton = null;

    // 項目タイプ
    public enum ConfirmType
    {
        YesOrNo,     // はい・いいえ
        HoldYesOrNo, // 押してはい・いいえ
        OK,          // OK
    }

    // パラメータ
    public class ConfirmParam
    {
        public ConfirmType m_type = ConfirmType.YesOrNo;
        /// <summary>
        /// The keepShowing flags stop Decide from hiding the panel for that answer.
        /// </summary>
        public bool m_keepShowingNo = false;
        public bool m_keepShowingYes = false;
        public bool m_keepShowingOk = false;
        /// <summary>
        /// The keepMouseCursor flags are passed to ShowMouseCursor when that answer is chosen.
        /// </summary>
        public bool m_keepMouseCursorNo = false;
        public bool m_keepMouseCursorYes = false;
        public bool m_keepMouseCursorOk = false;
    }

    private ConfirmParam m_param = null;          // パラメータ
    private bool m_nowFading = false;             // フェード中フラグ
    /// <summary>
    /// Decide clears this, so cancel input works at most once per ShowConfirm.
    /// </summary>
    private bool m_enableButtonCancel = false;    // ボタンキャンセル有効化フラグ
    /// <summary>
    /// Update sets this just before calling Decide, so Decide plays the cancel sound instead of the
    /// decide sound; Decide clears it again.
    /// </summary>
    private bool m_buttonCancelFlag = false;      // このフラグが立っていたらボタンキャンセル
    /// <summary>
    /// ShowConfirm sets this, so the first Select after each show plays no cursor sound.
    /// </summary>
    private bool m_skipCursorSeFlag = false;      // カーソルSE再生を飛ばすフラグ

    // 表示中か
    public bool IsShowing { get; private set; } = false;

    private void Start()
    {
        Init();
    }

    // 初期化
    public void Init()
    {
        m_headerObj.SetActive(false);
        m_lineObj.SetActive(false);
        m_headerText.SetText("");
        m_descriptionText.SetText("");
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].interactable = false;
            m_buttons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < m_selectButton.Length; i++)
        {
            m_selectButton[i].SetActive(false);
        }
        for (int i = 0; i < m_closeButton.Length; i++)
        {
            m_closeButton[i].SetActive(false);
        }
        m_canvasGroup.alpha = 0f;
        m_canvas.SetActive(false);
        m_nowFading = false;
        m_enableButtonCancel = false;
        m_buttonCancelFlag = false;
        IsShowing = false;
        // NONE means no answer is pending; ShowConfirm sets SHOW and Decide replaces it with the
        // answer.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.NONE;
        // Disabling stops Update from polling cancel input while the panel is hidden.
        enabled = false;
    }

    private void Update()
    {
        // Cancel is ignored during either fade and once Decide has run.
        if (IsShowing && !m_nowFading && m_enableButtonCancel) 
        {
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
            {
                m_enableButtonCancel = false;
                m_buttonCancelFlag = true;

                // ConfirmType.OK is the third member, so this calls Decide(2) and records OK; the
                // other types cancel as answer 0, which records NO.
                if (m_param.m_type == ConfirmType.OK)
                {
                    Decide((int)ConfirmType.OK);
                }
                else
                {
                    Decide(0);
                }
            }
        }
    }

    // 表示
    public void ShowConfirm(string headerKey, string descriptionKey, ConfirmParam param, bool enableButtonCancel, bool plainTextFlag = false, TextManager.TextCategory textCategory = TextManager.TextCategory.System)
    {
        m_headerText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(textCategory, headerKey));
        // An empty header text hides both the header and its divider line.
        if (m_headerText.text != "")
        {
            m_headerObj.SetActive(true);
            m_lineObj.SetActive(true);
        }
        else
        {
            m_headerObj.SetActive(false);
            m_lineObj.SetActive(false);
        }
        // With plainTextFlag the description argument is shown as literal text instead of being
        // looked up.
        if (plainTextFlag)
        {
            m_descriptionText.SetText(descriptionKey);
        }
        else
        {
            m_descriptionText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(textCategory, descriptionKey));
        }
        m_param = param;
        m_enableButtonCancel = enableButtonCancel;
        // All buttons are hidden and made non-interactable first, and only the set for m_type is
        // shown below; they stay non-interactable until the fade-in ends.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].interactable = false;
            m_buttons[i].gameObject.SetActive(false);
        }
        if (enableButtonCancel)
        {
            for (int i = 0; i < m_closeButton.Length; i++)
            {
                m_closeButton[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < m_closeButton.Length; i++)
            {
                m_closeButton[i].SetActive(false);
            }
        }
        // The switch indexes m_buttons up to 4, so the array needs at least five entries: 0 and 1
        // for YesOrNo, 2 and 3 for HoldYesOrNo, 4 for OK. Select help is hidden for OK.
        switch (m_param.m_type)
        {
            case ConfirmType.YesOrNo:
                m_buttons[0].gameObject.SetActive(true);
                m_buttons[1].gameObject.SetActive(true);
                for (int i = 0; i < m_selectButton.Length; i++)
                {
                    m_selectButton[i].SetActive(true);
                }
                break;
            case ConfirmType.HoldYesOrNo:
                m_buttons[2].gameObject.SetActive(true);
                m_buttons[3].gameObject.SetActive(true);
                for (int i = 0; i < m_selectButton.Length; i++)
                {
                    m_selectButton[i].SetActive(true);
                }
                break;
            case ConfirmType.OK:
                m_buttons[4].gameObject.SetActive(true);
                for (int i = 0; i < m_selectButton.Length; i++)
                {
                    m_selectButton[i].SetActive(false);
                }
                break;
        }
        m_canvas.SetActive(true);
        m_nowFading = true;
        // Killing running tweens first drops a pending fade-out, so its _HideEnd cannot reset the
        // panel after it has been reopened. SetUpdate(true) makes the fade ignore Time.timeScale.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);
        IsShowing = true;
        m_skipCursorSeFlag = true;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.SHOW;
        enabled = true;
    }
    /// <summary>
    /// Runs when the fade-in finishes: shows the mouse cursor, makes every button interactable and
    /// focuses the first button of the active set, using the same indexes as ShowConfirm.
    /// </summary>
    private void _ShowEnd()
    {
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(true);
        m_nowFading = false;
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].interactable = true;
        }
        switch (m_param.m_type)
        {
            case ConfirmType.YesOrNo:
                EventSystem.current.SetSelectedGameObject(m_buttons[0].gameObject);
                break;
            case ConfirmType.HoldYesOrNo:
                EventSystem.current.SetSelectedGameObject(m_buttons[2].gameObject);
                break;
            case ConfirmType.OK:
                EventSystem.current.SetSelectedGameObject(m_buttons[4].gameObject);
                break;   
        }
    }

    // 決定
    public void Decide(int decideId)
    {
        // Cancel input is turned off even when the panel stays shown, so a kept panel can no
        // longer be cancelled.
        m_enableButtonCancel = false;
        if (m_buttonCancelFlag)
        {
            m_buttonCancelFlag = false;
            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
        }
        // Buttons are locked before the answer is handled; a panel kept on screen keeps them
        // locked until ShowConfirm runs again.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].interactable = false;
        }
        // decideId 0 records NO, 1 YES and 2 OK, each applying its own keepMouseCursor and
        // keepShowing flags. Any other value locks the buttons but records nothing and leaves the
        // panel shown.
        switch (decideId)
        {
            case 0:
                SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.NO;
                SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(m_param.m_keepMouseCursorNo);
                if (!m_param.m_keepShowingNo)
                {
                    _HideConfirm();
                }
                break;
            case 1:
                SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.YES;
                SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(m_param.m_keepMouseCursorYes);
                if (!m_param.m_keepShowingYes)
                {
                    _HideConfirm();
                }
                break;
            case 2:
                SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.OK;
                SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(m_param.m_keepMouseCursorOk);
                if (!m_param.m_keepShowingOk)
                {
                    _HideConfirm();
                }
                break;
        }
    }
    private void _HideConfirm()
    {
        // m_nowFading blocks cancel input during the fade-out; Init, reached through _HideEnd,
        // clears it.
        m_nowFading = true;
        m_canvasGroup.DOFade(0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }
    private void _HideEnd()
    {
        Init();
    }

    // 色変更
    public void Select(int buttonId)
    {
        // Killing the previous colour tween lets a quick select and deselect sequence end on the
        // latest colour. Selected text turns opaque black over 0.1 seconds.
        m_buttonTexts[buttonId].DOKill();
        m_buttonTexts[buttonId].DOColor(new Color(0f, 0f, 0f, 1f), 0.1f).SetUpdate(true);
        // The first Select after ShowConfirm only clears the flag; later ones play the cursor
        // sound.
        if (m_skipCursorSeFlag)
        {
            m_skipCursorSeFlag = false;
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        }
    }
    public void Deselect(int buttonId)
    {
        m_buttonTexts[buttonId].DOKill();
        // Deselected text fades to white at half alpha over 0.1 seconds.
        m_buttonTexts[buttonId].DOColor(new Color(1f, 1f, 1f, 0.5f), 0.1f).SetUpdate(true);
    }

    // 透明度の取得
    public float GetAlpha()
    {
        // An inactive canvas reports 0 whatever alpha the group holds; during fades this returns
        // the alpha part-way through the tween.
        if (m_canvas.activeInHierarchy)
        {
            return m_canvasGroup.alpha;
        }
        else
        {
            return 0f;
        }
    }
}
