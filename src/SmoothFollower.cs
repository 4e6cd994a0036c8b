/*
 * Moves this object's world position and rotation toward a target every frame, either instantly or
 * by easing. Easing takes a share of the remaining gap each frame. SetTarget changes the target,
 * and a null target leaves the object where it is.
 */
using UnityEngine;

// 滑らかな追従を行うオブジェクトにアタッチ
public class SmoothFollower : MonoBehaviour
{

    [Header("ターゲット")]
    [SerializeField]
    private Transform m_target;

    [Header("位置を追従")]
    [SerializeField]
    private bool m_enablePos;

    [Header("位置追従スムース値 (0で即時)")]
    [SerializeField]
    private float m_smoothnessPos;

    [Header("回転を追従")]
    [SerializeField]
    private bool m_enableRot;

    [Header("回転追従スムース値 (0で即時)")]
    [SerializeField]
    private float m_smoothnessRot;

    //--------------------

    Transform m_transform;

    // 生成時に初期化
    void Start()
    {
        m_transform = this.transform;
    }

    /// <summary>
    /// LateUpdate runs after all Update calls, so a target moved this frame is followed in the same
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        // With no target nothing changes, so SetTarget(null) stops following in place.
        if (m_target)
        {
            // 位置追従
            if (m_enablePos)
            {
                // Approximately treats values very close to 0 as 0, so they snap too. Otherwise
                // Lerp moves smoothness × deltaTime of the gap: 10 × 0.016 closes 16%. Because
                // Lerp clamps, factors of 1 or more snap.
                if (Mathf.Approximately(m_smoothnessPos, 0f))
                {
                    // スムース値0なら即時
                    m_transform.position = m_target.position;
                }
                else
                {
                    // スムース値に応じ、移動速度を加減速させる
                    m_transform.position = Vector3.Lerp(m_transform.position, m_target.position, m_smoothnessPos * Time.deltaTime);
                }
            }

            // 回転追従
            if (m_enableRot)
            {
                // The same rule applies to rotation; Quaternion.Lerp also clamps, so very large
                // values snap instantly.
                if (Mathf.Approximately(m_smoothnessRot, 0f))
                {
                    // スムース値0なら即時
                    m_transform.rotation = m_target.rotation;
                }
                else
                {
                    // スムース値に応じ、回転速度を加減速させる
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, m_target.rotation, m_smoothnessRot * Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// 追従対象設定
    /// </summary>
    /// <param name="target"></param>
    public void SetTarget(Transform target)
    {
        m_target = target;
    }
}
