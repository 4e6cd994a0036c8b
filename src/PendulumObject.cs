/*
 * Swings this object around a pin rotation with a spring-like overshoot. At each interval it takes
 * the largest per-axis local angle, measured against the positive or negative amplitude limit.
 * That value raises a spring ratio, which then decays every frame. The ratio sets how far past the
 * pin's rotation the target rotation lies. Every frame the object slerps toward that target.
 */
using UnityEngine;

// 振り子オブジェクトにアタッチ
public class PendulumObject : MonoBehaviour
{

    [Header("支点トランスフォーム")]
    [SerializeField]
    private Transform m_pinTransform;

    [Header("最小揺れ幅")]
    [SerializeField]
    private Vector3 m_minAmplitude;

    [Header("最大揺れ幅")]
    [SerializeField]
    private Vector3 m_maxAmplitude;

    [Header("揺れのスムース値")]
    [SerializeField]
    private float m_smoothness;

    [Header("ばね減衰のスムース値")]
    [SerializeField]
    private float m_springSmoothness;

    [Header("更新間隔")]
    [SerializeField]
    private float m_updateInterval;


    //--------------------


    Transform m_transform;

    /// <summary>
    /// Rotation left at the end of the previous frame. It is the start point of each frame's slerp.
    /// </summary>
    Quaternion m_prevRot;
    /// <summary>
    /// Target rotation, which can lie beyond the pin's rotation. It is recalculated only once per
    /// interval.
    /// </summary>
    Quaternion m_toRot;

    /// <summary>
    /// Spring strength, never below 0. It only jumps up to a new maxRate and otherwise decays
    /// toward 0.
    /// </summary>
    float m_springRatio;

    float m_timer;


    //--------------------

    void Start()
    {
        m_transform = this.transform;
        m_prevRot = m_transform.rotation;
        m_springRatio = 0f;
        m_timer = 0f;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        m_timer += deltaTime;

        // The timer is reset to 0, not reduced, so each interval counts from this frame.
        if (m_timer > m_updateInterval)
        {
            m_timer = 0;
            // Writes back last frame's world rotation, undoing any change made since then, such as
            // from parent movement, before the angles are read.
            m_transform.rotation = m_prevRot;

            // DeltaAngle maps Euler values from 0..360 to -180..180, so a tilt of 350 degrees
            // reads as -10. The sign then chooses the max or min amplitude.
            float angleX = Mathf.DeltaAngle(0f, m_transform.localRotation.eulerAngles.x);
            float angleY = Mathf.DeltaAngle(0f, m_transform.localRotation.eulerAngles.y);
            float angleZ = Mathf.DeltaAngle(0f, m_transform.localRotation.eulerAngles.z);

            // Starting at 0 keeps maxRate non-negative; it ends as the largest of the three axis
            // results.
            float maxRate = 0;
            if (angleX >= 0)
            {
                maxRate = Mathf.Max(maxRate, angleX.Percentile(0, m_maxAmplitude.x));
            }
            else
            {
                maxRate = Mathf.Max(maxRate, angleX.Percentile(0, m_minAmplitude.x));
            }

            if (angleY >= 0)
            {
                maxRate = Mathf.Max(maxRate, angleY.Percentile(0, m_maxAmplitude.y));
            }
            else
            {
                maxRate = Mathf.Max(maxRate, angleY.Percentile(0, m_minAmplitude.y));
            }

            if (angleZ >= 0)
            {
                maxRate = Mathf.Max(maxRate, angleZ.Percentile(0, m_maxAmplitude.z));
            }
            else
            {
                maxRate = Mathf.Max(maxRate, angleZ.Percentile(0, m_minAmplitude.z));
            }

            //--------------------

            // 振り子ばねの実装


            // 最大にいるならば進捗度を足す
            if (maxRate > m_springRatio)
            {
                m_springRatio = maxRate;
            }


            // t = 1 + ratio/2 overshoots the pin rotation. For example, ratio 0.4 gives t = 1.2,
            // which is 20% beyond it along the arc. Ratio 0 targets the pin exactly.
            m_toRot = Quaternion.SlerpUnclamped(m_prevRot, m_pinTransform.rotation, 1 + m_springRatio * 0.5f);
        }

        // Exponential decay: springSmoothness 2 at deltaTime 0.05 removes 10% of the ratio this
        // frame.
        m_springRatio = Mathf.Lerp(m_springRatio, 0, m_springSmoothness * deltaTime);

        // Moves a fraction of the remaining way each frame. For example, smoothness 5 with
        // deltaTime 0.02 covers 10%.
        m_transform.rotation = Quaternion.Slerp(m_prevRot, m_toRot, m_smoothness * deltaTime);
        m_prevRot = m_transform.rotation;
    }
}
