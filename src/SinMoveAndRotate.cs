/*
 * Swings this object's local position and rotation with sine waves around a stored rest pose. Time
 * only advances while the enable flag is set, so turning it off freezes the phase. OnEnable resets
 * the rest pose from the current transform and restarts time. The setters change amplitude or the
 * rest pose, and those changes take effect on the next Update.
 */
using UnityEngine;

// 移動・回転オブジェクトにアタッチ
public class SinMoveAndRotate : MonoBehaviour
{

    [Header("最初から有効")]
    [SerializeField]
    private bool m_enableOnAwake = true;

    [Header("移動を有効")]
    [SerializeField]
    private bool m_enableMove;

    [Header("移動振幅")]
    [SerializeField]
    private Vector3 m_moveAmplitudes;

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


    //--------------------

    // 有効フラグ
    bool m_isEnable;

    Transform m_transform;
    /// <summary>
    /// Rest position, the centre of the position sine wave. OnEnable or SetInitPosition can
    /// overwrite it.
    /// </summary>
    Vector3 m_initPos;
    /// <summary>
    /// Rest rotation as Euler angles, the centre of the rotation sine wave.
    /// </summary>
    Vector3 m_initRot;

    // 経過時間
    float m_time;

    // 有効になったら時間リセット
    void Awake()
    {
        // Start value of the flag, which can then be changed with SetEnable. OnEnable does not
        // reset it.
        m_isEnable = m_enableOnAwake;
        m_transform = this.transform;
        m_initPos = m_transform.localPosition;
        m_initRot = m_transform.localRotation.eulerAngles;
        m_time = 0;
    }

    // 有効になった時に初期値リセット呼び出し
    void OnEnable()
    {
        // Takes the current pose as the new centre, so changes made while disabled become the rest
        // pose.
        m_initPos = m_transform.localPosition;
        m_initRot = m_transform.localRotation.eulerAngles;
        m_time = 0;
    }

    void Update()
    {
        if (m_isEnable)
        {
            // Scaled time, so the motion stops when Time.timeScale is 0.
            m_time += Time.deltaTime;

            // 移動を反映
            if (m_enableMove)
            {
                Vector3 pos;
                // The periods field multiplies time inside Sin: a value of 2 gives one full cycle
                // about every 3.14 seconds. With amplitude 0.5 the axis moves 0.5 either way.
                pos.x = m_initPos.x + Mathf.Sin(m_time * m_movePeriods.x) * m_moveAmplitudes.x;
                pos.y = m_initPos.y + Mathf.Sin(m_time * m_movePeriods.y) * m_moveAmplitudes.y;
                pos.z = m_initPos.z + Mathf.Sin(m_time * m_movePeriods.z) * m_moveAmplitudes.z;

                m_transform.localPosition = pos;
            }

            // 回転を反映
            if (m_enableRotate)
            {
                Vector3 rot;
                // Offsets are added to each initial Euler angle in degrees and rebuilt as a
                // rotation, so the rotation swings around the rest orientation.
                rot.x = m_initRot.x + Mathf.Sin(m_time * m_rotatePeriods.x) * m_rotateAmplitudes.x;
                rot.y = m_initRot.y + Mathf.Sin(m_time * m_rotatePeriods.y) * m_rotateAmplitudes.y;
                rot.z = m_initRot.z + Mathf.Sin(m_time * m_rotatePeriods.z) * m_rotateAmplitudes.z;

                m_transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z);
            }
        }
    }

    /// <summary>
    /// 有効フラグ設定
    /// </summary>
    /// <param name="enabled"></param>
    public void SetEnable(bool enabled)
    {
        m_isEnable = enabled;
    }

    /// <summary>
    /// トランスフォームを元の値に戻す
    /// </summary>
    public void ResetTransform()
    {
        // Restores the rest pose and restarts time. Because Sin(0) is 0, the next frame continues
        // smoothly from this pose.
        m_transform.localPosition = m_initPos;
        m_transform.localRotation = Quaternion.Euler(m_initRot);
        m_time = 0;
    }

    /// <summary>
    /// 移動量を設定する
    /// </summary>
    /// <param name="amplitude"></param>
    public void SetMoveAmplitude(Vector3 amplitude)
    {
        m_moveAmplitudes = amplitude;
    }

    /// <summary>
    /// 回転量を設定する
    /// </summary>
    /// <param name="amplitude"></param>
    public void SetRotateAmplitude(Vector3 amplitude)
    {
        m_rotateAmplitudes = amplitude;
    }

    /// <summary>
    /// 初期座標を設定する
    /// </summary>
    /// <param name="initPos"></param>
    public void SetInitPosition(Vector3 initPos)
    {
        // The new value is used only if Update or ResetTransform runs before the next OnEnable
        // replaces it.
        m_initPos = initPos;
    }

    /// <summary>
    /// 初期角度を設定する
    /// </summary>
    /// <param name="initRot"></param>
    public void SetInitRotation(Vector3 initRot)
    {
        // Euler degrees. ResetTransform converts them back with Quaternion.Euler.
        m_initRot = initRot;
    }
}
