/*
 * Shows the opening canvas and its text before handing control to the title menu. Update runs a
 * numbered state machine in which states 2, 4 and 6 have no case and simply wait, while a tween's
 * OnComplete callback advances to the next odd state. The sequence waits for the screen fade to
 * clear, fades the canvas in after m_fadeDelay and the text group in after m_textFadeDelay. On any
 * key, it plays the decide sound, enables UITitle and fades out before deactivating this object.
 * The visible text variant is re-chosen every frame from the current controller kind.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// UIタイトルロゴ
/// </summary>
public class UITitleLogo : MonoBehaviour
{
    //---------------------------------------------------------------------
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup = null;

    [Header("フェードディレイ")]
    [SerializeField]
    private float m_fadeDelay = 0.0f;

    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime = 0.0f;

    [Header("ロゴオブジェクト")]
    [SerializeField]
    private GameObject[] m_logoObjs = null;


    [Header("テキストカンバスグループ")]
    [SerializeField]
    private CanvasGroup m_textCanvasGroup = null;

    [Header("テキストフェードディレイ")]
    [SerializeField]
    private float m_textFadeDelay = 0.0f;

    [Header("テキストフェード時間")]
    [SerializeField]
    private float m_textFadeTime = 0.0f;

    [Header("テキストオブジェクト")]
    [SerializeField]
    private GameObject[] m_textObjs = null;


    [Header("表示終了フェード時間")]
    [SerializeField]
    private float m_hideFadeTime = 0.0f;

    [Header("ボタン押下SE")]
    [SerializeField]
    private DataTable.AudioPlayData m_decideAudio;


    [Header("タイトルUI")]
    [SerializeField]
    private UITitle m_titleUi = null;


    //---------------------------------------------------------------------
    int m_stateId = 0;
    /// <summary>
    /// Accumulates Time.deltaTime in the delay states and is reset when one ends; state 2 does not
    /// add to it, so state 3 counts its delay from zero.
    /// </summary>
    float m_timer = 0.0f;

    //---------------------------------------------------------------------
    /// <summary>
    /// 生成時処理
    /// </summary>
    void Awake()
    {
        m_stateId = 0;
        m_timer = 0.0f;
        // Both groups start transparent; only the tweens in Update raise them.
        m_canvasGroup.alpha = 0.0f;
        m_textCanvasGroup.alpha = 0.0f;
    }

    //---------------------------------------------------------------------
    /// <summary>
    /// 開始時処理
    /// </summary>
    void Start()
    {
        // Every logo is hidden first. Index 0 is then shown for Japanese text and index 1 for any
        // other language, so the array needs at least two entries.
        foreach (GameObject logo in m_logoObjs)
        {
            logo.SetActive(false);
        }
        if (SingletonMonoBehaviour<OptionData>.Instance.m_textLanguage ==
                OptionData.Languages.JAPANESE
            )
        {
            m_logoObjs[0].SetActive(true);
        }
        else
        {
            m_logoObjs[1].SetActive(true);
        }

        // Index 0 of m_textObjs is shown for mouse and keyboard, index 1 for any other controller.
        // Update repeats this each frame, so switching device swaps the text.
        if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() ==
        NsInputManager.ControllerKind.MOUSE_KEYBOARD
        )
        {
            m_textObjs[0].SetActive(true);
            m_textObjs[1].SetActive(false);
        }
        else
        {
            m_textObjs[0].SetActive(false);
            m_textObjs[1].SetActive(true);
        }
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    void Update()
    {
        if(SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() ==
            NsInputManager.ControllerKind.MOUSE_KEYBOARD
            )
        {
            m_textObjs[0].SetActive(true);
            m_textObjs[1].SetActive(false);
        }
        else
        {
            m_textObjs[0].SetActive(false);
            m_textObjs[1].SetActive(true);
        }

        // State flow: 0 waits for the fade to clear, 1 runs the first delay, 3 the text delay, 5
        // waits for a key, and 7 deactivates. States 2, 4 and 6 wait for the tween started in the
        // state before them.
        switch (m_stateId)
        {
            case 0:
                {
                    if (SingletonMonoBehaviour<FadeController>.Instance.IsCleared())
                    {
                        m_stateId += 1;
                        m_timer = 0.0f;
                    }
                }
                break;
            case 1:
                {
                    m_timer += Time.deltaTime;
                    if (m_timer >= m_fadeDelay)
                    {
                        // The state is bumped at once so this tween starts only once, and its
                        // callback bumps it again. These tweens run on scaled time, like
                        // Time.deltaTime above.
                        m_canvasGroup.DOFade(1.0f, m_fadeTime).OnComplete(
                            delegate ()
                            {
                                m_stateId += 1;
                            }
                        );
                        m_stateId += 1;
                        m_timer = 0.0f;
                    }
                }
                break;
            case 3:
                {
                    m_timer += Time.deltaTime;
                    if (m_timer >= m_textFadeDelay)
                    {
                        m_textCanvasGroup.DOFade(1.0f, m_textFadeTime).OnComplete(
                            delegate ()
                            {
                                m_stateId += 1;
                            }
                        );
                        m_stateId += 1;
                        m_timer = 0.0f;
                    }
                }
                break;
            case 5:
                {
                    if (SingletonMonoBehaviour<NsInputManager>.Instance.GetAnyKeyDown())
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySystemSe(
                            m_decideAudio.clip,
                            m_decideAudio.volume,
                            m_decideAudio.pitch);
                        // Enabling UITitle starts its Update. Since the screen fade has already
                        // cleared, it calls Show right away, so the menu can fade in while this
                        // group fades out.
                        m_titleUi.enabled = true;
                        m_canvasGroup.DOFade(0.0f, m_hideFadeTime).OnComplete(
                            delegate ()
                            {
                                m_stateId += 1;
                            }
                        );
                        m_stateId += 1;
                    }
                }
                break;
            case 7:
                {
                    // Once the fade-out completes, the object deactivates itself, which also stops
                    // this Update.
                    gameObject.SetActive(false);
                }
                break;
        }
    }
}
