/*
 * Wobbles this transform's local position and rotation around a captured rest pose using Perlin
 * noise. The rest pose is recorded in Awake and recorded again on every OnEnable, and a random
 * start time per enable keeps instances out of step. Update applies the offsets while m_isEnable
 * is true. SetEnable toggles that flag, and ResetTransform restores the rest pose.
 */
using UnityEngine;

public class MoveAndRotateByPerlinNoise : MonoBehaviour
{
    [Header("移動を有効")]
    [SerializeField]
    private bool m_enableMove;

    [Header("移動振幅")]
    [SerializeField]
    private Vector3 m_moveAmplitudes;

    /// <summary>
    /// Multiplies time before sampling, so larger values move faster.
    /// </summary>
    [Header("移動周期")]
    [SerializeField]
    private Vector3 m_movePeriods;

    [Header("回転を有効")]
    [SerializeField]
    private bool m_enableRotate;

    [Header("回転振幅")]
    [SerializeField]
    private Vector3 m_rotateAmplitudes;

    [Header("回転周期")]
    [SerializeField]
    private Vector3 m_rotatePeriods;

    [Header("時間バラつき範囲")]
    [SerializeField]
    private Vector2 m_beginTimeRange;

    [Header("最初から有効")]
    [SerializeField]
    private bool m_enableOnAwake = true;

    private bool m_isEnable;

    private Transform m_transform;

    private Vector3 m_initPos;
    private Vector3 m_initRot;

    private float m_time;

    void Awake()
    {
        m_isEnable = m_enableOnAwake;

        // Cached here because OnEnable, which runs right after Awake, reads it.
        m_transform = transform;
        m_initPos = m_transform.localPosition;
        m_initRot = m_transform.localRotation.eulerAngles;

        m_time = UnityEngine.Random.Range(m_beginTimeRange.x, m_beginTimeRange.y);
    }

    private void OnEnable()
    {
        // Recording the rest pose again on each enable makes the wobble centre on wherever the
        // object sits at that moment.
        m_initPos = m_transform.localPosition;
        m_initRot = m_transform.localRotation.eulerAngles;

        m_time = UnityEngine.Random.Range(m_beginTimeRange.x, m_beginTimeRange.y);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isEnable)
        {
            m_time += Time.deltaTime;

            if (m_enableMove)
            {
                // Noise mapped from 0..1 to about -1..1; each axis uses a different sign pattern
                // so the axes trace different noise paths. For example, noise 0.75 with amplitude
                // 0.5 gives an offset of 0.25.
                var x = Mathf.PerlinNoise(m_movePeriods.x * m_time, m_movePeriods.x * m_time) * 2 - 1;
                var y = Mathf.PerlinNoise(m_movePeriods.y * m_time, -m_movePeriods.y * m_time) * 2 - 1;
                var z = Mathf.PerlinNoise(-m_movePeriods.z * m_time, m_movePeriods.z * m_time) * 2 - 1;

                var pos = new Vector3();
                pos.x = m_initPos.x + (x * m_moveAmplitudes.x);
                pos.y = m_initPos.y + (y * m_moveAmplitudes.y);
                pos.z = m_initPos.z + (z * m_moveAmplitudes.z);
                m_transform.localPosition = pos;
            }

            if (m_enableRotate)
            {
                var x = Mathf.PerlinNoise(m_rotatePeriods.x * m_time, m_rotatePeriods.x * m_time) * 2 - 1;
                var y = Mathf.PerlinNoise(m_rotatePeriods.y * m_time, -m_rotatePeriods.y * m_time) * 2 - 1;
                var z = Mathf.PerlinNoise(-m_rotatePeriods.z * m_time, m_rotatePeriods.z * m_time) * 2 - 1;

                var rot = new Vector3();
                rot.x = m_initRot.x + (x * m_rotateAmplitudes.x);
                rot.y = m_initRot.y + (y * m_rotateAmplitudes.y);
                rot.z = m_initRot.z + (z * m_rotateAmplitudes.z);
                // The offsets are added to the rest Euler angles, then converted back into a
                // rotation.
                m_transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z);
            }
        }
    }

    public void SetEnable(bool enabled)
    {
        m_isEnable = enabled;
    }

    public void ResetTransform()
    {
        m_transform.localPosition = m_initPos;
        m_transform.localRotation = Quaternion.Euler(m_initRot);
        // Time restarts at zero rather than at a random offset, and the wobble resumes from there
        // if still enabled.
        m_time = 0.0f;
    }
}
