/*
 * Makes a Light flicker by adding centred Perlin noise to a base intensity and multiplying the
 * result by a fade factor. PlayLightAnimation starts the effect and stores a positive transition
 * time for a fade-in. StopLightAnimation stores the time negated, and that negative sign marks a
 * fade-out. Once a fade-out reaches zero, Update deactivates the effect, and a stop time of zero
 * cuts the light off at once.
 */
using UnityEngine;

public class LightControlByPerlinNoise : MonoBehaviour
{
    [Header("ライトの基準強さ")]
    [SerializeField]
    private float m_baseIntensity;

    [Header("ライトの強さ振幅")]
    [SerializeField]
    private float m_intensityAmplitude;

    [Header("パーリンノイズのスピード")]
    [SerializeField]
    private Vector2 m_noiseSpeed;

    [Header("最初から再生する")]
    [SerializeField]
    private bool m_playOnAwake;

    private Light m_light;
    
    private float m_timer;

    /// <summary>
    /// The sign encodes direction: positive fades in, negative fades out, and zero means no fade.
    /// </summary>
    private float m_transitTime;
    private float m_transitTimer;

    private bool m_isActive = false;

    // Start is called before the first frame update
    void Start()
    {
        m_light = GetComponent<Light>();

        m_isActive = m_playOnAwake;

        m_timer = 0.0f;
        // Play and Stop both reset this timer before any fade reads it.
        m_transitTimer = 99.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_isActive)
        {
            return;
        }

        m_timer += Time.deltaTime;

        // 遷移
        float transition = 1.0f;
        // Fade-in: the timer is mapped through Percentile over 0 to the fade duration.
        if (m_transitTime > 0.0f)
        {
            m_transitTimer += Time.deltaTime;
            transition = MathExtension.Percentile(m_transitTimer, 0.0f, Mathf.Abs(m_transitTime));
        }
        else if (m_transitTime < 0.0f)
        {
            m_transitTimer += Time.deltaTime;
            transition = MathExtension.Percentile(m_transitTimer, 0.0f, Mathf.Abs(m_transitTime));
            // Fade-out inverts the same mapping, so the factor runs down as time passes.
            transition = 1.0f - transition;
        }
        // ライトの強さを制御
        float perlinNoise = Mathf.PerlinNoise(m_noiseSpeed.x * m_timer, m_noiseSpeed.y * m_timer) - 0.5f;
        m_light.intensity = (m_baseIntensity + perlinNoise * m_intensityAmplitude) * transition;

        // 放射遷移なら非アクティブに
        if (m_transitTime < 0.0f && Mathf.Approximately(transition, 0.0f))
        {
            // Only a fade-out deactivates itself; a finished fade-in keeps flickering at full
            // strength.
            m_isActive = false;
        }
    }

    public void PlayLightAnimation(float transitTime)
    {
        m_isActive = true;
        m_transitTime = transitTime;
        m_transitTimer = 0.0f;
    }

    public void StopLightAnimation(float transitTime)
    {
        if (transitTime == 0.0f)
        {
            m_isActive = false;
            // Stop may come before Start has fetched the light, so intensity is only zeroed when
            // the light exists.
            if (m_light != null)
            {
                m_light.intensity = 0.0f;
            }
            return;
        }
        // The stored negative value puts Update on the fade-out branch.
        m_transitTime = -transitTime;
        m_transitTimer = 0.0f;
    }
}
