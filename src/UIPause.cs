using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.Playables;
using UnityEngine.EventSystems;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Pause menu. m_buttons must be ordered like PauseContentType, because the enum value is used as
/// the index. The last button is the EventSkip entry.
/// </summary>
public class UIPause : SingletonMonoBehaviour<UIPause> {
    public enum PauseContentType {
        Resume,
        Checkpoint,
        Load,
        Options,
        BonusContents,
        MainMenu,
        Quit,
        EventSkip,
    }

    [HeaderAttribute("カンバス")]
    [SerializeField]
    GameObject m_canvas;

    [HeaderAttribute("カンバスグループ")]
    [SerializeField]
    CanvasGroup m_canvasGroup;

    [HeaderAttribute("フェード時間")]
    [SerializeField]
    float m_fadeTime = 0f;

    [HeaderAttribute("ボタン項目")]
    [SerializeField]
    NsButton[] m_buttons;

    [HeaderAttribute("操作ガイド")]
    [SerializeField]
    GameObject m_controlGuideObj;

    public bool IsShowing { get; private set; }

    bool m_showConfirm;
    PauseContentType m_waitConfirmContent;

    bool m_showLoad;
    bool m_showOption;
    bool m_showBonusContents;

    bool m_nowFading;

    bool m_quitFlag;

    bool m_skipFlag;
    bool m_skipCursorSeFlag;

    EventSkipSettings m_eventSkipSettings;

    private void Start() {
        Init();
    }

