/*
 * Plays a controller vibration through NsInputManager when this object's collider is hit by
 * something on the chosen layer. With m_onceFlag set it vibrates only on the first such contact,
 * and a group of peer components can share that single use: once any group member has fired, every
 * other member treats itself as finished.
 */
using UnityEngine;

public class CollisionDetectControllerVibration : MonoBehaviour
{
    [Header("接触レイヤーID")]
    [SerializeField]
    private int m_layer;

    [Header("振動設定")]
    [SerializeField]
    private DataTable.VibrationParam m_vibrationParam;

    [Header("1回のみ")]
    [SerializeField]
    private bool m_onceFlag;

    [Header("グループ指定(1回のみ時)")]
    [SerializeField]
    private CollisionDetectControllerVibration[] m_group;

    /// <summary>
    /// Set only on the once-only path, so without m_onceFlag every matching contact vibrates.
    /// </summary>
    private bool m_isFinished = false;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer != m_layer)
        {
            return;
        }

        if (m_onceFlag)
        {
            // If any peer has already fired, this component marks itself finished and stays silent
            // from then on.
            foreach (var i in m_group)
            {
                if (i.IsFinished())
                {
                    m_isFinished = true;
                    break;
                }
            }
        }

        if (!m_isFinished)
        {
            SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(
                m_vibrationParam.power, m_vibrationParam.duration, NsInputManager.VibrationMotorType.BOTH);

            if (m_onceFlag)
            {
                m_isFinished = true;
            }
        }
    }

    public bool IsFinished()
    {
        return m_isFinished;
    }
}
