/*
 * Spins this object around any chosen local axes at set speeds in degrees per second, while a
 * rotating flag is on. The flag starts from the play-on-awake setting and is set again from it
 * each time the object is enabled. BeginRotate and EndRotate switch it in between.
 */
using UnityEngine;

// 回転オブジェクトにアタッチ
public class RotationObject : MonoBehaviour
{
    [Header("最初から有効")]
    [SerializeField]
    private bool m_playOnAwake;

    [Header("回転軸 (X)")]
    [SerializeField]
    private bool m_enableAxisX;

    [Header("回転角速度 (X)")]
    [SerializeField]
    private float m_rotateSpeedX;

    [Header("回転軸 (Y)")]
    [SerializeField]
    private bool m_enableAxisY;

    [Header("回転角速度 (Y)")]
    [SerializeField]
    private float m_rotateSpeedY;

    [Header("回転軸 (Z)")]
    [SerializeField]
    private bool m_enableAxisZ;

    [Header("回転角速度 (Z)")]
    [SerializeField]
    private float m_rotateSpeedZ;


    //--------------------

    Transform m_transform;

    /// <summary>
    /// Runtime switch read by Update. BeginRotate and EndRotate set it, and OnEnable resets it.
    /// </summary>
    bool m_isRotating;

    //--------------------

    void Awake()
    {
        m_transform = this.transform;
        m_isRotating = m_playOnAwake;
    }

    // 有効になった時に初期値リセット呼び出し
    void OnEnable()
    {
        m_transform = this.transform;
        // Resetting here drops any Begin or End call made before the object was disabled.
        m_isRotating = m_playOnAwake;
    }

    void Update()
    {
        if (m_isRotating)
        {
            float deltaTime = Time.deltaTime;

            float x = 0f;
            float y = 0f;
            float z = 0f;

            // Axes left off contribute 0 degrees. For example, speed 90 at deltaTime 0.02 adds 1.8
            // degrees this frame.
            if (m_enableAxisX)
            {
                x += m_rotateSpeedX * deltaTime;
            }
            if (m_enableAxisY)
            {
                y += m_rotateSpeedY * deltaTime;
            }
            if (m_enableAxisZ)
            {
                z += m_rotateSpeedZ * deltaTime;
            }

            // Multiplying on the right turns about the object's own local axes, not the parent's.
            m_transform.localRotation = m_transform.localRotation * Quaternion.Euler(x, y, z);
        }
    }

    /// <summary>
    /// 回転開始
    /// </summary>
    public void BeginRotate()
    {
        m_isRotating = true;
    }

    /// <summary>
    /// 回転終了
    /// </summary>
    public void EndRotate()
    {
        m_isRotating = false;
    }
}
