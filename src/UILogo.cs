/*
 * Plays a startup sequence of logos one after another and then returns to the title. Start locks
 * the pause menu, hides the cursor and the caption UI, and hides every logo. Update then waits
 * m_delay seconds before walking m_logoId through m_logoDatas. Each logo runs a small state
 * machine: FADE_IN and FADE_OUT start a DOTween fade whose OnComplete callback moves the state on,
 * and the wait states poll a system button that skips the current logo. Update and those callbacks
 * share m_logoState, so a skip kills the tween without completion before forcing FINALIZE.
 */
using DG.Tweening;
using UnityEngine;

public class UILogo : MonoBehaviour
{
    #region 型

    /// <summary>
    /// Timings for one logo, all in seconds: fade to full alpha, stay fully shown, fade back to
    /// zero.
    /// </summary>
    [System.Serializable]
    public class LogoData
    {
        [Header("カンバスグループ"), SerializeField] public CanvasGroup m_canvasGroup;

        [Header("フェードイン時間"), SerializeField] public float m_fadeInTime;

        /// <summary>
        /// Counted from the frame STABLE is reached, so fade-in 0.5, show 2 and fade-out 0.5 keep a
        /// logo up about 3 seconds, plus a few one-frame state steps.
        /// </summary>
        [Header("表示時間"), SerializeField] public float m_showTime;

        [Header("フェードアウト時間"), SerializeField] public float m_fadeOutTime;
    }

    /// <summary>
    /// FADE_IN and FADE_OUT each last one frame and only start a tween; the matching wait state
    /// holds until that tween's OnComplete or a skip button moves it on.
    /// </summary>
    public enum LogoState
    {
        FADE_IN,
        FADE_IN_WAIT,
        STABLE,
        FADE_OUT,
        FADE_OUT_WAIT,
        FINALIZE,
    }

    #endregion

    #region 変数

    [Header("ロゴデータ"), SerializeField]
    private LogoData[] m_logoDatas;

    /// <summary>
    /// Seconds of scaled Time.deltaTime before the first logo starts fading in.
    /// </summary>
    [Header("表示開始のディレイ"), SerializeField]
    private float m_delay;

    //==========================================

    private int m_logoId;
    /// <summary>
    /// Written both by Update and by the tween OnComplete callbacks, which set STABLE and FINALIZE.
    /// </summary>
    private LogoState m_logoState;
    /// <summary>
    /// Used first for the start delay, then for each logo's show time; reset to zero when the delay
    /// or a show time runs out.
    /// </summary>
    private float m_timer;

    #endregion

    private void Start()
    {
        //制御ロック
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        //マウスカーソルの非表示
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);

        //表示を消す
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, 0.0f);

        //初期化
        foreach (LogoData logo in m_logoDatas)
        {
            logo.m_canvasGroup.alpha = 0.0f;
            logo.m_canvasGroup.gameObject.SetActive(false);
        }

        // -1 keeps Update in the delay branch; the increment there selects logo 0.
        m_logoId    = -1;
        m_logoState = LogoState.FADE_IN;
        m_timer     = 0.0f;
    }

    private void Update()
    {
        //表示開始前
        if (m_logoId < 0)
        {
            m_timer += Time.deltaTime;
            if (m_timer >= m_delay)
            {
                m_logoId++;
                m_timer = 0.0f;
            }
        }
        //表示中
        else if (m_logoId < m_logoDatas.Length)
        {
            // Entered only while m_logoId indexes a logo; with an empty m_logoDatas this is never
            // entered and the title is never requested.
            switch (m_logoState)
            {
                //フェードイン
                case LogoState.FADE_IN:
                    {
                        //表示
                        m_logoDatas[m_logoId].m_canvasGroup.alpha = 0.0f;
                        // The state changes to FADE_IN_WAIT right after the tween starts, so the
                        // next frame does not start a second fade.
                        m_logoDatas[m_logoId].m_canvasGroup.gameObject.SetActive(true);

                        //アルファ値変更
                        m_logoDatas[m_logoId].m_canvasGroup.DOFade(1.0f, m_logoDatas[m_logoId].m_fadeInTime).OnComplete(
                            () =>
                            {
                                m_logoState = LogoState.STABLE;
                            });

                        //状態更新
                        m_logoState = LogoState.FADE_IN_WAIT;
                    }
                    break;

                //フェードイン待ち
                case LogoState.FADE_IN_WAIT:
                    {
                        //キャンセルボタン
                        if( SingletonMonoBehaviour<NsInputManager>.Instance.GetAnySystemButtonDown() == true)
                        {
                            //待ち時間を終了
                            m_logoDatas[m_logoId].m_canvasGroup.DOKill(false);
                            // DOKill(false) drops the fade without firing OnComplete, so the
                            // callback cannot later overwrite FINALIZE with STABLE; only the
                            // current logo is skipped.
                            m_logoDatas[m_logoId].m_canvasGroup.alpha = 0.0f;
                            m_logoState = LogoState.FINALIZE;
                        }
                    }
                    break;

                //安定状態
                case LogoState.STABLE:
                    {
                        //キャンセルボタン
                        if( SingletonMonoBehaviour<NsInputManager>.Instance.GetAnySystemButtonDown() == true)
                        {
                            //待ち時間を飛ばす
                            m_logoDatas[m_logoId].m_canvasGroup.DOKill(false);
                            m_logoDatas[m_logoId].m_canvasGroup.alpha = 0.0f;
                            m_logoState = LogoState.FINALIZE;
                        }
                        else
                        {
                            m_timer += Time.deltaTime;
                            if(m_timer >= m_logoDatas[m_logoId].m_showTime)
                            {
                                //カウンター
                                m_timer = 0.0f;

                                //状態更新
                                m_logoState = LogoState.FADE_OUT;
                            }
                        }
                    }
                    break;

                //フェードアウト
                case LogoState.FADE_OUT:
                    {
                        //アルファ値変更
                        m_logoDatas[m_logoId].m_canvasGroup.DOFade(0.0f, m_logoDatas[m_logoId].m_fadeOutTime).OnComplete(
                            () =>
                            {
                                m_logoState = LogoState.FINALIZE;
                            });

                        //状態更新
                        m_logoState = LogoState.FADE_OUT_WAIT;
                    }
                    break;

                //フェードアウト待ち
                case LogoState.FADE_OUT_WAIT:
                    {
                        //キャンセルボタン
                        if( SingletonMonoBehaviour<NsInputManager>.Instance.GetAnySystemButtonDown() == true)
                        {
                            //待ち時間を終了
                            m_logoDatas[m_logoId].m_canvasGroup.DOKill(false);
                            m_logoDatas[m_logoId].m_canvasGroup.alpha = 0.0f;
                            m_logoState = LogoState.FINALIZE;
                        }
                    }
                    break;

                //仕上げ
                case LogoState.FINALIZE:
                    {
                        //次へ
                        m_logoId++;

                        //終了？
                        if (m_logoId >= m_logoDatas.Length)
                        {
                            // m_logoId now equals m_logoDatas.Length, so later frames skip both
                            // branches and this request is made once.
                            SingletonMonoBehaviour<SceneChanger>.Instance.ReturnToTitle(
                                Ease.Linear, 0.5f, Color.black, false);
                        }
                        else
                        {
                            //状態更新
                            m_logoState = LogoState.FADE_IN;
                        }
                    }
                    break;
            }
        }
    }
}
