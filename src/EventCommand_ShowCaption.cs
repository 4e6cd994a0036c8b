/*
 * Shows a caption or an object caption through the UICaptionAndChoices singleton and optionally
 * waits until it ends. With no duration and an icon, it waits for a submit, click or action press;
 * with a duration and waitComplete, it waits until the caption is no longer shown or, with an
 * icon, until such a press closes it early. The coroutine and Update share m_isInputWait: the
 * coroutine sets it and enables the component, and Update clears it on input. While the icon wait
 * runs, PAUSE_MENU is locked through TemporaryData and unlocked afterwards.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// キャプションを表示するイベントコマンド
/// </summary>
public class EventCommand_ShowCaption : EventCommand
{
    public string key;          // テキストキー
    public bool showIcon;       // アイコン表示
    public bool timeType;       // アニメーション時間に対する時間操作の影響を受けるかどうか
    public float showTime;      // 表示時間
    public bool waitComplete;   // 表示終了するまで次に移らない
    /// <summary>
    /// Chooses the ShowObjectCaption/HideObjectCaption/IsShowingObjectCaption group instead of the
    /// plain caption group, consistently across show, wait and hide.
    /// </summary>
    public bool isObjectCaption;     // オブジェクトキャプションのフラグ
    
    /// <summary>
    /// Measured with WaitForSecondsRealtime, so Time.timeScale does not stretch it.
    /// </summary>
    private const float INPUT_WAIT_TIME = 0.1f;     // アイコン表示を行った場合の入力受付開始までにかかる時間
    
    /// <summary>
    /// Set true by the coroutine and cleared in Update when one of the three buttons is pressed;
    /// the coroutine polls it each frame.
    /// </summary>
    private bool m_isInputWait;        // 入力待ちのフラグ
    
    
    /// <summary>
    /// スクリプトの実行開始時に処理する
    /// </summary>
    void Start()
    {
        // Keeps Update from running until a wait needs it; ExecuteEventCommand switches enabled on
        // and off around each input wait.
        m_isInputWait = false;
        
        // コンポーネントを無効にして更新処理を止める
        enabled = false;
    }

    /// <summary>
    /// フレーム更新時に処理する
    /// </summary>
    void Update ()
    {
        // 入力待ちのフラグ
        if (m_isInputWait)
        {
            // 入力チェック
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UISubmit") 
                || SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIClick") 
                || SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("Action"))
            {
                // Clearing the flag is the only effect; the coroutine notices it on its next
                // resume and does the hiding and unlocking.
                m_isInputWait = false;
            }
        }
    }
    
    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        if (isObjectCaption)
        {
            // The sign of the duration carries timeType: showTime 3 with timeType true is passed
            // as -3, and with false as 3.
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowObjectCaption(key, showIcon, timeType ? -showTime : showTime);
        }
        else
        {
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowCaption(key, showIcon, timeType ? -showTime : showTime);
        }
        
        // 表示時間指定が無い場合
        if (Mathf.Approximately(showTime, 0.0f))
        {
            // アイコン表示が有効である場合
            if (showIcon)
            {
                // ポーズメニュー操作をロックする
                SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
                
                // アイコン表示開始直後はキー入力チェックまで一定時間待つ
                yield return new WaitForSecondsRealtime(INPUT_WAIT_TIME);
                
                // 入力待ちを開始
                m_isInputWait = true;
                // Update starts polling input only from here, after the delay, and only while the
                // coroutine is waiting.
                enabled = true;
                
                // 入力待ち
                do
                {
                    // With no duration this loop has no other way out, so the caption stays until
                    // a button press.
                    yield return null;
                } while (m_isInputWait);

                // コンポーネントを無効にして更新処理を止める
                enabled = false;

                // キャプション用の表示情報をクリア
                if (isObjectCaption)
                {
                    // Hidden explicitly because, with no duration, nothing else closes the
                    // caption.
                    SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
                }
                else
                {
                    SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideCaption();
                }

                // ポーズメニュー操作のロックを解除
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
            }
        }
        // 表示時間指定がある場合
        else
        {
            // 移行するまで待機する用に設定されている場合
            if (waitComplete)
            {
                // アイコン表示が有効である場合
                if (showIcon)
                {
                    // ポーズメニュー操作をロックする
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
                    
                    // アイコン表示開始直後はキー入力チェックまで一定時間待つ
                    yield return new WaitForSecondsRealtime(INPUT_WAIT_TIME);
                    
                    // 待機を開始
                    m_isInputWait = true;
                    // If showIcon is false, no input wait starts and the loops below end only when
                    // the UI reports the caption is no longer shown.
                    enabled = true;
                }
                
                // 対象がオブジェクトの場合
                if (isObjectCaption)
                {
                    // 表示終了までループ
                    while (SingletonMonoBehaviour<UICaptionAndChoices>.Instance.IsShowingObjectCaption)
                    {
                        // 1フレーム分のウェイトを行う
                        yield return null;

                        // アイコン表示が有効である場合
                        if (showIcon)
                        {
                            // 入力待ちが終了していた場合
                            if (!m_isInputWait)
                            {
                                // キャプションを強制的に非表示にする
                                SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
                                
                                // ループを終了
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // 表示終了までループ
                    while (SingletonMonoBehaviour<UICaptionAndChoices>.Instance.IsShowingCaption)
                    {
                        // 1フレーム分のウェイトを行う
                        yield return null;

                        // アイコン表示が有効である場合
                        if (showIcon)
                        {
                            // 入力待ちが終了していた場合
                            if (!m_isInputWait)
                            {
                                // キャプションを強制的に非表示にする
                                SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideCaption();
                                
                                // ループを終了
                                break;
                            }
                        }
                    }
                }
                
                // アイコン表示が有効である場合
                if (showIcon)
                {
                    // コンポーネントを無効にして更新処理を止める
                    enabled = false;

                    // ポーズメニュー操作のロックを解除
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
                }
            }
        }
    }
}