    public void Init() {
        // Buttons stay non-interactive until the fade-in completes in _ShowEnd.
        for(int i = 0; i < m_buttons.Length; i++) {
            m_buttons[i].interactable = false;
        }
        // Restores normal time scale, removes blur and shows the HUD panels instantly. This is
        // used both at start and after closing.
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(1f, 0f);
        SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(0f, Ease.Linear, true);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, 0f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, 0f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, 0f);
        m_canvasGroup.alpha = 0f;
        m_canvas.SetActive(false);
        m_showConfirm = false;
        m_showLoad = false;
        m_showOption = false;
        m_showBonusContents = false;
        m_nowFading = false;
        m_quitFlag = false;
        m_skipFlag = false;
        m_skipCursorSeFlag = false;
        IsShowing = false;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isPause = false;
    }

    /// <summary>
    /// States are checked in priority order: closed, quitting, skipping, confirm dialog,
    /// sub-screens, then open. Only the first matching state runs each frame.
    /// </summary>
    private void LateUpdate() {
        if (!IsShowing) {
            // Opening needs pause to be allowed and the screen fade to be fully cleared.
            if(SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Pause")
                && SingletonMonoBehaviour<TemporaryData>.Instance.IsCanPauseMenu()
                && SingletonMonoBehaviour<FadeController>.Instance.IsCleared()) {
                ShowPause();
            }
            return;
        }
        if (m_quitFlag) {
            // Quit waits until the fade-out fully covers the screen.
            if (SingletonMonoBehaviour<FadeController>.Instance.IsCovered()) {
                m_quitFlag = false;
                Application.Quit();
            }
            return;
        }
        if (m_skipFlag) {
            // While a skip is running, all menu input is ignored until Init clears the flag.
            return;
        }
        if (m_showConfirm) {
            // Polls the confirm dialog result. NONE keeps waiting.
            if(SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.NO) {
                _ConfirmDecide(false);
            }else if(SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.YES) {
                _ConfirmDecide(true);
            }
            return;
        }
        if (m_showLoad) {
            if (!SingletonMonoBehaviour<UILoadSave>.Instance.IsShowing) {
                m_showLoad = false;
                m_controlGuideObj.SetActive(true);
                // Reselecting the returning button would otherwise play the cursor sound, so that
                // first sound is suppressed.
                m_skipCursorSeFlag = true;
                EventSystem.current.SetSelectedGameObject(m_buttons[(int)PauseContentType.Load].gameObject);
            }
            return;
        }
        if (m_showOption) {
            if (!SingletonMonoBehaviour<UIOption>.Instance.IsShowing) {
                m_showOption = false;
                m_controlGuideObj.SetActive(true);
                m_skipCursorSeFlag = true;
                EventSystem.current.SetSelectedGameObject(m_buttons[(int)PauseContentType.Options].gameObject);
            }
            return;
        }
        if (m_showBonusContents) {
            if (!SingletonMonoBehaviour<UIBonusContents>.Instance.IsShowing) {
                m_showBonusContents = false;
                m_controlGuideObj.SetActive(true);
                m_skipCursorSeFlag = true;
                EventSystem.current.SetSelectedGameObject(m_buttons[(int)PauseContentType.BonusContents].gameObject);
            }
            return;
        }
        // Pause and UICancel are ignored while a fade is in progress, so open and close tweens
        // cannot overlap.
        if (!m_nowFading) {
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Pause")) {
                HidePause();
            }
            else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")) {
                HidePause();
            }
            return;
        }
    }

    public void ShowPause() {
        //コントローラのロック
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        //SE等を止める
        SingletonMonoBehaviour<AudioManager>.Instance.PauseAllSeAndVoice();
        //時間を止める    
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(0f, 0f);
        //シーンスキップ
        if(m_eventSkipSettings && m_eventSkipSettings.gameObject.activeInHierarchy) {
            // The last button appears only while event skip settings exist and are active in the
            // hierarchy.
            m_buttons[m_buttons.Length - 1].gameObject.SetActive(true);
        } else {
            m_buttons[m_buttons.Length - 1].gameObject.SetActive(false);
        }
        // Builds wrap-around vertical navigation, where up is the previous button and down is the
        // next. Example: 8 buttons with skip hidden gives index 0 up to 6 and index 6 down to 0.
        // The hidden last button gets no down target.
        for (int i = 0; i < m_buttons.Length; i++) {
            NsButton plus = null;
            NsButton minus = null;
            if (i == 0) {
                if (m_eventSkipSettings && m_eventSkipSettings.gameObject.activeInHierarchy) {
                    plus = m_buttons[m_buttons.Length - 1];
                } else {
                    plus = m_buttons[m_buttons.Length - 2];
                }
            } else {
                plus = m_buttons[i - 1];
            }
            if (m_eventSkipSettings && m_eventSkipSettings.gameObject.activeInHierarchy) {
                if (i == m_buttons.Length - 1) {
                    minus = m_buttons[0];
                } else {
                    minus = m_buttons[i + 1];
                }
            } else {
                if (i == m_buttons.Length - 2) {
                    minus = m_buttons[0];
                } else if(i != m_buttons.Length - 1) {
                    minus = m_buttons[i + 1];
                }
            }
            Navigation n = m_buttons[i].navigation;
            n.selectOnUp = plus;
            n.selectOnDown = minus;
            m_buttons[i].navigation = n;
        }
        //明転開始
        m_canvas.SetActive(true);
        m_nowFading = true;
        SingletonMonoBehaviour<VolumeController>.Instance.SetBlur(4f, m_fadeTime, Ease.Linear, true);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        // SetUpdate(true) is required because the time scale was just set to zero. Without it the
        // tween would never finish and _ShowEnd would never run.
        m_canvasGroup.DOFade(1f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);
        //終了
        IsShowing = true;
        // Suppresses the cursor sound for the Resume selection made in _ShowEnd.
        m_skipCursorSeFlag = true;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isPause = true;
    }
    void _ShowEnd() {
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(true);
        m_nowFading = false;
        for(int i = 0; i < m_buttons.Length; i++) {
            m_buttons[i].interactable = true;
        }
        EventSystem.current.SetSelectedGameObject(m_buttons[(int)PauseContentType.Resume].gameObject);
    }

    public void HidePause() {
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
        m_nowFading = true;
        // Buttons are disabled first so nothing can be decided during the fade-out.
        for(int i = 0; i < m_buttons.Length; i++) {
            m_buttons[i].interactable = false;
        }
        SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(m_fadeTime, Ease.Linear, true);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        m_canvasGroup.DOFade(0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }

    /// <summary>
    /// Control locks are released only after the fade-out. Init then restores the time scale before
    /// audio resumes.
    /// </summary>
    void _HideEnd() {
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        Init();
        SingletonMonoBehaviour<AudioManager>.Instance.ResumeAllSeAndVoice();
    }

    public void Decide(PauseContentType type) {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
        switch(type) {
            case PauseContentType.Resume:
                HidePause();
                break;
            case PauseContentType.Checkpoint:
                m_showConfirm = true;
                m_waitConfirmContent = type;
                // Clearing the selection keeps the menu buttons from receiving input while the
                // dialog is shown.
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
                    "SYS_PAUSE_CHECKPOINT",
                    "SYS_CONFIRM_CHECKPOINT",
                    new UIConfirm.ConfirmParam {
                        m_type = UIConfirm.ConfirmType.YesOrNo,
                        m_keepMouseCursorNo = true,
                        m_keepMouseCursorYes = false,
                        m_keepShowingNo = false,
                        m_keepShowingYes = true
                    },
                    true, false,
                    TextManager.TextCategory.System
                );
                break;
            case PauseContentType.Load:
                m_showLoad = true;
                m_controlGuideObj.SetActive(false);
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UILoadSave>.Instance.Show(false, 270f, false);
                break;
            case PauseContentType.Options:
                m_showOption = true;
                m_controlGuideObj.SetActive(false);
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UIOption>.Instance.Show(270f);
                break;
            case PauseContentType.BonusContents:
                m_showBonusContents = true;
                m_controlGuideObj.SetActive(false);
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UIBonusContents>.Instance.Show(270f);
                break;
            case PauseContentType.MainMenu:
                m_showConfirm = true;
                m_waitConfirmContent = type;
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
                    "SYS_PAUSE_MAINMENU",
                    "SYS_CONFIRM_MAINMENU",
                    new UIConfirm.ConfirmParam {
                        m_type = UIConfirm.ConfirmType.YesOrNo,
                        m_keepMouseCursorNo = true,
                        m_keepMouseCursorYes = false,
                        m_keepShowingNo = false,
                        m_keepShowingYes = true
                    },
                    true, false,
                    TextManager.TextCategory.System
                );
                break;
            case PauseContentType.Quit:
                m_showConfirm = true;
                m_waitConfirmContent = type;
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
                    "SYS_PAUSE_QUIT",
                    "SYS_CONFIRM_QUIT",
                    new UIConfirm.ConfirmParam {
                        m_type = UIConfirm.ConfirmType.YesOrNo,
                        m_keepMouseCursorNo = true,
                        m_keepMouseCursorYes = false,
                        m_keepShowingNo = false,
                        m_keepShowingYes = true
                    },
                    true, false,
                    TextManager.TextCategory.System
                );
                break;
            case PauseContentType.EventSkip:
                // m_skipFlag freezes LateUpdate. Only the timeline path clears it, through Init.
                m_skipFlag = true;
                EventSystem.current.SetSelectedGameObject(null);
                SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
                // Any other skip type only releases the controls and leaves the menu frozen.
                if (m_eventSkipSettings.m_eventSkipType == EventSkipSettings.EventSkipType.ChangeScene) {
                    SingletonMonoBehaviour<SceneChanger>.Instance.ChangeScene(m_eventSkipSettings.m_sceneName, Ease.Linear, 0.5f, Color.black, null, 0f, 0f, null, 0f, 0f, m_eventSkipSettings.m_showIndicator, m_eventSkipSettings.m_stopBgm, m_eventSkipSettings.m_playerPos, m_eventSkipSettings.m_playerRot, m_eventSkipSettings.m_cameraRot);
                } else if(m_eventSkipSettings.m_eventSkipType == EventSkipSettings.EventSkipType.SkipTimeline) {
                    StartCoroutine(_TimelineSkip());
                }
                break;
        }
    }
    void _ConfirmDecide(bool isYes) {
        // The status is reset first so the same answer is not handled again on the next frame.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus = TemporaryData.ConfirmStatus.NONE;
        switch (m_waitConfirmContent) {
            case PauseContentType.Checkpoint:
                // On yes, m_showConfirm stays true, which keeps the menu blocked while the scene
                // changes.
                if (isYes) {
                    SingletonMonoBehaviour<SceneChanger>.Instance.LoadGame(SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId, Ease.Linear, 0.5f, Color.black, true, true, true);
                }else {
                    m_showConfirm = false;
                    m_skipCursorSeFlag = true;
                    // Casting the content type to an index relies on m_buttons matching the enum
                    // order.
                    EventSystem.current.SetSelectedGameObject(m_buttons[(int)m_waitConfirmContent].gameObject);
                }
                break;
            case PauseContentType.MainMenu:
                if (isYes) {
                    SingletonMonoBehaviour<SceneChanger>.Instance.ReturnToTitle(Ease.Linear, 0.5f, Color.black, true);
                } else {
                    m_showConfirm = false;
                    m_skipCursorSeFlag = true;
                    EventSystem.current.SetSelectedGameObject(m_buttons[(int)m_waitConfirmContent].gameObject);
                }
                break;
            case PauseContentType.Quit:
                if (isYes) {
                    // Makes LateUpdate quit once the fade-out covers the screen.
                    m_quitFlag = true;
                    // System data is written only when it is marked as updated.
                    if (SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData) {
                        SingletonMonoBehaviour<SystemData>.Instance.SaveSystemData(false);
                        do {
                        } while (SingletonMonoBehaviour<SystemData>.Instance.nowSaving);
                    }
                    SingletonMonoBehaviour<FadeController>.Instance.FadeOut(Ease.Linear, true, 0.5f, Color.black);
                } else {
                    m_showConfirm = false;
                    m_skipCursorSeFlag = true;
                    EventSystem.current.SetSelectedGameObject(m_buttons[(int)m_waitConfirmContent].gameObject);
                }
                break;
        }
    }

    public void PlayCursorSe() {
        //ファーストタッチを飛ばす
        if (m_skipCursorSeFlag) {
            m_skipCursorSeFlag = false;
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
    }

    //チェックポイントの状況を更新する
    public void UpdateCheckPointContent() {
        for(int i = 0; i < m_buttons.Length; i++) {
            // Each button is expected to carry UIPartsPauseContent. The loop stops at the first
            // Checkpoint entry.
            UIPartsPauseContent content = m_buttons[i].GetComponent<UIPartsPauseContent>();
            if(content.GetContentType() == PauseContentType.Checkpoint) {
                content.UpdateCheckPointContent();
                break;
            }
        }
    }

    public void SetEventSkipSettings(EventSkipSettings eventSkipSettings) {
        m_eventSkipSettings = eventSkipSettings;
    }

    IEnumerator _TimelineSkip() {
        //暗転
        SingletonMonoBehaviour<FadeController>.Instance.FadeOut(Ease.Linear, true, 0.5f, Color.black);
        // Waits for the fade-out to finish so the jump to the timeline's end happens off screen.
        while (SingletonMonoBehaviour<FadeController>.Instance.IsFading) {
            yield return null;
        }
        //タイムラインの時間を終了にしてから止める
        m_eventSkipSettings.m_playableDirector.time = m_eventSkipSettings.m_playableDirector.playableAsset.duration;
        m_eventSkipSettings.m_playableDirector.Evaluate();
        m_eventSkipSettings.m_playableDirector.Stop();
        //初期化
        Init();
        SingletonMonoBehaviour<AudioManager>.Instance.ResumeAllSeAndVoice();
        SingletonMonoBehaviour<FadeController>.Instance.FadeIn(Ease.Linear, true, 0.5f, Color.black);
    }
}
