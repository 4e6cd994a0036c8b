/*
 * Runs the game-over screen. Init hides every canvas group, makes the buttons non-interactable and
 * disables the component. Show locks controls, stops the BGM, chooses which of the four buttons
 * are visible, rewires their up/down navigation and starts delayed fade-ins; the contents fade's
 * completion calls _ShowEnd, which enables the buttons, counts deaths per difficulty in SystemData
 * and may open a difficulty-change prompt. While enabled, Update polls the shared
 * TemporaryData.m_confirmStatus to move m_confirmStatus from DifficultyChange to
 * CompleteDifficultyChange and then into Decide(0), and notices when the load window has closed.
 * Select, Deselect and Decide take one button index, which addresses m_buttons,
 * m_canvasGroupButtons and m_descriptionLabels alike.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

// ゲームオーバー管理
public class UIGameOver : SingletonMonoBehaviour<UIGameOver>
{
    //========================================
    // 定数
    //========================================
    // その他
    private const int SHOW_DIFFICULTY_CHANGE_DEATH_COUNT = 5;								// 難易度変更ウィンドウを表示する死亡回数
    /// <summary>
    /// Index into SystemData.m_switches. _ShowEnd sets it to true when it opens the automatic
    /// prompt on NORMAL, and its condition requires this switch to be false, so the prompt does not
    /// open automatically again while the switch stays set.
    /// </summary>
    private const int SHOW_DIFFICULTY_CHANGE_WINDOW_NORMAL_SWITCH_ID = 10;					// 難易度変更ウィンドウを表示したかどうかのスイッチ番号(通常用)
    /// <summary>
    /// Same role as the NORMAL switch, but checked and set only on the HARD branch of _ShowEnd.
    /// </summary>
    private const int SHOW_DIFFICULTY_CHANGE_WINDOW_HARD_SWITCH_ID = 11;					// 難易度変更ウィンドウを表示したかどうかのスイッチ番号(ハード用)
    /// <summary>
    /// Index into SystemData.m_variables. _ShowEnd increments it only while it is below
    /// SHOW_DIFFICULTY_CHANGE_DEATH_COUNT, so the stored count stops at 5.
    /// </summary>
    private const int DEATH_COUNT_NORMAL_VARIABLE_ID = 1;									// 命尽きた回数を数える用の変数番号(通常用)
    /// <summary>
    /// HARD counterpart of the NORMAL death counter, with the same cap of 5.
    /// </summary>
    private const int DEATH_COUNT_HARD_VARIABLE_ID = 2;										// 命尽きた回数を数える用の変数番号(ハード用)

    //========================================
    // インスペクタ設定
    //========================================
    // 全体
    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas;															// カンバス

    // フェード処理
    [Header("カンバスグループ(背景)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupBackGround;											// カンバスグループ(背景)
    [Header("カンバスグループ(ロゴ)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupLogo;													// カンバスグループ(ロゴ)
    [Header("カンバスグループ(選択肢)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupContents;												// カンバスグループ(選択肢)
    [Header("カンバスグループ(説明テキスト)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupDescription;											// カンバスグループ(説明テキスト)
    [Header("カンバスグループ(操作ガイド)")]
    [SerializeField]
    private CanvasGroup m_canvasGroupControlGuide;											// カンバスグループ(操作ガイド)
    /// <summary>
    /// Delay for both the background and the logo fade in Show, because the logo reuses the
    /// background timing.
    /// </summary>
    [Header("背景の表示ディレイ")]
    [SerializeField]
    private float m_backGroundDelay;														// 背景のフェードまでのディレイ
    [Header("背景のフェード時間")]
    [SerializeField]
    private float m_backGroundFadeTime;														// 背景のフェードにかかる時間
    /// <summary>
    /// Also used for the description and control guide fades. The contents fade's OnComplete calls
    /// _ShowEnd, so buttons stay non-interactable for m_contentsDelay + m_contentsFadeTime after
    /// Show.
    /// </summary>
    [Header("選択肢の表示ディレイ")]
    [SerializeField]
    private float m_contentsDelay;															// 選択肢のフェードまでのディレイ
    [Header("選択肢のフェード時間")]
    [SerializeField]
    private float m_contentsFadeTime;                                                       // 選択肢のフェードにかかる時間

    // ボタン
    [Header("ボタン項目")]
    [SerializeField]
    private NsButton[] m_buttons;															// ボタン項目
    /// <summary>
    /// Init indexes this array with the same i as m_buttons, and Select and Deselect use the button
    /// id, so it must match m_buttons in length and order.
    /// </summary>
    [Header("カンバスグループ(ボタン)")]
    [SerializeField]
    private CanvasGroup[] m_canvasGroupButtons;												// カンバスグループ(ボタン)
    /// <summary>
    /// Alpha of an unfocused button. Init resets buttons to it and Deselect fades back to it, while
    /// Select fades the focused button to 1.
    /// </summary>
    [Header("ボタンの不透明度(通常時)")]
    [SerializeField]
    private float m_buttonAlpha;															// ボタンの不透明度(通常時(アルファ値の値))

    // 説明テキスト
    [Header("説明テキスト")]
    [SerializeField]
    private TextMeshProUGUI m_descriptionText;												// 説明テキスト
    /// <summary>
    /// Read by Select with the button id, so each button needs a label here. Each label is looked
    /// up in TextManager's System category.
    /// </summary>
    [Header("説明テキストラベル")]
    [SerializeField]
    private string[] m_descriptionLabels;													// 説明テキストラベル

    //========================================
    // メンバ
    //========================================
    //----------------------------------------
    // 状態
    //----------------------------------------
    // フェード処理
    private bool m_nowFading;                                                               // フェード中かどうか

    // カーソル移動SE
    private bool m_skipCursorSeFlag;														// カーソル移動SEを鳴らさないか

    //----------------------------------------
    // 変数
    //----------------------------------------
    // その他
    private bool m_existFlag;																// 中断セーブが存在するか
    /// <summary>
    /// Set only by _ShowLoadEnd. When it is true and UILoadSave no longer reports IsShowing, Update
    /// calls _ShowLoad(false) to bring the game-over items back.
    /// </summary>
    private bool m_showLoad;																// ロードウィンドウは表示されているか
    /// <summary>
    /// Last id passed to Select. Focus returns to this button after the difficulty prompt is
    /// declined or the load window closes; _ShowEnd resets it to 0 before the automatic prompt.
    /// </summary>
    private int m_selectCursorId;															// カーソルが現在セットされているボタンのID

    // オーディオ
    private bool m_audioFadeOutFlag;														// オーディオのフェードアウトを開始したかどうか
    /// <summary>
    /// Advanced by Time.deltaTime in Update and reset to 0 in Show. Once it reaches 4 seconds,
    /// Update fades the audio out, at most once per Show because of m_audioFadeOutFlag.
    /// </summary>
    private float m_timer;                                                                  // ゲームオーバーウィンドウの表示が出たときからの時間

    // 確認処理
    private ConfirmStatus m_confirmStatus;													// 確認処理の状態

    //========================================
    // 関数
    //========================================
    //----------------------------------------
    // 初期化
    //----------------------------------------
    void Start()
    {
        // 初期化
        Init();
    }

    //----------------------------------------
    // 更新
    //----------------------------------------
    void Update()
    {
        // ゲームオーバーウィンドウの表示が出たときからの時間を進める
        m_timer += Time.deltaTime;
        // 4秒経っていれば
        if (!m_audioFadeOutFlag && m_timer >= 4.0f)
        {
            // フェードアウトフラグを立てる
            m_audioFadeOutFlag = true;
            // シーン切り替え中でなければ
            if (!TemporaryData.Instance.m_isChangeScene)
            {
                // ゲームオーバーのオーディオをフェードアウトする場合はフラグを立てる
                TemporaryData.Instance.m_gameOverAudioFadeOutFlag = true;
                // オーディオをフェードアウトさせる
                AudioManager.Instance.FadeOutAudioMixerVolumeRatio(false, true, true, false, true, false, 4.0f);
            }
        }

        // 確認状態によって
        switch (m_confirmStatus)
        {
            // 難易度変更確認
            case ConfirmStatus.DifficultyChange:
                // 「難易度変更しない」が選ばれていたら
                if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.NO)
                {
                    // 説明テキストをフェードイン
                    m_canvasGroupDescription.DOKill(false);
                    // Existing tweens are killed first so the 0.1 s fade-out started by _ShowEnd
                    // or Decide cannot keep running against this fade-in.
                    m_canvasGroupDescription.DOFade(1.0f, 0.1f);

                    // 状態を戻す
                    m_confirmStatus = ConfirmStatus.None;

                    // ボタンの入力判定をオンにする
                    for (int i = 0; i < m_buttons.Length; i++)
                    {
                        // Buttons are re-enabled here because Decide(2) turned them off before
                        // opening the prompt.
                        m_buttons[i].interactable = true;
                    }

                    // カーソル移動音をなしにする
                    m_skipCursorSeFlag = true;

                    // カーソルをセットしていたボタンにカーソルを合わせる
                    EventSystem.current.SetSelectedGameObject(m_buttons[m_selectCursorId].gameObject);
                }
                // 「難易度変更する」が選ばれていたら
                else if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.YES)
                {
                    // 難易度変更完了確認状態にする
                    m_confirmStatus = ConfirmStatus.CompleteDifficultyChange;

                    // 難易度が変更できたことを表示する

                    // 通常
                    if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NORMAL)
                    {
                        // 通常にしました
                        UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
                        // OK-only dialog; the CompleteDifficultyChange case below waits for
                        // TemporaryData to report OK.
                        param.m_type = UIConfirm.ConfirmType.OK;
                        param.m_keepMouseCursorOk = false;
                        param.m_keepShowingOk = true;
                        // The message is picked from PlayerData.m_difficulty as it reads on the
                        // frame the YES result is seen.
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGED_NORMAL", param, true, false, TextManager.TextCategory.System);
                    }
                    // ハード
                    else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.HARD)
                    {
                        // ハードにしました
                        UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
                        param.m_type = UIConfirm.ConfirmType.OK;
                        param.m_keepMouseCursorOk = false;
                        param.m_keepShowingOk = true;
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGED_HARD", param, true, false, TextManager.TextCategory.System);
                    }
                    // ナイトメア
                    else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NIGHTMARE)
                    {
                        // ナイトメアにしました
                        UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
                        param.m_type = UIConfirm.ConfirmType.OK;
                        param.m_keepMouseCursorOk = false;
                        param.m_keepShowingOk = true;
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGED_NIGHTMARE", param, true, false, TextManager.TextCategory.System);
                    }
                }
                // While the dialog reports neither YES nor NO, the state stays DifficultyChange
                // and is polled again next frame.
                break;

            // 難易度変更完了確認
            case ConfirmStatus.CompleteDifficultyChange:
                // 「OK」が選ばれていたら
                if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.OK)
                {
                    // 難易度変更予約
                    TemporaryData.Instance.m_reserveChangeDifficulty = true;

                    // 状態を戻す
                    m_confirmStatus = ConfirmStatus.None;

                    // 中断セーブから再開
                    Decide(0);
                }
                // Until OK is reported the state stays CompleteDifficultyChange. After OK, the
                // reservation is set before Decide(0), so a following Show hides button 2 and
                // skips the automatic prompt.
                break;

            // なし
            default:
                {
                    // フェード中でなく
                    if (!m_nowFading)
                    {
                        // ロードウィンドウを表示していたが、閉じられていたら
                        if (m_showLoad &&
                            !UILoadSave.Instance.IsShowing)
                        {
                            // ゲームオーバーの項目を再表示
                            _ShowLoad(false);
                        }
                    }
                }
                // Runs only when no fade is in progress, so a fade started by _ShowLoad(false) is
                // not restarted on every frame before _ShowLoadEnd clears the flags.
                break;
        }
    }

    //----------------------------------------
    // ゲームオーバー状態の初期化
    //----------------------------------------
    public void Init()
    {
        // ボタンの入力判定をオフにする
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // Buttons stay non-interactable until _ShowEnd or _ShowLoadEnd turns them back on.
            m_buttons[i].interactable = false;
            // Killing a running Select or Deselect fade first keeps it from overwriting the alpha
            // set on the next line.
            m_canvasGroupButtons[i].DOKill(false);
            m_canvasGroupButtons[i].alpha = m_buttonAlpha;
        }

        // 説明テキストを空に
        m_descriptionText.SetText("");

        // カンバスグループアクティブ
        m_canvasGroupLogo.gameObject.SetActive(true);
        // Reactivated because _ShowLoadEnd(true) deactivates these four groups while the load
        // window is open.
        m_canvasGroupContents.gameObject.SetActive(true);
        m_canvasGroupDescription.gameObject.SetActive(true);
        m_canvasGroupControlGuide.gameObject.SetActive(true);

        // カンバスグループをフェードイン中の場合はそれを終了
        m_canvasGroupBackGround.DOKill(false);
        // Tweens left over from Show or _ShowLoad are killed before alpha is zeroed, otherwise
        // they would keep fading the groups in.
        m_canvasGroupLogo.DOKill(false);
        m_canvasGroupContents.DOKill(false);
        m_canvasGroupDescription.DOKill(false);
        m_canvasGroupControlGuide.DOKill(false);

        // カンバスグループの色を透明に
        m_canvasGroupBackGround.alpha = 0.0f;
        m_canvasGroupLogo.alpha = 0.0f;
        m_canvasGroupContents.alpha = 0.0f;
        m_canvasGroupDescription.alpha = 0.0f;
        m_canvasGroupControlGuide.alpha = 0.0f;

        // ゲームオーバーウィンドウを表示しない
        m_canvas.SetActive(false);

        // フェード中解除
        m_nowFading = false;

        // カーソル移動SEをなしに
        m_skipCursorSeFlag = false;

        // 状態初期化
        m_existFlag = false;
        // Clearing this flag keeps Update from reopening the game-over items for a load window
        // from an earlier showing.
        m_showLoad = false;
        // Focus falls back to the first button.
        m_selectCursorId = 0;

        // オーディオ初期化
        m_audioFadeOutFlag = false;
        // Init then disables the component, so Update and this timer stop until Show sets enabled
        // back to true.
        m_timer = 0.0f;

        // 確認状態の初期化
        m_confirmStatus = ConfirmStatus.None;

        // 機能停止
        enabled = false;
    }

    //----------------------------------------
    // ゲームオーバーウィンドウ表示
    //----------------------------------------
    public void Show()
    {
        // 操作固定
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // BGM停止
        AudioManager.Instance.StopBgm(4.0f, 0.0f);

        // Kills tweens whose target is the audio mixer, just before the 4-second fade-out timer is
        // restarted.
        AudioManager.Instance.GetAudioMixer().DOKill(false);
        // SEフェードアウト中かどうか解除
        m_audioFadeOutFlag = false;
        // ゲームオーバーウィンドウの表示が出たときからの時間をリセット
        m_timer = 0.0f;

        // 中断セーブが存在する場合はボタンを表示する
        m_existFlag = (-1 <= TemporaryData.Instance.m_retrySaveId && TemporaryData.Instance.m_retrySaveId < 4);
        // A retry save counts as present when m_retrySaveId lies in -1..3 inclusive; for example 3
        // shows button 0, while 4 or -2 hide it.
        if (m_existFlag)
        {
            m_buttons[0].gameObject.SetActive(true);
        }
        else
        {
            m_buttons[0].gameObject.SetActive(false);
        }

        // 中断セーブが存在し、通常以上で、難易度変更予約がない場合はボタンを表示する
        if (m_existFlag
            && PlayerData.Instance.m_difficulty >= PlayerData.Difficulty.NORMAL
            && !TemporaryData.Instance.m_reserveChangeDifficulty)
        {
            // The difficulty button needs a retry save, a difficulty at or above NORMAL in enum
            // order, and no pending reservation; otherwise it is hidden.
            m_buttons[2].gameObject.SetActive(true);
        }
        else
        {
            m_buttons[2].gameObject.SetActive(false);
        }

        // Rebuilds wrapping up/down links for exactly four buttons, skipping hidden buttons 0 and
        // 2. With both hidden, button 1 links up to the last button and down to 3, and button 3
        // links up and down to 1, so focus alternates between them.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // Any index past 3 keeps null links.
            Selectable upSelectable = null; ;
            Selectable downSelectable = null;

            switch (i)
            {
                // Button 0 is linked only when it is visible, so it wraps up to the last button
                // and goes down to 1.
                case 0:
                    upSelectable = m_buttons[m_buttons.Length - 1];
                    downSelectable = m_buttons[1];
                    break;

                case 1:
                    // Button 1 is always shown by this method, so it needs a target whether or not
                    // button 0 exists.
                    if (m_buttons[0].gameObject.activeSelf)
                    {
                        upSelectable = m_buttons[0];
                    }
                    else
                    {
                        upSelectable = m_buttons[m_buttons.Length - 1];
                    }

                    // Down from button 1 skips to 3 when the difficulty button is hidden.
                    if (m_buttons[2].gameObject.activeSelf)
                    {
                        downSelectable = m_buttons[2];
                    }
                    else
                    {
                        downSelectable = m_buttons[3];
                    }
                    break;

                // Button 2 is linked only when visible, between 1 and 3.
                case 2:
                    upSelectable = m_buttons[1];
                    downSelectable = m_buttons[3];
                    break;

                case 3:
                    // Up from button 3 skips to 1 when button 2 is hidden.
                    if (m_buttons[2].gameObject.activeSelf)
                    {
                        upSelectable = m_buttons[2];
                    }
                    else
                    {
                        upSelectable = m_buttons[1];
                    }

                    // Down from the last button wraps to 0, or to 1 when there is no retry save.
                    if (m_buttons[0].gameObject.activeSelf)
                    {
                        downSelectable = m_buttons[0];
                    }
                    else
                    {
                        downSelectable = m_buttons[1];
                    }
                    break;
            }

            // Navigation更新
            Navigation navigation = m_buttons[i].navigation;
            // Navigation is a struct, so the copy is edited and then assigned back; editing the
            // copy alone would not change the button.
            navigation.selectOnUp = upSelectable;
            navigation.selectOnDown = downSelectable;
            m_buttons[i].navigation = navigation;
        }

        // カンバスを表示
        m_canvas.SetActive(true);

        // フェードイン
        m_canvasGroupBackGround.DOFade(1.0f, m_backGroundFadeTime).SetUpdate(true).SetDelay(m_backGroundDelay);
        // The logo uses the background timing. SetUpdate(true) makes these tweens run regardless
        // of Time.timeScale.
        m_canvasGroupLogo.DOFade(1.0f, m_backGroundFadeTime).SetUpdate(true).SetDelay(m_backGroundDelay);
        // Only the contents tween carries OnComplete, so _ShowEnd runs once after this fade ends.
        m_canvasGroupContents.DOFade(1.0f, m_contentsFadeTime).SetUpdate(true).SetDelay(m_contentsDelay).OnComplete(_ShowEnd);
        m_canvasGroupDescription.DOFade(1.0f, m_contentsFadeTime).SetUpdate(true).SetDelay(m_contentsDelay);
        m_canvasGroupControlGuide.DOFade(1.0f, m_contentsFadeTime).SetUpdate(true).SetDelay(m_contentsDelay);
        // The caption, item and tutorial overlays are hidden over 0.5 s while the game-over screen
        // comes up.
        UICaptionAndChoices.Instance.SetVisible(false, 0.5f);
        UIItemSimple.Instance.SetVisible(false, 0.5f);
        UITutorialSimple.Instance.SetVisible(false, 0.5f);

        // フェード中にする
        m_nowFading = true;

        // カーソル移動SEをなしに
        m_skipCursorSeFlag = true;

        // 機能開始
        enabled = true;
    }

    //----------------------------------------
    // ゲームオーバーウィンドウ表示終了
    //----------------------------------------
    private void _ShowEnd()
    {
        // マウスカーソル表示
        TemporaryData.Instance.ShowMouseCursor(true);

        // フェード中解除
        m_nowFading = false;

        // ボタンの入力判定をオンにする
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // Input opens only after the fade-in ends, so a button cannot be pressed while still
            // invisible.
            m_buttons[i].interactable = true;
        }

        //========================================
        // 難易度変更ウィンドウ表示確認
        //========================================
        // 通常の場合
        if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NORMAL)
        {
            // 命尽きた回数
            if (SystemData.Instance.m_variables[DEATH_COUNT_NORMAL_VARIABLE_ID] < SHOW_DIFFICULTY_CHANGE_DEATH_COUNT)
            {
                // Capped increment: a count of 4 becomes 5 and meets the check below on this same
                // death, while a count of 5 stays 5.
                SystemData.Instance.m_variables[DEATH_COUNT_NORMAL_VARIABLE_ID]++;
                // システムデータ更新
                TemporaryData.Instance.m_isUpdateSystemData = true;
            }

            // 中断セーブが存在し、難易度変更ウィンドウをまだ表示しておらず、命尽きた回数が既定値に達していて、難易度変更予約がされていない場合は難易度変更ウィンドウを表示する
            if (m_existFlag
                && !SystemData.Instance.m_switches[SHOW_DIFFICULTY_CHANGE_WINDOW_NORMAL_SWITCH_ID]
                && SystemData.Instance.m_variables[DEATH_COUNT_NORMAL_VARIABLE_ID] >= SHOW_DIFFICULTY_CHANGE_DEATH_COUNT
                && !TemporaryData.Instance.m_reserveChangeDifficulty)
            {
                // Setting the state here makes the branch below open the prompt instead of placing
                // focus on a button.
                m_confirmStatus = ConfirmStatus.DifficultyChange;
                // Marking the switch stops this automatic prompt from opening again on NORMAL.
                SystemData.Instance.m_switches[SHOW_DIFFICULTY_CHANGE_WINDOW_NORMAL_SWITCH_ID] = true;
                // システムデータ更新
                TemporaryData.Instance.m_isUpdateSystemData = true;
            }
        }
        // ハードの場合
        else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.HARD)
        {
            // 命尽きた回数
            if (SystemData.Instance.m_variables[DEATH_COUNT_HARD_VARIABLE_ID] < SHOW_DIFFICULTY_CHANGE_DEATH_COUNT)
            {
                // Same capped count as NORMAL, kept in the HARD variable; other difficulties do
                // not count here.
                SystemData.Instance.m_variables[DEATH_COUNT_HARD_VARIABLE_ID]++;
                // システムデータ更新
                TemporaryData.Instance.m_isUpdateSystemData = true;
            }

            // 中断セーブが存在し、難易度変更ウィンドウをまだ表示しておらず、命尽きた回数が既定値に達していて、難易度変更予約がされていない場合は難易度変更ウィンドウを表示する
            if (m_existFlag
                && !SystemData.Instance.m_switches[SHOW_DIFFICULTY_CHANGE_WINDOW_HARD_SWITCH_ID]
                && SystemData.Instance.m_variables[DEATH_COUNT_HARD_VARIABLE_ID] >= SHOW_DIFFICULTY_CHANGE_DEATH_COUNT
                && !TemporaryData.Instance.m_reserveChangeDifficulty)
            {
                // Same trigger as NORMAL, using the HARD switch and counter.
                m_confirmStatus = ConfirmStatus.DifficultyChange;
                // Marking the HARD switch stops this automatic prompt from opening again on HARD.
                SystemData.Instance.m_switches[SHOW_DIFFICULTY_CHANGE_WINDOW_HARD_SWITCH_ID] = true;
                // システムデータ更新
                TemporaryData.Instance.m_isUpdateSystemData = true;
            }
        }

        // 難易度変更ウィンドウ表示に決まっていたら
        if (m_confirmStatus == ConfirmStatus.DifficultyChange)
        {
            // 説明テキストをフェードアウト
            m_canvasGroupDescription.DOKill(false);
            // The description fades out behind the dialog; Update fades it back in if the player
            // declines.
            m_canvasGroupDescription.DOFade(0.0f, 0.1f);

            // カーソル位置を先頭のボタンにする
            m_selectCursorId = 0;

            // 難易度変更確認表示
            UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();

            // 通常
            if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NORMAL)
            {
                // Yes/No prompt whose answer Update reads from TemporaryData.m_confirmStatus on
                // later frames.
                param.m_type = UIConfirm.ConfirmType.HoldYesOrNo;
                param.m_keepMouseCursorNo = true;
                param.m_keepMouseCursorYes = true;
                param.m_keepShowingNo = false;
                param.m_keepShowingYes = true;

                // 「難易度変更確認」
                UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGE_NORMAL", param, true, false, TextManager.TextCategory.System);
            }
            // ハード
            else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.HARD)
            {
                // Same prompt settings as NORMAL, with the HARD message.
                param.m_type = UIConfirm.ConfirmType.HoldYesOrNo;
                param.m_keepMouseCursorNo = true;
                param.m_keepMouseCursorYes = true;
                param.m_keepShowingNo = false;
                param.m_keepShowingYes = true;

                // 「難易度変更確認」
                UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGE_HARD", param, true, false, TextManager.TextCategory.System);
            }
        }
        // 難易度変更ウィンドウ表示に決まっていなかったら
        else
        {
            // 中断セーブが存在していたら
            if (m_existFlag)
            {
                // 中断セーブからの再開ボタンにカーソルをセット
                EventSystem.current.SetSelectedGameObject(m_buttons[0].gameObject);
            }
            // 存在していなかったら
            else
            {
                // ロードボタンにカーソルをセット
                EventSystem.current.SetSelectedGameObject(m_buttons[1].gameObject);
            }
        }
    }

    //----------------------------------------
    // カーソル合わせ
    //----------------------------------------
    public void Select(int id)
    {
        // カーソルをセットしていたボタン設定
        m_selectCursorId = id;

        // カーソル移動SEをなしにしていれば
        if (m_skipCursorSeFlag)
        {
            // 解除
            m_skipCursorSeFlag = false;
        }
        // そうでなければ
        else
        {
            // カーソル音再生
            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        }

        // 説明テキスト表示
        m_descriptionText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, m_descriptionLabels[id]));

        // カーソルを合わせているボタンのカンバスグループを不透明に
        m_canvasGroupButtons[id].DOKill(false);
        // Kills the previous focus fade and brings this button to full opacity in 0.1 s,
        // independent of time scale.
        m_canvasGroupButtons[id].DOFade(1.0f, 0.1f).SetUpdate(true);
    }

    //----------------------------------------
    // カーソルを外し
    //----------------------------------------
    public void Deselect(int id)
    {
        // カーソルを外したボタンのカンバスグループを通常の不透明度に
        m_canvasGroupButtons[id].DOKill(false);
        // Returns the button to m_buttonAlpha; Select on the newly focused button raises its own
        // alpha.
        m_canvasGroupButtons[id].DOFade(m_buttonAlpha, 0.1f).SetUpdate(true);
    }

    //----------------------------------------
    // 決定
    //----------------------------------------
    public void Decide(int id)
    {
        // 決定SE再生
        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

        // ボタンの入力判定をオフにする
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // All buttons are turned off so the choice cannot be decided twice. Update re-enables
            // them when the prompt is declined, and _ShowLoadEnd(false) when the load window
            // closes.
            m_buttons[i].interactable = false;
        }

        // ボタンの番号によって
        switch (id)
        {
            // 中断セーブから再開
            case 0:
                // マウスカーソルを非表示にする
                TemporaryData.Instance.ShowMouseCursor(false);
                // 中断セーブを読み込む
                SceneChanger.Instance.LoadGame(TemporaryData.Instance.m_retrySaveId, Ease.Linear, 2.0f, Color.black, true, true, false);
                // Loads the retry save through SceneChanger with a 2-second linear fade to black;
                // this class does not turn the buttons back on on this path.
                break;

            // ロード
            case 1:
                // ロードウィンドウを表示
                _ShowLoad(true);
                // The fade-out finishes in _ShowLoadEnd(true), which opens UILoadSave.
                break;

            // 難易度変更
            case 2:
                // 説明テキストをフェードアウト
                {
                    // Unlike the automatic prompt from _ShowEnd, this path also offers NIGHTMARE.
                    m_canvasGroupDescription.DOKill(false);
                    // Hides the description behind the prompt; Update fades it back in if the
                    // player answers No.
                    m_canvasGroupDescription.DOFade(0.0f, 0.1f);

                    // 難易度変更確認
                    m_confirmStatus = ConfirmStatus.DifficultyChange;

                    // 難易度変更確認表示
                    UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();

                    // 通常
                    if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NORMAL)
                    {
                        // Same Yes/No settings as the automatic prompt, so Update handles both the
                        // same way.
                        param.m_type = UIConfirm.ConfirmType.HoldYesOrNo;
                        param.m_keepMouseCursorNo = true;
                        param.m_keepMouseCursorYes = true;
                        param.m_keepShowingNo = false;
                        param.m_keepShowingYes = true;

                        // 「難易度変更確認」
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGE_NORMAL", param, true, false, TextManager.TextCategory.System);
                    }
                    // ハード
                    else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.HARD)
                    {
                        param.m_type = UIConfirm.ConfirmType.HoldYesOrNo;
                        param.m_keepMouseCursorNo = true;
                        param.m_keepMouseCursorYes = true;
                        param.m_keepShowingNo = false;
                        param.m_keepShowingYes = true;

                        // 「難易度変更確認」
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGE_HARD", param, true, false, TextManager.TextCategory.System);
                    }
                    // ナイトメア
                    else if (PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NIGHTMARE)
                    {
                        param.m_type = UIConfirm.ConfirmType.HoldYesOrNo;
                        param.m_keepMouseCursorNo = true;
                        param.m_keepMouseCursorYes = true;
                        param.m_keepShowingNo = false;
                        param.m_keepShowingYes = true;

                        // 「難易度変更確認」
                        UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_DIFFICULTY_CHANGE", "SYS_CONFIRM_DIFFICULTY_CHANGE_NIGHTMARE", param, true, false, TextManager.TextCategory.System);
                    }
                }
                // Buttons stay off until Update sees the dialog result.
                break;

            // タイトルへ戻る
            case 3:
                // マウスカーソルを非表示にする
                TemporaryData.Instance.ShowMouseCursor(false);
                // タイトルへ戻る
                SceneChanger.Instance.ReturnToTitle(Ease.Linear, 2.0f, Color.black, true);
                // Fades to black over 2 seconds and returns to the title screen; the mouse cursor
                // was hidden just before.
                break;
        }
    }

    //----------------------------------------
    // ロードウィンドウ表示
    //----------------------------------------
    private void _ShowLoad(bool show)
    {
        // フェード中にする
        m_nowFading = true;

        // 表示するなら
        if (show)
        {
            // Kills any running fade so the 0.1 s fade-out starts from the current alpha.
            m_canvasGroupLogo.DOKill(false);
            m_canvasGroupContents.DOKill(false);
            m_canvasGroupDescription.DOKill(false);
            m_canvasGroupControlGuide.DOKill(false);

            m_canvasGroupLogo.DOFade(0.0f, 0.1f).SetUpdate(true);
            // When the contents fade ends, _ShowLoadEnd(true) deactivates the groups and opens the
            // load window.
            m_canvasGroupContents.DOFade(0.0f, 0.1f).SetUpdate(true).OnComplete(() => { _ShowLoadEnd(show); });
            m_canvasGroupDescription.DOFade(0.0f, 0.1f).SetUpdate(true);
            m_canvasGroupControlGuide.DOFade(0.0f, 0.1f).SetUpdate(true);
        }
        // 表示しないなら
        else
        {
            // Reactivated first, since _ShowLoadEnd(true) turned them off and they must be active
            // to be seen fading in.
            m_canvasGroupLogo.gameObject.SetActive(true);
            m_canvasGroupContents.gameObject.SetActive(true);
            m_canvasGroupDescription.gameObject.SetActive(true);
            m_canvasGroupControlGuide.gameObject.SetActive(true);
            m_canvasGroupLogo.DOKill(false);
            m_canvasGroupContents.DOKill(false);
            m_canvasGroupDescription.DOKill(false);
            m_canvasGroupControlGuide.DOKill(false);
            m_canvasGroupLogo.DOFade(1.0f, 0.1f).SetUpdate(true);
            // When the contents fade ends, _ShowLoadEnd(false) re-enables the buttons and restores
            // focus.
            m_canvasGroupContents.DOFade(1.0f, 0.1f).SetUpdate(true).OnComplete(() => { _ShowLoadEnd(show); });
            m_canvasGroupDescription.DOFade(1.0f, 0.1f).SetUpdate(true);
            m_canvasGroupControlGuide.DOFade(1.0f, 0.1f).SetUpdate(true);
        }
    }

    //----------------------------------------
    // ロードウィンドウ表示終了
    //----------------------------------------
    private void _ShowLoadEnd(bool show)
    {
        // フェード中解除
        m_nowFading = false;

        // ロードウィンドウ表示状態更新
        m_showLoad = show;

        // 表示するなら
        if (show)
        {
            // Deactivated after the fade so the hidden items stay out of sight while the load
            // window is open.
            m_canvasGroupLogo.gameObject.SetActive(false);
            m_canvasGroupContents.gameObject.SetActive(false);
            m_canvasGroupDescription.gameObject.SetActive(false);
            m_canvasGroupControlGuide.gameObject.SetActive(false);

            // ロードウィンドウ表示
            UILoadSave.Instance.Show(false, 0.0f, false);
        }
        // 表示しないなら
        else
        {
            // ボタンの入力判定をオンにする
            for (int i = 0; i < m_buttons.Length; i++)
            {
                // Buttons come back only after the fade-in, because Decide turned them off.
                m_buttons[i].interactable = true;
            }

            // カーソル移動SEをなしに
            m_skipCursorSeFlag = true;

            // カーソルをセットしていたボタンにカーソルを合わせる
            EventSystem.current.SetSelectedGameObject(m_buttons[m_selectCursorId].gameObject);
        }
    }

    //========================================
    // 型
    //========================================
    //----------------------------------------
    // 確認状態
    //----------------------------------------
    private enum ConfirmStatus
    {
        /// <summary>
        /// Idle state; Update only watches for the load window closing.
        /// </summary>
        None,							// なし
        /// <summary>
        /// A Yes/No prompt is open and Update polls its answer.
        /// </summary>
        DifficultyChange,				// 難易度変更確認
        /// <summary>
        /// The OK dialog is open; OK reserves the change and resumes through Decide(0).
        /// </summary>
        CompleteDifficultyChange,		// 難易度変更完了確認
    }
}
