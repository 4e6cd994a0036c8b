/*
 * Runs the staff roll screen. On start it locks control to the pause-menu type, hides the cursor
 * and captions, and resets skip and mute-icon state. Each frame, the first key press reveals a
 * skip prompt, and holding "UISkip" fills its image until ReturnToTitle is called. BeginStaffRoll,
 * called with an ending id, may silence licensed music, show a pulsing mute icon, and record the
 * id. During a scene change the prompt hides unless a skip started it, and the icon fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStaffRoll : MonoBehaviour
{
    [Header("スキップオブジェクト")]
    [SerializeField] GameObject m_skipObj = null;
    [Header("スキップイメージ")]
    [SerializeField] Image m_skipImage = null;
    [Header("スキップ実行長押し時間")]
    [SerializeField] float m_skipHoldTime = 0f;
    [Header("ライセンス楽曲かどうか")]
    [SerializeField] bool[] m_isLicensedMusic = null;
    [Header("ライセンス曲用のオーディオソース")]
    [SerializeField] AudioSource m_licenseMusicAudioSource = null;
    [Header("ミュート中オブジェクト")]
    [SerializeField] GameObject m_muteObj = null;
    [Header("ミュートアイコンの点滅振幅")]
    [SerializeField] float m_muteIconAmplitude = 0f;
    [Header("ミュートアイコンの点滅周期")]
    [SerializeField] float m_muteIconPeriod = 0f;

    /// <summary>
    /// Set once a hold completes, so the skip prompt stays visible through the scene change that
    /// the skip starts.
    /// </summary>
    bool m_reserveSkip = false;
    float m_skipTimer = 0f;
    CanvasGroup m_muteIconCanvasGroup = null;
    float m_muteIconAlphaBase = 0f;
    float m_muteTimer = 0f;

    // Start is called before the first frame update
    void Start()
    {
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, 0f);

        m_reserveSkip = false;
        m_skipTimer = 0f;
        m_muteIconCanvasGroup = m_muteObj.GetComponent<CanvasGroup>();
        m_muteIconCanvasGroup.alpha = 0f;
        m_muteIconAlphaBase = 0f;

        m_muteTimer = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeScene)
        {
            // A scene change not caused by skipping hides the prompt.
            if (!m_reserveSkip && m_skipObj.activeInHierarchy)
            {
                m_skipObj.SetActive(false);
            }
        }
        else
        {
            if (m_skipObj.activeInHierarchy)
            {
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("UISkip"))
                {
                    m_skipTimer = Mathf.Clamp(m_skipTimer + Time.deltaTime, 0f, m_skipHoldTime);
                }
                else
                {
                    // Releasing drains the fill four times faster than holding fills it. With
                    // m_skipHoldTime 2, a 1-second hold drains in 0.25 seconds.
                    m_skipTimer = Mathf.Clamp(m_skipTimer - Time.deltaTime * 4f, 0f, m_skipHoldTime);
                }

                float skipTimerPercentile = m_skipTimer.Percentile(0f, m_skipHoldTime);

                // Approximately absorbs float error, and snapping to exactly 1 shows a completely
                // filled image.
                if (Mathf.Approximately(skipTimerPercentile, 1f))
                {
                    skipTimerPercentile = 1f;

                    m_reserveSkip = true;
                    SingletonMonoBehaviour<SceneChanger>.Instance.ReturnToTitle(DG.Tweening.Ease.Linear, 2f, Color.black, false);
                }

                m_skipImage.fillAmount = skipTimerPercentile;
            }
            else
            {
                // Any key press only reveals the prompt. The hold is counted from the next frame.
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetAnyKeyDown())
                {
                    m_skipObj.SetActive(true);
                }
            }
        }

        if (m_muteObj.activeInHierarchy)
        {
            if (SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeScene)
            {
                // Fades out at one alpha unit per second.
                m_muteIconCanvasGroup.alpha -= Time.deltaTime;
            }
            else
            {
                m_muteTimer += Time.deltaTime;
                m_muteIconAlphaBase = m_muteTimer.Percentile(0f, 1f) * (1f - m_muteIconAmplitude);
                // The sine term swings by m_muteIconAmplitude around the base, and
                // m_muteIconPeriod multiplies time in radians. A value of π gives one full pulse
                // every 2 seconds.
                m_muteIconCanvasGroup.alpha = m_muteIconAlphaBase + Mathf.Sin(m_muteTimer * m_muteIconPeriod) * m_muteIconAmplitude;
            }
        }
    }

    public void BeginStaffRoll(int id)
    {
        // id indexes m_isLicensedMusic, so it must be below that array's length.
        if (m_isLicensedMusic[id] && SingletonMonoBehaviour<OptionData>.Instance.m_muteLisencedMusic)
        {
            m_licenseMusicAudioSource.enabled = false;

            m_muteObj.SetActive(true);
        }

        SingletonMonoBehaviour<TemporaryData>.Instance.m_isClearReturnToTitle = true;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isClearEndingId = id;
    }
}
