/*
 * Drives an AudioSource's volume and pitch, and optionally its low-pass and high-pass filter
 * cutoffs, from one boolean switch in PlayerData's m_switches. Start snaps every enabled parameter
 * to its value for the current switch state. Update then polls the switch each frame and calls
 * _UpdateAudioParam with m_transitTime whenever the switch differs from the cached m_switchIsOn.
 * _UpdateAudioParam refreshes that cache before applying the change, so a single flip triggers
 * exactly one transition. In every range, x is the value used while the switch is off and y the
 * value used while it is on.
 */
using DG.Tweening;
using UnityEngine;

public class ChangeAudioParamBySwitch : MonoBehaviour
{
    [Header("スイッチID")]
    [SerializeField]
    private int m_switchId;

    [Header("遷移時間")]
    [SerializeField]
    private float m_transitTime;

    [Header("音量を変更")]
    [SerializeField]
    private bool m_changeVolume;

    [Header("音量変動範囲")]
    [SerializeField]
    private Vector2 m_volumeRange;

    [Header("ピッチを変更")]
    [SerializeField]
    private bool m_changePitch;

    [Header("ピッチ変動範囲")]
    [SerializeField]
    private Vector2 m_pitchRange;

    [Header("ローパスフィルターを変更")]
    [SerializeField]
    private bool m_changeLowPassFilter;

    [Header("ローパスフィルター変動範囲")]
    [SerializeField]
    private Vector2 m_lowPassFilterRange;

    [Header("ハイパスフィルターを変更")]
    [SerializeField]
    private bool m_changeHighPassFilter;

    [Header("ハイパスフィルター変動範囲")]
    [SerializeField]
    private Vector2 m_highPassFilterRange;

    /// <summary>
    /// Last switch state that was applied; Update compares it with the live switch to detect a
    /// change.
    /// </summary>
    private bool m_switchIsOn = false;

    private AudioSource m_audioSource;
    private AudioLowPassFilter m_lowPassFilter;
    private AudioHighPassFilter m_highPassFilter;

    // Start is called before the first frame update
    void Start()
    {
        // The AudioSource is fetched unconditionally because volume and pitch are read from it on
        // every path.
        m_audioSource = GetComponent<AudioSource>();

        if (m_changeLowPassFilter)
        {
            // Filters are only looked up when their flag is set, and later code touches them only
            // under that same flag.
            m_lowPassFilter = GetComponent<AudioLowPassFilter>();
        }

        if (m_changeHighPassFilter)
        {
            m_highPassFilter = GetComponent<AudioHighPassFilter>();
        }

        // Zero duration takes the instant branch, so the object starts at the correct value with
        // no audible sweep.
        _UpdateAudioParam(0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // The switch has changed since the last apply, so animate toward the new state.
        if (m_switchIsOn != SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_switchId])
        {
            _UpdateAudioParam(m_transitTime);
        }
    }

    private void _UpdateAudioParam(float transitTime)
    {
        // Caching the new state first stops Update from restarting the transition on every
        // following frame.
        m_switchIsOn = SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_switchId];

        // Zero means snap: values are assigned directly with no tween, which is how Start sets
        // them up.
        if (Mathf.Approximately(transitTime, 0.0f))
        {
            if (m_changeVolume)
            {
                m_audioSource.volume = m_switchIsOn ? m_volumeRange.y : m_volumeRange.x;
            }

            if (m_changePitch)
            {
                m_audioSource.pitch = m_switchIsOn ? m_pitchRange.y : m_pitchRange.x;
            }

            if (m_changeLowPassFilter)
            {
                m_lowPassFilter.cutoffFrequency = m_switchIsOn ? m_lowPassFilterRange.y : m_lowPassFilterRange.x;
            }

            if (m_changeHighPassFilter)
            {
                m_highPassFilter.cutoffFrequency = m_switchIsOn ? m_highPassFilterRange.y : m_highPassFilterRange.x;
            }
        }
        else
        {
            if (m_changeVolume || m_changePitch)
            {
                // DOKill on the AudioSource stops both the fade and the pitch tweens, so one call
                // clears any half-finished transition before new ones start from the current
                // values.
                m_audioSource.DOKill();
            }

            if (m_changeVolume)
            {
                m_audioSource.DOFade(m_switchIsOn ? m_volumeRange.y : m_volumeRange.x, transitTime);
            }

            if (m_changePitch)
            {
                m_audioSource.DOPitch(m_switchIsOn ? m_pitchRange.y : m_pitchRange.x, transitTime);
            }

            if (m_changeLowPassFilter)
            {
                // The id joins a fixed prefix with this object's instance ID, so only this
                // object's low-pass tween is killed and other instances keep running.
                DOTween.Kill("ChangeLowPassFilter" + gameObject.GetInstanceID());
                // The getter reads the live cutoff, so a reversal mid-transition continues from
                // wherever the previous tween left it.
                DOTween.To(() => m_lowPassFilter.cutoffFrequency, x => m_lowPassFilter.cutoffFrequency = x, m_switchIsOn ? m_lowPassFilterRange.y : m_lowPassFilterRange.x, transitTime)
                    .SetId("ChangeLowPassFilter" + gameObject.GetInstanceID());
            }

            if (m_changeHighPassFilter)
            {
                // Same per-instance id scheme as the low-pass tween, with a separate prefix so the
                // two filters never cancel each other.
                DOTween.Kill("ChangeHighPassFilter" + gameObject.GetInstanceID());
                DOTween.To(() => m_highPassFilter.cutoffFrequency, x => m_highPassFilter.cutoffFrequency = x, m_switchIsOn ? m_highPassFilterRange.y : m_highPassFilterRange.x, transitTime)
                    .SetId("ChangeHighPassFilter" + gameObject.GetInstanceID());
            }
        }
    }
}
