/*
 * Drives the title menu: it stays disabled after Start until another component enables it, then
 * waits for the screen fade to clear, fades the menu in and hands focus to Continue or New Game.
 * Decide opens a sub-screen by raising one of the m_show flags, hiding the control guide and
 * clearing the selection. Update then polls that screen's IsShowing each frame and, once it
 * closes, restores the guide and reselects the matching button. Buttons are addressed by casting
 * TitleContentType to an index, and their up/down navigation is rebuilt whenever Continue is shown
 * or hidden. Quitting waits in Update for the fade to cover the screen before calling
 * Application.Quit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// タイトル画面
/// </summary>
public class UITitle : MonoBehaviour
{
    //--------------------------------------------------------------
    /// <summary>コンテンツ種類</summary>
    public enum TitleContentType
    {
        /// <summary>
        /// Each value's integer is used as an index into m_buttons, so the inspector array must
        /// list the buttons in this same order, Continue at 0 through QuitGame at 7.
        /// </summary>
        Continue,
        NewGame,
        LoadGame,
        Options,
        Shop,
        BonusContents,
        Credits,
        QuitGame,
    }

    //--------------------------------------------------------------
    [Header("カンバスグループ")]
    [SerializeField]
    CanvasGroup m_canvasGroup = null;

    /// <summary>
    /// Delay before the menu fade-in; Update passes it to Show together with m_fadeTime once the
    /// screen fade has cleared.
    /// </summary>
    [Header("フェードディレイ")]
    [SerializeField]
    float m_fadeDelay = 0.0f;

    [Header("フェード時間")]
    [SerializeField]
    float m_fadeTime = 0.0f;

    /// <summary>
    /// Fade length handed to SceneChanger.LoadGame when Continue is chosen; m_fadeTime is not used
    /// on that path.
    /// </summary>
    [Header("コンティニューフェード時間")]
    [SerializeField]
    float m_continueFadeTime = 0.0f;

    /// <summary>
    /// Indexed by (int)TitleContentType. Awake and the Continue and Quit choices make these
    /// non-interactable, and only _ShowEnd turns them back on.
    /// </summary>
    [Header("ボタン項目")]
    [SerializeField]
    NsButton[] m_buttons = null;

    /// <summary>
    /// Faded by _SetControlGuide, always in the opposite direction to the background group.
    /// </summary>
    [Header("操作ガイドカンバスグループ")]
    [SerializeField]
    CanvasGroup m_helpCanvasGroup = null;

    /// <summary>
    /// One duration shared by the guide fade, the background fade and the blur change, so all three
    /// move together.
    /// </summary>
    [Header("操作ガイドのフェード時間")]
    [SerializeField]
    float m_helpFadeTime = 0.0f;

    [Header("背景のカンバスグループ")]
    [SerializeField]
    CanvasGroup m_backGroundCanvasGroup = null;

    [Header("ニューゲームUI")]
    [SerializeField]
    UINewGame m_newgameUI = null;

    [Header("ショップUI")]
    [SerializeField]
    UIShop m_shopUI = null;

    [Header("クレジットUI")]
    [SerializeField]
    UICredits m_creditsUI = null;

    [Header("デバッグツール警告")]
    [SerializeField]
    GameObject m_debugWarningText = null;


    //--------------------------------------------------------------
    bool m_showFlag = false;
    bool m_nowFading = false;

    /// <summary>
    /// Last state applied by _SetControlGuide; it starts false to match the zero alpha set in
    /// Awake, so the first call with true actually runs the fades.
    /// </summary>
    bool m_showControlGuide = false;

    /// <summary>
    /// Each flag is raised by Decide when its sub-screen opens and cleared by Update once that
    /// screen stops reporting IsShowing; Update checks them in an else-if chain, handling one per
    /// frame.
    /// </summary>
    bool m_showNewGame = false;
    bool m_showLoad = false;
    bool m_showOption = false;
    bool m_showBonusContents = false;
    bool m_showShop = false;
    bool m_showCredits = false;

    /// <summary>
    /// Raised by the QuitGame choice; while it is true, Update skips the sub-screen checks and only
    /// waits for FadeController to report the screen covered.
    /// </summary>
    bool m_quitFlag = false;

    /// <summary>
    /// When true, the next PlayCursorSe call clears the flag instead of playing the cursor sound.
    /// It is set just before the code itself moves the selection: in Show and after a sub-screen
    /// closes.
    /// </summary>
    bool m_skipCursorSeFlag = false;

    /// <summary>
    /// Slot id of the newest dated save found by _CheckLatestSave, passed to LoadGame for Continue.
    /// It is not reset between scans, so it keeps its previous value, initially 0, when no slot
    /// carries a saveDate key.
    /// </summary>
    int m_latestSaveId = 0;

    //--------------------------------------------------------------
    void Awake()
    {
        // Everything starts fully transparent; the menu group is raised by Show, and the guide and
        // background groups by _SetControlGuide.
        m_canvasGroup.alpha = 0.0f;
        m_helpCanvasGroup.alpha = 0.0f;
        m_backGroundCanvasGroup.alpha = 0.0f;

        m_showControlGuide = false;

        // Buttons stay non-interactable through the fade-in and are enabled only in _ShowEnd.
        foreach (NsButton button in m_buttons)
        {
            button.interactable = false;
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        m_showFlag = false;
        // Player and temporary data are reset first, and the pause-menu lock is then applied to
        // the freshly reset temporary data.
        SingletonMonoBehaviour<PlayerData>.Instance.ResetPlayerData();
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetTemporaryData();

        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(
            TemporaryData.ControlLockType.PAUSE_MENU
            );
        // The BGM low-pass filter is switched off and the caption window hidden with a duration of
        // 0, so both take effect at once.
        SingletonMonoBehaviour<AudioManager>.Instance.SetEnableBgmLowPassFilter(
            false
            );
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(
            false,
            0.0f
            );

        // The warning appears only when an object tagged GameManager exists and has a direct child
        // named _DEBUG_TOOLS_; otherwise the warning object keeps whatever active state it already
        // had.
        GameObject gameManager = GameObject.FindWithTag("GameManager");
        if ( gameManager != null &&
            gameManager.transform.Find("_DEBUG_TOOLS_") != null )
        {
            // 警告テキストを表示
            m_debugWarningText.SetActive(true);
        }

        // _CheckLatestSave also stores the newest slot in m_latestSaveId, which Continue relies
        // on. Continue is shown when any slot file exists.
        if ( _CheckLatestSave() == true )
        {
            m_buttons[(int)TitleContentType.Continue].gameObject.SetActive(
                true
            );
        }
        else
        {
            m_buttons[(int)TitleContentType.Continue].gameObject.SetActive(
                false
            );
        }

        // Disabling the component stops Update and LateUpdate. UITitleLogo sets enabled back to
        // true when a key is pressed on the logo screen, and that starts the wait for the fade
        // below.
        enabled = false;
    }

    //--------------------------------------------------------------
    /// <summary>
    /// メインループ
    /// </summary>
    void Update()
    {
        // m_showFlag makes Show run once: on the first frame FadeController reports cleared, the
        // menu fade starts and this branch is never taken again.
        if ( m_showFlag == false)
        {
            if (SingletonMonoBehaviour<FadeController>.Instance.IsCleared())
            {
                m_showFlag = true;
                Show(m_fadeTime, m_fadeDelay);
            }
        }
        else
        {
            if ( m_quitFlag == true )
            {
                // The flag is cleared before Application.Quit, so Quit is requested only once.
                if ( SingletonMonoBehaviour<FadeController>.Instance.IsCovered() == true )
                {
                    // 暗転完了
                    m_quitFlag = false;
                    Application.Quit();
                }
            }
            else
            {
                // 操作ガイド
                if ( m_showNewGame == true )
                {
                    // Each branch below follows the same pattern. It waits for its sub-screen to
                    // close, clears its flag, suppresses the cursor sound for the programmatic
                    // reselect, fades the guide back in and returns focus to the button that
                    // opened the screen.
                    if ( m_newgameUI.IsShowing == false )
                    {
                        m_showNewGame = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[(int)TitleContentType.NewGame].gameObject
                            );
                    }
                }
                else if ( m_showLoad == true )
                {
                    if (
                        SingletonMonoBehaviour<UILoadSave>.Instance.IsShowing ==
                        false
                        )
                    {
                        m_showLoad = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[(int)TitleContentType.LoadGame].gameObject
                            );
                    }
                }
                else if ( m_showOption == true )
                {
                    if (SingletonMonoBehaviour<UIOption>.Instance.IsShowing == false)
                    {
                        m_showOption = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[(int)TitleContentType.Options].gameObject
                            );
                    }
                }
                else if (m_showShop == true)
                {
                    if (m_shopUI.IsShowing == false)
                    {
                        m_showShop = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[(int)TitleContentType.Shop].gameObject
                            );
                    }
                }
                else if (m_showCredits == true)
                {
                    if (m_creditsUI.IsShowing == false)
                    {
                        m_showCredits = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[
                                (int)TitleContentType.Credits
                                ].gameObject
                            );
                    }   
                }
                else if ( m_showBonusContents == true )
                {
                    if (SingletonMonoBehaviour<UIBonusContents>.Instance.IsShowing == false)
                    {
                        m_showBonusContents = false;
                        m_skipCursorSeFlag = true;
                        _SetControlGuide(true);
                        EventSystem.current.SetSelectedGameObject(
                            m_buttons[
                                (int)TitleContentType.BonusContents
                                ].gameObject
                            );
                    }
                }
            }
        }
    }
    void LateUpdate()
    {
        // Play time is pinned at zero on every frame spent on the title.
        SingletonMonoBehaviour<PlayerData>.Instance.m_playTime = 0.0f;

        // Unless a scene change is in progress, all control locks are cleared and only PAUSE_MENU
        // is set again. Because this runs after every Update, any other lock set during the frame
        // does not carry into the next one.
        if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeScene)
        {
            // 一度、全ての操作ロックを解除する
            SingletonMonoBehaviour<TemporaryData>.Instance.ResetAllControlLock();

            // ポーズメニューのロックをON
            SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(
                TemporaryData.ControlLockType.PAUSE_MENU
            );
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="fadeTime">フェード時間</param>
    /// <param name="delay">遅延時間</param>
    public void Show(float fadeTime, float delay)
    {
        // The mouse cursor stays hidden for the whole fade and is shown again in _ShowEnd.
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
        m_nowFading = true;
        // SetUpdate(true) makes the tween ignore Time.timeScale. The delay runs first, then
        // fadeTime, and only then does _ShowEnd enable the buttons. Example: a delay of 0.5 and a
        // fadeTime of 1.0 make the buttons usable 1.5 seconds after Show.
        m_canvasGroup.DOFade(1.0f, fadeTime)
            .SetUpdate(true)
            .SetDelay(delay)
            .OnComplete(_ShowEnd);

        // The selection made in _ShowEnd is not a player move, so its cursor sound is suppressed.
        m_skipCursorSeFlag = true;
    }

    /// <summary>
    /// 表示完了
    /// </summary>
    void _ShowEnd()
    {
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(true);
        m_nowFading = false;
        // Killing any remaining tween and setting alpha to exactly 1 leaves the group fully
        // opaque.
        m_canvasGroup.DOKill(false);
        m_canvasGroup.alpha = 1.0f;

        _SetControlGuide(true);

        for (int i = 0; i < m_buttons.Length; ++ i)
        {
            m_buttons[i].interactable = true;
        }

        // カーソル移動情報更新
        _UpdateCursorMove();

        // Navigation is rebuilt just before this, because it depends on which buttons are active.
        // Focus goes to Continue when a save made it active, otherwise to New Game.
        if ( m_buttons[(int)TitleContentType.Continue].gameObject.activeInHierarchy == true )
        {
            EventSystem.current.SetSelectedGameObject(m_buttons[(int)TitleContentType.Continue].gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(m_buttons[(int)TitleContentType.NewGame].gameObject);
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// 選択決定
    /// </summary>
    /// <param name="type">コンテンツ種類</param>
    public void Decide(TitleContentType type)
    {
        // The decide sound plays for every choice, before the switch.
        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(
            AudioManager.PresetSeType.Decide
        );

        switch ( type )
        {
            // All buttons are locked and the cursor hidden before LoadGame, so no second choice
            // can be made during the fade. The slot comes from the most recent _CheckLatestSave.
            case TitleContentType.Continue:
                {
                    // 前回のデータを使用
                    SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
                    foreach (NsButton button in m_buttons)
                    {
                        button.interactable = false;
                    }
                    SingletonMonoBehaviour<SceneChanger>.Instance.LoadGame(
                        m_latestSaveId,
                        Ease.Linear,
                        m_continueFadeTime,
                        Color.black, true, false
                    );
                }
                break;
            // This case and the sub-screen cases after it share a pattern. Each raises the flag
            // that Update polls and hides the control guide, which also blurs the scene and raises
            // the background. It then clears the selection so no title button stays focused
            // underneath and opens the screen.
            case TitleContentType.NewGame:
                {
                    m_showNewGame = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    m_newgameUI.Show();
                }
                break;
            case TitleContentType.LoadGame:
                {
                    m_showLoad = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    SingletonMonoBehaviour<UILoadSave>.Instance.Show(
                        false, 
                        270.0f, 
                        false
                        );
                }
                break;
            case TitleContentType.Options:
                {
                    m_showOption = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    SingletonMonoBehaviour<UIOption>.Instance.Show(270.0f);
                }
                break;
            case TitleContentType.Shop:
                {
                    m_showShop = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    m_shopUI.Show(270.0f);
                }
                break;
            case TitleContentType.BonusContents:
                {
                    m_showBonusContents = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    SingletonMonoBehaviour<UIBonusContents>.Instance.Show(270.0f);
                }
                break;
            case TitleContentType.Credits:
                {
                    m_showCredits = true;
                    _SetControlGuide(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    m_creditsUI.Show();
                }
                break;
            // Quit locks the buttons and hides the cursor. m_quitFlag then makes Update wait for
            // the fade instead of polling sub-screens.
            case TitleContentType.QuitGame:
                {
                    // ゲームを終了する
                    SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
                    foreach (NsButton button in m_buttons)
                    {
                        button.interactable = false;
                    }

                    // 待ち 実績データ
                    m_quitFlag = true;

                    // When system data has changed, it is saved first. The empty loop repeats
                    // until nowSaving turns false, so the fade-out begins only after that.
                    if(SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData)
                    {
                        // データがアップデートされている場合
                        SingletonMonoBehaviour<SystemData>.Instance.SaveSystemData(false);

                        do
                        {

                        }
                        while (SingletonMonoBehaviour<SystemData>.Instance.nowSaving);
                    }

                    // Update watches this fade to black through IsCovered before calling
                    // Application.Quit.
                    SingletonMonoBehaviour<FadeController>.Instance.FadeOut(
                        Ease.Linear, 
                        true, 
                        0.5f, 
                        Color.black
                    );

                }
                break;
        }
    }

    //--------------------------------------------------------------
    /// <summary>
    /// セーブデータが存在するかのチェック
    /// </summary>
    bool _CheckLatestSave()
    {
        // Any existing slot file makes the result true, even one without a saveDate key. Such a
        // file counts as present but can never become the latest slot.
        bool isSaveExist = false;

        // Each dated save is compared against the newest found so far, starting from a freshly
        // constructed SaveDate.
        DataTable.SaveDate latestSaveDate = new DataTable.SaveDate();
        DataTable.SaveDate tmpSaveDate = new DataTable.SaveDate();
        // Five slot ids, -1 through 3, are scanned in ascending order.
        for(int slotId = -1; slotId < 4; ++ slotId)
        {
            string tmpSaveDataName = SingletonMonoBehaviour<PlayerData>.Instance.GetSaveDataName(slotId);
            if (ES3.FileExists(tmpSaveDataName))
            {
                isSaveExist = true;
                if(ES3.KeyExists("saveDate", tmpSaveDataName))
                {
                    tmpSaveDate = ES3.Load<DataTable.SaveDate>("saveDate", tmpSaveDataName);

                    // The nested checks compare year, then month, day, hour, minute and second,
                    // moving to the next field only on a tie. Example: two saves equal in year,
                    // month and day, at hours 10 and 8, resolve to the hour-10 one whatever their
                    // minutes. A newer save must be strictly greater, so on an exact tie the lower
                    // slot id is kept.
                    if (tmpSaveDate.year > latestSaveDate.year)
                    {
                        m_latestSaveId = slotId;
                        latestSaveDate = tmpSaveDate;
                    }
                    else if (tmpSaveDate.year == latestSaveDate.year)
                    {
                        if (tmpSaveDate.month > latestSaveDate.month)
                        {
                            m_latestSaveId = slotId;
                            latestSaveDate = tmpSaveDate;
                        }
                        else if (tmpSaveDate.month == latestSaveDate.month)
                        {
                            if (tmpSaveDate.day > latestSaveDate.day)
                            {
                                m_latestSaveId = slotId;
                                latestSaveDate = tmpSaveDate;
                            }
                            else if (tmpSaveDate.day == latestSaveDate.day)
                            {
                                if (tmpSaveDate.hour > latestSaveDate.hour)
                                {
                                    m_latestSaveId = slotId;
                                    latestSaveDate = tmpSaveDate;
                                }
                                else if (tmpSaveDate.hour == latestSaveDate.hour)
                                {
                                    if (tmpSaveDate.minute > latestSaveDate.minute)
                                    {
                                        m_latestSaveId = slotId;
                                        latestSaveDate = tmpSaveDate;
                                    }
                                    else if (tmpSaveDate.minute == latestSaveDate.minute)
                                    {
                                        if (tmpSaveDate.second > latestSaveDate.second)
                                        {
                                            m_latestSaveId = slotId;
                                            latestSaveDate = tmpSaveDate;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return isSaveExist;
    }

    /// <summary>
    /// Plays the cursor sound unless a programmatic selection just raised m_skipCursorSeFlag. In
    /// that case one call is swallowed and the flag cleared, so the next player move is heard
    /// again.
    /// </summary>
    public void PlayCursorSe()
    {
        if (m_skipCursorSeFlag == true)
        {
            m_skipCursorSeFlag = false;
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(
                AudioManager.PresetSeType.Cursor
            );
        }
    }

    /// <summary>
    /// Acts only when the requested state differs from m_showControlGuide, so repeated calls do not
    /// restart fades. Running tweens on both groups are killed first, so an earlier fade in the
    /// opposite direction stops pulling alpha.
    /// </summary>
    void _SetControlGuide(bool enabled)
    {
        if ( m_showControlGuide != enabled )
        {
            m_showControlGuide = enabled;
            m_helpCanvasGroup.DOKill(false);
            m_backGroundCanvasGroup.DOKill(false);
            if ( enabled == true )
            {
                // Showing the guide resets the blur and fades the background out; hiding it
                // applies SetBlur and fades the background in. All these fades use
                // SetUpdate(true), so they run regardless of Time.timeScale.
                SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(
                    m_helpFadeTime,
                    Ease.Linear,
                    true
                    );
                m_helpCanvasGroup.DOFade(1.0f, m_helpFadeTime).SetUpdate(true);
                m_backGroundCanvasGroup.DOFade(0.0f, m_helpFadeTime).SetUpdate(true);
            }
            else
            {
                SingletonMonoBehaviour<VolumeController>.Instance.SetBlur(
                    4.0f,
                    m_helpFadeTime,
                    Ease.Linear,
                    true
                    );

                m_helpCanvasGroup.DOFade(0.0f, m_helpFadeTime).SetUpdate(true);
                m_backGroundCanvasGroup.DOFade(1.0f, m_helpFadeTime).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// For each button, searches outward in both directions with wrap-around and links to the first
    /// active button found, skipping inactive ones. Example with 8 buttons and Continue (0)
    /// inactive: Up from New Game (1) skips 0 and wraps to 7, Quit Game. Down from Quit Game wraps
    /// past 0 to New Game.
    /// </summary>
    void _UpdateCursorMove()
    {
        for ( int i = 0; i < m_buttons.Length; ++ i )
        {
            Selectable selectUp = null;
            Selectable selectDown = null;

            // j runs from 0 to n-2, giving offsets 1 to n-1, so every other button is visited once
            // in each direction. The null checks keep only the nearest active one, and if no other
            // button is active both links stay null.
            for ( int j = 0; j < m_buttons.Length - 1; ++ j )
            {
                int idUp = i - (j + 1);
                int idDown = i + (j + 1);

                if ( idUp < 0 )
                {
                    idUp += m_buttons.Length;
                }
                if ( idDown >= m_buttons.Length )
                {
                    idDown -= m_buttons.Length;
                }

                if ( m_buttons[idUp].gameObject.activeInHierarchy == true &&
                     selectUp == null )
                {
                    selectUp = m_buttons[idUp];
                }
                if ( m_buttons[idDown].gameObject.activeInHierarchy == true &&
                     selectDown == null )
                {
                    selectDown = m_buttons[idDown];
                }
            }

            // Navigation is a struct, so it is copied, edited and assigned back; editing the copy
            // alone would not change the button.
            Navigation navigation = m_buttons[i].navigation;
            navigation.selectOnUp = selectUp;
            navigation.selectOnDown = selectDown;
            m_buttons[i].navigation = navigation;
        }
    }

    /// <summary>
    /// コンティニュー項目状態を更新する
    /// </summary>
    public void UpdateContinueContent()
    {
        // Rescans the saves, which also refreshes m_latestSaveId, and toggles Continue. Navigation
        // is rebuilt in both branches because it depends on which buttons are active.
        if ( _CheckLatestSave() == true )
        {
            m_buttons[(int)TitleContentType.Continue].gameObject.SetActive(
                true
            );
            _UpdateCursorMove();
        }
        else
        {
            m_buttons[(int)TitleContentType.Continue].gameObject.SetActive(
                false
            );
            _UpdateCursorMove();
        }
    }
}
