/*
 * Drives the save/load slot menu: it lists each save slot's date, play time and difficulty, takes
 * the player's choice, and runs a confirm dialog before saving, loading or deleting. Show locks
 * player, camera and pause input, fades the canvas in, and picks a starting slot; Decide and the
 * delete input open a dialog; Update polls the dialog result each frame and acts on it. Cancel
 * calls _Hide, whose fade-out ends in _HideEnd, which lifts the locks and calls Init to reset
 * every flag and disable the component. Button index 0 is the autosave and index i maps to player
 * slot i - 1.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class UILoadSave : SingletonMonoBehaviour<UILoadSave>
{
    [System.Serializable]
    public class ButtonParam
    {
        public GameObject m_emptyObj;
        public GameObject m_existObj;
        public GameObject m_savingObj;
        public Slider m_savingSlider;
        public RectTransform m_savingIcon;
        public TextMeshProUGUI m_dateText;
        public TextMeshProUGUI m_playtimeText;
        public TextMeshProUGUI m_difficultyText;
    }

    private const bool ENABLE_SAVING_ANIMATION = false;

    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas;
    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup;
    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime;
    [Header("土台オブジェクト")]
    [SerializeField] private RectTransform m_baseObj;
    [Header("イベント起動オブジェクト")]
    [SerializeField] private GameObject m_eventDrivenObj;
    [Header("見出しオブジェクト(ロード)")]
    [SerializeField] private GameObject m_headerObjLoad;
    [Header("見出しオブジェクト(セーブ)")]
    [SerializeField] private GameObject m_headerObjSave;
    [Header("汎用ウィンドウ(ロード)")]
    [SerializeField] private GameObject m_commonWindowObjLoad;
    [Header("汎用ウィンドウ(セーブ)")]
    [SerializeField] private GameObject m_commonWindowObjSave;
    [Header("ボタン項目")]
    [SerializeField] private NsButton[] m_buttons;
    [Header("ボタン項目")]
    [SerializeField] private ButtonParam[] m_buttonParams;

    /// <summary>
    /// True while a dialog opened here is pending; Update then only reads TemporaryData's confirm
    /// status.
    /// </summary>
    private bool m_showConfirm;
    public bool IsShowing { get; private set; }
    /// <summary>
    /// Set for the whole fade-in and fade-out so Update ignores delete and cancel input mid-fade.
    /// </summary>
    private bool m_nowFading;
    private bool m_isSave;
    /// <summary>
    /// Once a load starts this stays set, and Update returns at once so no further input or dialog
    /// is handled.
    /// </summary>
    private bool m_loadFlag;
    private bool m_saveFlag;
    /// <summary>
    /// Set both while the delete question is shown and while its completion notice is shown, so the
    /// OK branch in Update can tell the notice apart from the save-complete notice.
    /// </summary>
    private bool m_deleteFlag;
    private bool m_eventDriven;
    /// <summary>
    /// Makes the next PlayCursorSe call silent; set whenever this code moves the selection itself.
    /// </summary>
    private bool m_skipCursorSeFlag;

    /// <summary>
    /// A button index, not a player slot: 0 is the autosave and player slot = m_selectSlotId - 1.
    /// </summary>
    private int m_selectSlotId;

    /// <summary>
    /// Two-step flag: _ShowEnd reserves the tutorial, Update shows it on the next idle frame and
    /// marks it as shown so it can reselect the slot once the tutorial closes.
    /// </summary>
    private bool m_reserveSaveTutorial;
    private bool m_showSaveTutorial;

    /// <summary>
    /// Dialog header keys indexed by button index.
    /// </summary>
    private readonly string[] CONFIRM_HEADER_TEXT = new string[5] { "SYS_SAVE_SLOT_AUTO", "SYS_SAVE_SLOT_1", "SYS_SAVE_SLOT_2", "SYS_SAVE_SLOT_3", "SYS_SAVE_SLOT_4" };
    /// <summary>
    /// Indexed by the integer value of the saved difficulty.
    /// </summary>
    private readonly string[] DIFFICULTY_TEXT = new string[4] { "SYS_DIFFICULTY_EASY", "SYS_DIFFICULTY_NORMAL", "SYS_DIFFICULTY_HARD", "SYS_DIFFICULTY_NIGHTMARE" };
    /// <summary>
    /// Index into SystemData switches that records the save tutorial was already shown, so it
    /// appears only on the first save-mode open.
    /// </summary>
    private const int TUTORIAL_DETAIL_SYSTEM_SWITCH_ID = 21;

    private StringBuilder m_strBuilder;
    private bool[] m_existFlags;
    /// <summary>
    /// Packed timestamps used only to find the newest save; 0 when the slot is empty.
    /// </summary>
    private long[] m_saveDate;

    private const string TITLE_SCENE_NAME = "00_test00_title";
    private const string TITLE_UI_NAME = "UI_Title";

    private void Start()
    {
        // Arrays are sized here, before Init, because _UpdateList and Show index them by button
        // index.
        m_strBuilder = new StringBuilder();
        m_existFlags = new bool[m_buttons.Length];
        m_saveDate = new long[m_buttons.Length];

        Init();
    }

    public void Init()
    {
        // Puts every sub-object and flag back to the hidden state; also the final step of
        // _HideEnd.
        m_eventDrivenObj.SetActive(false);
        m_headerObjLoad.SetActive(false);
        m_headerObjSave.SetActive(false);
        m_commonWindowObjLoad.SetActive(false);
        m_commonWindowObjSave.SetActive(false);

        foreach (var button in m_buttons)
            button.interactable = false;

        m_canvasGroup.alpha = 0;
        m_canvas.SetActive(false);

        m_showConfirm = false;
        m_nowFading = false;
        m_isSave = false;
        m_loadFlag = false;
        m_saveFlag = false;
        m_deleteFlag = false;
        m_eventDriven = false;
        m_skipCursorSeFlag = false;
        m_selectSlotId = 0;
        IsShowing = false;

        // Disabling the component stops Update until Show sets enabled again.
        enabled = false;
    }

    void Update()
    {
        if (!IsShowing)
            return;

        // Once loading has begun nothing else may react; the scene change takes over.
        if (m_loadFlag)
            return;

        if (m_saveFlag)
        {
            // Spins the saving icon at -90 degrees per second from real time, so it keeps turning
            // when the time scale is 0.
            TransformHelper.SetLocalEulerAnglesZ(m_buttonParams[m_selectSlotId].m_savingIcon, -90f * Time.realtimeSinceStartup);
            return;
        }

        if (m_showConfirm)
        {
            // Status set by the dialog; NO returns focus to the slot the dialog was opened for.
            if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.NO)
            {
                m_showConfirm = false;
                m_deleteFlag = false;
                m_skipCursorSeFlag = true;
                EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
            }
            else if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.YES)
            {
                if (m_deleteFlag)
                {
                    // Button index minus one gives the player slot, so index 0 deletes the
                    // autosave.
                    PlayerData.Instance.DeletePlayerData(m_selectSlotId - 1);
                    _UpdateList();

                    // The delete can happen from the title screen or the pause menu, and whichever
                    // is showing must refresh its own continue or checkpoint display.
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == TITLE_SCENE_NAME)
                    {
                        var titleObj = GameObject.Find(TITLE_UI_NAME);
                        titleObj.GetComponent<UITitle>().UpdateContinueContent();
                    }
                    else if (UIPause.Instance.IsShowing)
                    {
                        UIPause.Instance.UpdateCheckPointContent();
                    }

                    // Both flags stay true so the OK on the following completion notice lands in
                    // the delete branch below.
                    m_showConfirm = true;
                    m_deleteFlag = true;
                    UIConfirm.ConfirmParam confirmParam = new()
                    {
                        m_type = UIConfirm.ConfirmType.OK,
                        m_keepMouseCursorOk = true,
                        m_keepShowingOk = false,
                    };
                    UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[m_selectSlotId], "SYS_CONFIRM_SAVE_DELETE_COMPLETE", confirmParam, true);
                }
                else if (m_isSave)
                {
                    // m_saveFlag is set before _Save so Update's spinner branch applies while the
                    // save is flagged; _SaveEnd clears it.
                    m_showConfirm = false;
                    m_saveFlag = true;
                    _Save();
                }
                else
                {
                    m_loadFlag = true;
                    // Loads player slot m_selectSlotId - 1 with a half-second linear fade to
                    // black.
                    SceneChanger.Instance.LoadGame(m_selectSlotId - 1, Ease.Linear, 0.5f, Color.black, true, false);
                }
            }
            else if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.OK)
            {
                // OK closes a completion notice: after a delete only focus returns, after a save
                // the buttons also need re-enabling because _Save disabled them.
                if (m_deleteFlag)
                {
                    m_showConfirm = false;
                    m_deleteFlag = false;
                    m_skipCursorSeFlag = true;
                    EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
                }
                else
                {
                    m_showConfirm = false;

                    foreach (var button in m_buttons)
                        button.interactable = true;

                    m_skipCursorSeFlag = true;
                    EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
                }
            }
        }
        else if (!m_nowFading && !UITutorialDetail.Instance.IsShowing)
        {
            // The tutorial is shown on a later frame than _ShowEnd, and the return skips input on
            // that frame.
            if (m_reserveSaveTutorial)
            {
                m_reserveSaveTutorial = false;
                m_showSaveTutorial = true;
                UITutorialDetail.Instance.Show(UITutorialDetail.TutorialDetailType.Save, false);
                return;
            }
            else if (m_showSaveTutorial)
            {
                // The tutorial has just closed, so focus is given back to the slot button.
                m_showSaveTutorial = false;
                EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
            }

            // Delete is checked before cancel, so one frame's input triggers at most one of them.
            if (NsInputManager.Instance.GetButtonDown("UIDelete"))
            {
                _DeleteSave();
            }
            else if (NsInputManager.Instance.GetButtonDown("UICancel"))
            {
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                _Hide();
            }
        }
    }

    /// <summary>
    /// Entry point; posX shifts the base panel sideways and eventDriven marks an open from an
    /// in-game event, which also freezes time and blurs the scene.
    /// </summary>
    public void Show(bool isSave, float posX = 0, bool eventDriven = false)
    {
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // Sound effects and voices are paused only in save mode; _HideEnd resumes them under the
        // same condition.
        if (isSave)
            AudioManager.Instance.PauseAllSeAndVoice();

        if (eventDriven)
        {
            m_eventDrivenObj.SetActive(true);
            // Time scale goes to 0 here, so every tween below uses SetUpdate(true) to run on
            // unscaled time.
            TimeController.Instance.ChangeTimeScale(0, 0);
        }

        TransformHelper.SetLocalPositionX(m_baseObj, posX);
        // The slot list is refreshed before choosing a starting slot, because that choice reads
        // m_existFlags and m_saveDate.
        _UpdateList();

        if (isSave)
        {
            m_headerObjSave.SetActive(true);
            m_commonWindowObjSave.SetActive(true);
            // The autosave slot cannot be written by hand, so its button is hidden in save mode.
            m_buttons[0].gameObject.SetActive(false);
        }
        else
        {
            m_headerObjLoad.SetActive(true);
            m_commonWindowObjLoad.SetActive(true);
            m_buttons[0].gameObject.SetActive(true);
        }

        // Vertical navigation wraps around: in save mode it cycles over indices 1..Length-1,
        // skipping the hidden autosave; in load mode over all buttons. With 5 buttons in save
        // mode, 1 goes up to 4 and 4 goes down to 1.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            Selectable selectOn_up = null;
            Selectable selectOn_down = null;

            if (isSave)
            {
                if (i == 1)
                    selectOn_up = m_buttons[m_buttons.Length - 1];
                else if (i > 0)
                    selectOn_up = m_buttons[i-1];

                if (i == m_buttons.Length - 1)
                    selectOn_down = m_buttons[1];
                else
                    selectOn_down = m_buttons[i + 1];
            }
            else
            {
                if (i == 0)
                    selectOn_up = m_buttons[m_buttons.Length - 1];
                else
                    selectOn_up = m_buttons[i - 1];

                if (i == m_buttons.Length - 1)
                    selectOn_down = m_buttons[0];
                else
                    selectOn_down = m_buttons[i + 1];
            }

            Navigation navigation = m_buttons[i].navigation;
            navigation.selectOnUp = selectOn_up;
            navigation.selectOnDown = selectOn_down;
            m_buttons[i].navigation = navigation;
        }

        // A retry save id is reused when valid for the mode: save mode needs 0 or above, while
        // load mode also accepts -1, which maps to the autosave button 0.
        bool useFirst = false;
        if (isSave)
        {
            if (TemporaryData.Instance.m_retrySaveId >= 0)
                m_selectSlotId = TemporaryData.Instance.m_retrySaveId + 1;
            else
                useFirst = true;
        }
        else
        {
            if (TemporaryData.Instance.m_retrySaveId >= -1)
                m_selectSlotId = TemporaryData.Instance.m_retrySaveId + 1;
            else
                useFirst = true;
        }

        // Otherwise the newest existing save is picked; >= lets a later index win a tie, and if no
        // slot exists the start index (1 in save mode, 0 in load mode) is kept.
        if (useFirst)
        {
            m_selectSlotId = (isSave ? 1 : 0);
            long maxSaveDate = 0;

            for (int i = m_selectSlotId; i < m_buttons.Length; i++)
            {
                if (m_existFlags[i] && m_saveDate[i] >= maxSaveDate)
                {
                    m_selectSlotId = i;
                    maxSaveDate = m_saveDate[i];
                }
            }
        }

        m_canvas.SetActive(true);
        // Cleared in _ShowEnd once the fade-in completes.
        m_nowFading = true;
        
        if (eventDriven)
        {
            VolumeController.Instance.SetBlur(4, m_fadeTime);
            UICaptionAndChoices.Instance.SetVisible(false, m_fadeTime * 0.5f);
            UIItemSimple.Instance.SetVisible(false, m_fadeTime * 0.5f);
            UITutorialSimple.Instance.SetVisible(false, m_fadeTime * 0.5f);
        }

        // SetUpdate(true) lets the fade finish even with the time scale at 0.
        m_canvasGroup.DOFade(1, m_fadeTime).SetUpdate(true).OnComplete(() => { _ShowEnd(isSave); });
        m_isSave = isSave;
        m_eventDriven = eventDriven;
        IsShowing = true;
        // Stops the automatic first selection from playing the cursor sound.
        m_skipCursorSeFlag = true;
        enabled = true;
    }

    private void _ShowEnd(bool isSave)
    {
        // Called when the fade-in completes; buttons become usable only now, so input during the
        // fade has nothing to hit.
        TemporaryData.Instance.ShowMouseCursor(true);
        m_nowFading = false;

        foreach (var button in m_buttons)
            button.interactable = true;

        // First save-mode open: mark the switch, flag system data for writing, and reserve the
        // tutorial.
        if (isSave && !SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID])
        {
            SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] = true;
            TemporaryData.Instance.m_isUpdateSystemData = true;
            m_reserveSaveTutorial = true;

            // Selecting the slot and then clearing the selection leaves nothing highlighted while
            // the tutorial is pending; Update selects the slot again when it closes.
            EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
            EventSystem.current.SetSelectedGameObject(null);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(m_buttons[m_selectSlotId].gameObject);
        }
    }
    private void _Hide()
    {
        // Hides the mouse cursor on close only for save-mode or event-driven opens.
        if (m_isSave || m_eventDriven)
            TemporaryData.Instance.ShowMouseCursor(false);

        m_nowFading = true;

        foreach (var button in m_buttons)
            button.interactable = false;

        if (m_eventDriven)
        {
            VolumeController.Instance.ResetBlur(m_fadeTime);
            UICaptionAndChoices.Instance.SetVisible(true, m_fadeTime * 0.5f);
            UIItemSimple.Instance.SetVisible(true, m_fadeTime * 0.5f);
            UITutorialSimple.Instance.SetVisible(true, m_fadeTime * 0.5f);
        }

        // The fade-out runs on unscaled time; _HideEnd undoes Show's setup once it completes.
        m_canvasGroup.DOFade(0, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }
    private void _HideEnd()
    {
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        // Restores normal time only if Show froze it.
        if(m_eventDriven)
            TimeController.Instance.ChangeTimeScale(1, 0);

        if (m_isSave)
            AudioManager.Instance.ResumeAllSeAndVoice();

        TransformHelper.SetLocalPositionX(m_baseObj, 0);
        Init();
    }

    /// <summary>
    /// <para>スロットに対応するセーブデータを決定する</para>
    /// <para>(引数のスロットは0:オートセーブ, 1:スロット01, 2:スロット02, ...)</para>
    /// </summary>
    public void Decide(int slot)
    {
        // The slot is stored first because the confirm result is handled later in Update, which
        // reads m_selectSlotId.
        m_selectSlotId = slot;

        if (m_isSave)
        {
            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
            m_showConfirm = true;

            UIConfirm.ConfirmParam confirmParam = new()
            {
                m_type = UIConfirm.ConfirmType.YesOrNo,
                m_keepMouseCursorNo = true,
                m_keepMouseCursorYes = true,
                m_keepShowingNo = false,
                m_keepShowingYes = true,
            };

            // An occupied slot gets an overwrite question that includes its current details; an
            // empty slot gets a plain new-save question.
            if (m_existFlags[slot])
            {
                string saveDataText = _GetSaveDataText(slot);
                // _GetSaveDataText builds its result in this same builder, so its string is taken
                // before Clear and then re-appended.
                m_strBuilder.Clear();
                m_strBuilder.Append(saveDataText);
                m_strBuilder.Append(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_CONFIRM_SAVE_OVERRIDE"));
                UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[slot], m_strBuilder.ToString(), confirmParam, true, true, TextManager.TextCategory.System);
            }
            else
            {
                UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[slot], "SYS_CONFIRM_SAVE_NEW", confirmParam, true);
            }
        }
        else
        {
            // In load mode only occupied slots open a dialog; an empty slot plays the buzzer and
            // nothing else changes.
            if (m_existFlags[slot])
            {
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                m_showConfirm = true;

                UIConfirm.ConfirmParam confirmParam = new()
                {
                    m_type = UIConfirm.ConfirmType.YesOrNo,
                    m_keepMouseCursorNo = true,
                    m_keepMouseCursorYes = false,
                    m_keepShowingNo = false,
                    m_keepShowingYes = true,
                };

                string saveDataText = _GetSaveDataText(slot);
                m_strBuilder.Clear();
                m_strBuilder.Append(saveDataText);
                m_strBuilder.Append(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_CONFIRM_LOAD"));
                UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[slot], m_strBuilder.ToString(), confirmParam, true, true, TextManager.TextCategory.System);
            }
            else
            {
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
            }
        }
    }

    /// <summary>
    /// ボタンリストを更新する
    /// </summary>
    private void _UpdateList()
    {
        // Each button index i is checked against the save file name for player slot i - 1.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            string saveDataName = PlayerData.Instance.GetSaveDataName(i - 1);

            if (ES3.FileExists(saveDataName))
            {
                // Values whose key is absent are not touched, so the date, play time and
                // difficulty texts keep whatever they showed before.
                m_existFlags[i] = true;
                m_buttonParams[i].m_emptyObj.SetActive(false);
                m_buttonParams[i].m_existObj.SetActive(true);
                
                if (ES3.KeyExists("saveDate", saveDataName))
                {
                    DataTable.SaveDate saveDate = ES3.Load<DataTable.SaveDate>("saveDate", saveDataName);
                    // Packs the date into one sortable number, with each field in its own decimal
                    // digits and year in the highest place; for example hour 1, minute 2, second 3
                    // give 10203 in the low digits. Only comparisons in Show use it.
                    m_saveDate[i] = saveDate.second + saveDate.minute * 100 + saveDate.hour * 10000 + saveDate.day * 1000000 + saveDate.month * 100000000 + saveDate.year * 1000000000000;

                    m_strBuilder.Clear();
                    m_strBuilder.Append(saveDate.month.ToString("D2"));
                    m_strBuilder.Append("/");
                    m_strBuilder.Append(saveDate.day.ToString("D2"));
                    m_strBuilder.Append("/");
                    m_strBuilder.Append(saveDate.year.ToString("D4"));
                    m_strBuilder.Append(" ");
                    m_strBuilder.Append(saveDate.hour.ToString("D2"));
                    m_strBuilder.Append(":");
                    m_strBuilder.Append(saveDate.minute.ToString("D2"));
                    m_strBuilder.Append(":");
                    m_strBuilder.Append(saveDate.second.ToString("D2"));

                    m_buttonParams[i].m_dateText.SetText(m_strBuilder.ToString());
                }

                if (ES3.KeyExists("playTime", saveDataName))
                {
                    // Play time is stored in seconds as a float and cut to whole seconds; 3725
                    // becomes 1 hour, 2 minutes and 5 seconds, shown as 001:02:05.
                    int playTime = (int)ES3.Load<float>("playTime", saveDataName);
                    int hour = playTime / 3600;
                    int minute = (playTime % 3600) / 60;
                    int second = playTime % 60;

                    m_strBuilder.Clear();
                    m_strBuilder.Append(hour.ToString("D3"));
                    m_strBuilder.Append(":");
                    m_strBuilder.Append(minute.ToString("D2"));
                    m_strBuilder.Append(":");
                    m_strBuilder.Append(second.ToString("D2"));
                    
                    m_buttonParams[i].m_playtimeText.SetText(m_strBuilder.ToString());
                }

                if (ES3.KeyExists("difficulty", saveDataName))
                {
                    // The enum's integer value indexes DIFFICULTY_TEXT.
                    int difficulty = (int)ES3.Load<PlayerData.Difficulty>("difficulty", saveDataName);

                    m_buttonParams[i].m_difficultyText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, DIFFICULTY_TEXT[difficulty]));
                }
            }
            else
            {
                m_existFlags[i] = false;
                // Zero keeps an empty slot from beating any real save in the newest-slot search.
                m_saveDate[i] = 0;
                m_buttonParams[i].m_emptyObj.SetActive(true);
                m_buttonParams[i].m_existObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// セーブする
    /// </summary>
    private void _Save()
    {
        // Buttons stay disabled until the OK on the save-complete notice re-enables them in
        // Update.
        foreach (var button in m_buttons)
            button.interactable = false;

        // Both slot panels are hidden while the save is written; _SaveEnd shows the filled panel
        // again.
        m_buttonParams[m_selectSlotId].m_emptyObj.SetActive(false);
        m_buttonParams[m_selectSlotId].m_existObj.SetActive(false);
        // Writes to player slot m_selectSlotId - 1.
        PlayerData.Instance.SavePlayerData(m_selectSlotId - 1);
        _SaveEnd();
    }

    /// <summary>
    /// セーブが終了した時の処理
    /// </summary>
    private void _SaveEnd()
    {
        // 元の内容に戻す
        _UpdateList();
        // Forced on after the refresh so the slot just written shows its filled panel.
        m_buttonParams[m_selectSlotId].m_emptyObj.SetActive(false);
        m_buttonParams[m_selectSlotId].m_existObj.SetActive(true);
        
        // セーブ完了を伝えるダイアログを表示
        m_showConfirm = true;
        UIConfirm.ConfirmParam confirmParam = new()
        {
            m_type = UIConfirm.ConfirmType.OK,
            m_keepMouseCursorOk = true,
            m_keepShowingOk = false,
        };
        UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[m_selectSlotId], "SYS_CONFIRM_SAVE_COMPLETE", confirmParam, true);

        // Cleared last, after the completion notice is already queued.
        m_saveFlag = false;
    }

    /// <summary>
    /// セーブデータを削除する
    /// </summary>
    private void _DeleteSave()
    {
        // The delete target is the selected button, and only a button with existing data opens the
        // dialog; otherwise the key press does nothing.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (EventSystem.current.currentSelectedGameObject == m_buttons[i].gameObject && m_existFlags[i])
            {
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                m_showConfirm = true;

                // HoldYesOrNo is used only here, for the deletion question.
                UIConfirm.ConfirmParam confirmParam = new()
                {
                    m_type = UIConfirm.ConfirmType.HoldYesOrNo,
                    m_keepMouseCursorNo = true,
                    m_keepMouseCursorYes = true,
                    m_keepShowingNo = false,
                    m_keepShowingYes = true,
                };

                string saveDataText = _GetSaveDataText(i);
                m_strBuilder.Clear();
                m_strBuilder.Append(saveDataText);
                m_strBuilder.Append(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_CONFIRM_SAVE_DELETE"));
                UIConfirm.Instance.ShowConfirm(CONFIRM_HEADER_TEXT[i], m_strBuilder.ToString(), confirmParam, true, true, TextManager.TextCategory.System);

                // Set after the dialog opens so Update's YES branch deletes m_selectSlotId instead
                // of saving or loading.
                m_deleteFlag = true;
                m_selectSlotId = i;
                break;
            }
        }
    }

    /// <summary>
    /// セーブデータの内容を取得する
    /// </summary>
    private string _GetSaveDataText(int slot)
    {
        // Reads back the texts _UpdateList already wrote for this slot, so the list must be
        // refreshed first, and it reuses m_strBuilder, so callers take the returned string before
        // clearing it.
        m_strBuilder.Clear();
        m_strBuilder.Append("<align=right><b>");
        m_strBuilder.Append(m_buttonParams[slot].m_difficultyText.text);
        m_strBuilder.Append("</b></align></color>\n");

        m_strBuilder.Append("<color=#E0E0E0>");
        m_strBuilder.Append(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_SAVE_DATE"));
        m_strBuilder.Append("    ");
        m_strBuilder.Append(m_buttonParams[slot].m_dateText.text);
        m_strBuilder.Append("    ");
        m_strBuilder.Append(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_SAVE_PLAYTIME"));
        m_strBuilder.Append("    ");
        m_strBuilder.Append(m_buttonParams[slot].m_playtimeText.text);
        m_strBuilder.Append("</color>");

        // Two line breaks separate these details from the question the callers append after them.
        m_strBuilder.Append("\n\n");

        return m_strBuilder.ToString();
    }

    /// <summary>
    /// カーソル移動SEを再生する
    /// </summary>
    public void PlayCursorSe()
    {
        // Consumes the skip flag once, so only the first cursor-move sound after a forced
        // selection is dropped.
        if (m_skipCursorSeFlag)
        {
            m_skipCursorSeFlag = false;
            return;
        }

        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
    }
}
