/*
 * Runs the subtitle and choice overlay. The normal caption and the object caption each load text
 * from TextManager by key, take font size and background from OptionData, and can hide themselves
 * on a timer. A "stable" object caption shares the object caption's text area but has no timer.
 * Choices are built by calls to AddChoice and then shown with ShowChoices, which links their
 * up/down navigation, locks controls and fades the list in. Update counts down the caption timers,
 * polls input and writes the chosen index to TemporaryData.m_selectChoiceIndex, and disables the
 * component once no timed caption or choice list is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Rewired;
using TMPro;

public class UICaptionAndChoices : SingletonMonoBehaviour<UICaptionAndChoices> {
    /// <summary>
    /// When cancel is allowed and pressed, Update writes this value to
    /// TemporaryData.m_selectChoiceIndex in place of a sibling index.
    /// </summary>
    const int CANCEL_CHOICE_ID = 0;    // 選択肢選択のキャンセルの時の[固定の]IDは 0 です。




	[Header("カンバスグループ")][SerializeField] CanvasGroup m_canvasGroup; 

	[Header("字幕テキスト")][SerializeField] TextMeshProUGUI m_textObj; 
	[Header("字幕の背景")][SerializeField] Image m_textBackGround;

	[Header("オブジェクト字幕テキスト")][SerializeField] TextMeshProUGUI m_captionObjectTextObj; 
	[Header("オブジェクト字幕の背景")][SerializeField] Image m_captionObjectTextBackGround;


	[Header("選択肢プレハブ")][SerializeField] GameObject m_choicePrefab;
    [Header("選択肢カンバスグループ")][SerializeField] CanvasGroup m_choiceCanvasGroup;
    [Header("選択肢の親オブジェクト")][SerializeField] Transform m_choiceParent;
    [Header("選択肢のフェード時間(開始)")][SerializeField] float m_choiceFadeTime;
    [Header("選択肢のフェード時間(終了)")][SerializeField] float m_choiceFadeTimeEnd;

    [Header("テキスト送りアイコン")][SerializeField] GameObject m_textIcon;

    /// <summary>
    /// ShowChoices sets every entry active to match enableCancel, and _HideChoicesEnd switches them
    /// all off.
    /// </summary>
    [Header("ヘルプ表示【キャンセル】")][SerializeField] GameObject[] m_cancelButton;

    [Header("画面中央点オブジェクト")][SerializeField] GameObject m_centerDotObj;








    // 字幕
    bool m_timerFlagNormal;         // タイマーを使っている
    bool m_timeTypeNormal;          // true:unscaled時間 false:通常時間
    /// <summary>
    /// Holds the seconds left. It is always stored as a positive number through Mathf.Abs, because
    /// the sign of the caller's showTime only picks which clock is used.
    /// </summary>
    float m_showTimerNormal;        // カウントをしたい

    // オブジェクト字幕
    bool m_timerFlagObject;
    bool m_timeTypeObject;
    /// <summary>
    /// The object-caption counterparts of the three fields above, used by ShowObjectCaption and
    /// Update in the same way.
    /// </summary>
    float m_showTimerObject;

	/// <summary>
	/// Both captions share m_textIcon. These flags record which caption asked for it, so hiding one
	/// caption leaves the icon on while the other still wants it.
	/// </summary>
	bool m_showIconNormal;
	bool m_showIconObject;

    public bool IsShowingCaption { get; private set; }
    public bool IsShowingObjectCaption { get; private set; }
    /// <summary>
    /// The stable object caption never sets enabled or a timer, so it does not keep Update running
    /// and is never hidden by it.
    /// </summary>
    public bool IsShowingObjectCaptionStable { get; private set; }

    // 選択肢
    public bool IsShowingChoices { get; private set; }
    /// <summary>
    /// Set by the first decide or cancel press and checked before polling, so later presses cannot
    /// overwrite the stored index. ShowChoices and _HideChoicesEnd clear it.
    /// </summary>
    bool m_choiceSelected;
    bool m_choiceEnableCancel;

    // 現在表示中の字幕
    string m_currentCaptionKey;
    /// <summary>
    /// The keys are kept so that UpdateOption can fetch the text again after the options change.
    /// Both object-caption variants share this one key.
    /// </summary>
    string m_currentObjectCaptionKey;

    // 画面中央点オフ要求（カットシーンなどで使用）
    bool m_denyCenterDot;

    /// <summary>
    /// When true, keyboard/mouse players confirm the focused entry with UIClick or Action and no
    /// cursor is shown. When false, only Action confirms, and ShowChoices/HideChoices show and hide
    /// the cursor.
    /// </summary>
    readonly bool DISABLE_MOUSE_CURSOR = true;

	/// <summary>
	/// Indexed by OptionData.m_subtitleTextSize cast to int, with five steps. For example, a
	/// setting of 2 gives a size of 32.
	/// </summary>
	readonly float[] CAPTION_FONT_SIZE = new float[]{ 24.0f, 28.0f, 32.0f, 36.0f, 40.0f };


    //--------------------



    void Start() {
        // The component stays disabled after setup, so Update only runs once a Show method sets
        // enabled back to true.
        Init();
        enabled = false;
        return;
    }

    /// <summary>
    /// Puts every element into its hidden state. _HideChoicesEnd is called directly, with no fade,
    /// so leftover choice objects are destroyed and the PAUSE_MENU lock is released at once.
    /// </summary>
    public void Init() {
        m_canvasGroup.alpha = 1;

        HideCaption();

        HideObjectCaption();
        HideObjectCaptionStable();

        _HideChoicesEnd();

        // The deny flag is cleared before UpdateCenterDot, so the dot follows only the option
        // setting after Init.
        m_denyCenterDot = false;
        UpdateCenterDot();

        m_timerFlagNormal = false;
        m_timeTypeNormal = false;
        m_showTimerNormal = 0.0f;

        m_timerFlagObject = false;
        m_timeTypeObject = false;
        m_showTimerObject = 0.0f;

        return;
    }

    /// <summary>
    /// Each caption timer is reduced by either the unscaled or the scaled frame delta. For example,
    /// ShowCaption(key, false, -3) counts 3 real seconds even while timeScale is 0.
    /// ShowCaption(key, false, 3) stops counting while timeScale is 0.
    /// </summary>
    void Update() {
        if (IsShowingCaption) {
            if (m_timerFlagNormal) {
                if (m_timeTypeNormal) {
                    m_showTimerNormal -= Time.unscaledDeltaTime;
                }
                else {
                    m_showTimerNormal -= Time.deltaTime;
                }
                if (m_showTimerNormal <= 0.0f) {
                    HideCaption();
                }
            }
        }

        if (IsShowingObjectCaption) {
            if (m_timerFlagObject) {
                if (m_timeTypeObject) {
                    m_showTimerObject -= Time.unscaledDeltaTime;
                }
                else {
                    m_showTimerObject -= Time.deltaTime;
                }
                if (m_showTimerObject <= 0.0f) {
                    HideObjectCaption();
                }
            }
        }

        // Choices are only polled until one is picked. After that, the list stays on screen and
        // keeps the component enabled until HideChoices runs its fade to the end.
        if (IsShowingChoices) {
            if (!m_choiceSelected) {
                // 選択肢を選んでいる最中

                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD) {
                    // キーボード・マウス

                    if (DISABLE_MOUSE_CURSOR) {
                        // マウスカーソルを利用しない

                        if (m_choiceEnableCancel && SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")) {
                            m_choiceSelected = true;
                            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                            SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = CANCEL_CHOICE_ID;
                        }
                        else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIClick") || SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Action")) {
                            // The focused EventSystem object is compared against each entry. The
                            // stored index is its sibling index, which is the order in which
                            // AddChoice was called.
                            foreach (Transform tr in m_choiceParent) {
                                if (EventSystem.current.currentSelectedGameObject == tr.gameObject) {
                                    m_choiceSelected = true;
                                    SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                                    SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = tr.GetSiblingIndex();
                                }
                            }
                        }
                    }
                    else {
                        // マウスカーソルを利用する

                        if (m_choiceEnableCancel && SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")) {
                            m_choiceSelected = true;
                            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                            SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = CANCEL_CHOICE_ID;
                        }
                        else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Action")) {
                            foreach (Transform tr in m_choiceParent) {
                                if (EventSystem.current.currentSelectedGameObject == tr.gameObject) {
                                    m_choiceSelected = true;
                                    SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                                    SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = tr.GetSiblingIndex();
                                }
                            }
                        }
                    }
                }
                else {
                    // ゲームパッド

                    if (m_choiceEnableCancel && SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")) {
                        m_choiceSelected = true;
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                        SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = CANCEL_CHOICE_ID;
                    }
                    else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Action")) {
                        foreach (Transform tr in m_choiceParent) {
                            if (EventSystem.current.currentSelectedGameObject == tr.gameObject) {
                                m_choiceSelected = true;
                                SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                                SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = tr.GetSiblingIndex();
                            }
                        }
                    }
                }
            }
        }

        // The stable object caption is not counted here, so it stays visible while Update is
        // switched off.
        if (!IsShowingCaption && !IsShowingObjectCaption && !IsShowingChoices) {
            enabled = false;
        }

        return;
    }






    /// <summary>
    /// With a showTime near zero, the caption stays until HideCaption. A positive value counts in
    /// scaled seconds and a negative value in unscaled seconds; for example, 2.5 hides it after 2.5
    /// scaled seconds. Calling this again replaces the text and restarts the timer.
    /// </summary>
    public void ShowCaption(string key, bool showIcon, float showTime = 0.0f) {
		m_textObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
		TMProRubyUtil.SetTextAndExpandRuby( m_textObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, key ), false );

        m_textBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;

        m_currentCaptionKey = key;

        m_textIcon.SetActive( showIcon );
        m_showIconNormal = showIcon;

        // Mathf.Approximately treats values very close to zero as zero, so they also mean "no
        // timer".
        if ( Mathf.Approximately( showTime, 0.0f ) ) {
			m_timerFlagNormal = false;
        }
        else {
            m_timerFlagNormal = true;
            m_timeTypeNormal = showTime < 0.0f;
			m_showTimerNormal = Mathf.Abs( showTime );
        }

        IsShowingCaption = true;
        enabled = true;

        return;
    }

    /// <summary>
    /// The icon is switched off only if the object caption did not also request it. Both flags are
    /// checked before this caption's flag is cleared.
    /// </summary>
    public void HideCaption() {
		m_textObj.SetText("");

        m_currentCaptionKey = "";

        m_textBackGround.enabled = false;

        if (m_showIconNormal && !m_showIconObject) {
            m_textIcon.SetActive(false);
        }
        m_showIconNormal = false;

        IsShowingCaption = false;

        return;
    }

    /// <summary>
    /// Works the same way as ShowCaption, but on the object text area. It shares that area and
    /// m_currentObjectCaptionKey with ShowObjectCaptionStable, so showing one replaces the other's
    /// text.
    /// </summary>
    public void ShowObjectCaption(string key, bool showIcon, float showTime = 0.0f) {
		m_captionObjectTextObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
		TMProRubyUtil.SetTextAndExpandRuby( m_captionObjectTextObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, key ), false );

        m_captionObjectTextBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;

        m_currentObjectCaptionKey = key;

        m_textIcon.SetActive( showIcon );
        m_showIconObject = showIcon;

        if ( Mathf.Approximately( showTime, 0.0f ) ) {
			m_timerFlagObject = false;
        }
        else {
            m_timerFlagObject = true;
            m_timeTypeObject = showTime < 0.0f;
			m_showTimerObject = Mathf.Abs( showTime );
        }

        IsShowingObjectCaption = true;
        enabled = true;

        return;
    }

    /// <summary>
    /// Because the text area is shared, this also blanks text set by ShowObjectCaptionStable. It
    /// leaves IsShowingObjectCaptionStable unchanged.
    /// </summary>
    public void HideObjectCaption() {
        m_captionObjectTextObj.SetText("");

        m_currentObjectCaptionKey = "";

        m_captionObjectTextBackGround.enabled = false;

        if (m_showIconObject && !m_showIconNormal) {
            m_textIcon.SetActive(false);
        }
        m_showIconObject = false;

        IsShowingObjectCaption = false;

        return;
    }

    /// <summary>
    /// Has no timer and no icon, and does not enable the component. It stays until
    /// HideObjectCaptionStable or Init is called.
    /// </summary>
    public void ShowObjectCaptionStable(string key) {
		m_captionObjectTextObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
		TMProRubyUtil.SetTextAndExpandRuby( m_captionObjectTextObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, key ), false );

        m_captionObjectTextBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;

        m_currentObjectCaptionKey = key;

        IsShowingObjectCaptionStable = true;

        return;
    }

    public void HideObjectCaptionStable() {
        m_captionObjectTextObj.SetText("");

        m_currentObjectCaptionKey = "";

        m_captionObjectTextBackGround.enabled = false;

        IsShowingObjectCaptionStable = false;

        return;
    }

    /// <summary>
    /// Must be called once per entry before ShowChoices. Each call appends a child under
    /// m_choiceParent, and that child's position becomes the index Update reports.
    /// </summary>
    public void AddChoice(string key) {
        GameObject obj = Instantiate(m_choicePrefab, m_choiceParent);
        UIPartsChoice choice = obj.GetComponent< UIPartsChoice >();
        choice.SetText( SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, key ) );
        return;
    }

    public void ShowChoices(bool enableCancel) {
		SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock( TemporaryData.ControlLockType.PAUSE_MENU );

        // -1 marks that no choice has been made yet. Update replaces it with CANCEL_CHOICE_ID or a
        // sibling index.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex = -1;

        if ( !DISABLE_MOUSE_CURSOR ) {
			SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor( true );
        }

        foreach (GameObject obj in m_cancelButton) {
            obj.SetActive(enableCancel);
        }

        // Builds wrap-around vertical navigation. With three entries, entry 0 goes up to 2 and
        // down to 1, and entry 2 goes down to 0. With a single entry, both directions point to
        // itself.
        for ( int i=0 ; i < m_choiceParent.childCount ; i++ ) {
            Selectable selectableU = null;
            Selectable selectableD = null;

            if (i == 0 ) {
                selectableU = m_choiceParent.GetChild( m_choiceParent.childCount - 1 ).GetComponent< NsButton >();
            }
            else {
                selectableU = m_choiceParent.GetChild( i - 1 ).GetComponent< NsButton >();
            }

            if (i == (m_choiceParent.childCount-1) ) {
                selectableD = m_choiceParent.GetChild( 0 ).GetComponent< NsButton >();
            }
            else {
                selectableD = m_choiceParent.GetChild( i + 1 ).GetComponent< NsButton >();
            }

            Selectable currentSelectable = m_choiceParent.GetChild(i).GetComponent<NsButton>();
            Navigation nav = currentSelectable.navigation;
            nav.selectOnUp = selectableU;
            nav.selectOnDown = selectableD;
            currentSelectable.navigation = nav;
        }

        // The item icon is hidden over half of the choice fade-out time.
        SingletonMonoBehaviour<UIItemSimple>.Instance.Hide( m_choiceFadeTimeEnd * 0.5f );   // ★右下のライト★アイコンを大急ぎで消す

        m_choiceCanvasGroup.gameObject.SetActive(true);
        // DOKill stops a running fade without firing its OnComplete. As a result, a pending hide
        // cannot call _HideChoicesEnd and destroy the entries that were just added.
        m_choiceCanvasGroup.DOKill();
        // This fade runs on scaled time. The first entry is focused and the group made
        // interactable only when the fade completes.
        m_choiceCanvasGroup.DOFade(1, m_choiceFadeTime).OnComplete(_ShowChoicesComplete);

        m_choiceSelected = false;
        m_choiceEnableCancel = enableCancel;
        IsShowingChoices = true;
        enabled = true;

        return;
    }

    void _ShowChoicesComplete() {
        // Gives EventSystem focus to the first entry, which is the entry Update checks against
        // when Action is pressed.
        EventSystem.current.SetSelectedGameObject( m_choiceParent.transform.GetChild(0).gameObject );

        m_choiceCanvasGroup.interactable = true;
        return;
    }

    /// <summary>
    /// Interaction stops at once. The fade runs on unscaled time through SetUpdate(true) and
    /// finishes even while timeScale is 0, and the actual teardown happens in _HideChoicesEnd.
    /// </summary>
    public void HideChoices() {
        if ( !DISABLE_MOUSE_CURSOR ) {
			SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor( false );
        }

        m_choiceCanvasGroup.interactable = false;
        m_choiceCanvasGroup.DOKill();
        m_choiceCanvasGroup.DOFade(0, m_choiceFadeTimeEnd).SetUpdate(true).OnComplete(_HideChoicesEnd);
        return;
    }

    /// <summary>
    /// Releases the PAUSE_MENU lock that ShowChoices set and returns the choice list to its hidden,
    /// empty state.
    /// </summary>
    void _HideChoicesEnd() {
		SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock( TemporaryData.ControlLockType.PAUSE_MENU );

        m_choiceCanvasGroup.gameObject.SetActive(false);
        m_choiceCanvasGroup.interactable = false;
        m_choiceCanvasGroup.alpha = 0;

        // Destroy is deferred until the end of the frame, so the children stay in m_choiceParent
        // while this loop iterates over them.
        foreach (Transform tr in m_choiceParent) {
            Destroy(tr.gameObject);
        }

        foreach (GameObject obj in m_cancelButton) {
            obj.SetActive(false);
        }

        m_choiceSelected = false;
        m_choiceEnableCancel = false;
        IsShowingChoices = false;

        return;
    }

    /// <summary>
    /// Fades the whole overlay on unscaled time. No showing flags or timers change, so hidden
    /// captions keep counting down.
    /// </summary>
    public void SetVisible(bool visible, float fadeTime) {
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(visible ? 1.0f : 0.0f, fadeTime).SetUpdate(true);
        return;
    }

    /// <summary>
    /// Applies the current size and background options again and fetches fresh text from the Game
    /// category using the stored keys. It only affects captions that are currently flagged as
    /// showing.
    /// </summary>
    public void UpdateOption() {
        if (IsShowingCaption) {
			m_textObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
			TMProRubyUtil.SetTextAndExpandRuby( m_textObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, m_currentCaptionKey ), false );

            m_textBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;
        }

        if ( IsShowingObjectCaption || IsShowingObjectCaptionStable ) {
			m_captionObjectTextObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
			TMProRubyUtil.SetTextAndExpandRuby( m_captionObjectTextObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.Game, m_currentObjectCaptionKey ), false );

            m_captionObjectTextBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;
        }
    }

    /// <summary>
    /// The dot is shown only when the option enables it and no deny request is active.
    /// </summary>
    public void UpdateCenterDot() {
        // 設定に従う
        bool isActive = SingletonMonoBehaviour<OptionData>.Instance.m_enableCenterDot;

        // 状況で上書き
        if (isActive && m_denyCenterDot) {
            isActive = false;
        }

        m_centerDotObj.SetActive( isActive );
        return;
    }

    /// <summary>
    /// Takes effect immediately. The flag stays set until it is cleared here or by Init.
    /// </summary>
    public void SetDenyCenterDot(bool deny) {
        m_denyCenterDot = deny;
        UpdateCenterDot();
        return;
    }

    /// <summary>
    /// Matches ShowCaption in timer and icon handling, but reads the text from the System category.
    /// </summary>
    public void ShowCaptionDebugSystemText(string key, bool showIcon, float showTime = 0.0f) {
		m_textObj.fontSize = CAPTION_FONT_SIZE[(int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize];
		TMProRubyUtil.SetTextAndExpandRuby( m_textObj, SingletonMonoBehaviour<TextManager>.Instance.GetText( TextManager.TextCategory.System, key ), false );

        m_textBackGround.enabled = SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground;

        m_currentCaptionKey = key;

        m_textIcon.SetActive( showIcon );
        m_showIconNormal = showIcon;

        if ( Mathf.Approximately( showTime, 0.0f ) ) {
			m_timerFlagNormal = false;
        }
        else {
            m_timerFlagNormal = true;
            m_timeTypeNormal = showTime < 0.0f;
			m_showTimerNormal = Mathf.Abs( showTime );
        }

        IsShowingCaption = true;
        enabled = true;

        return;
    }
}
