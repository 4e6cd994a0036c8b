using UnityEngine;

/// <summary>
/// プレイヤーの頭(カメラの追従先)の制御
/// アニメーションで動く頭のボーンに付け、揺れをオプションの強さで調整する。死亡時はラグドールの頭に追従する
/// </summary>
public class HeadController : MonoBehaviour
{
    private const float DEFAULT_CAMERA_SHAKE_STRENGTH = 10.0f;   // オプションの揺れの強さ(この値で等倍)

    private Transform m_transform;
    private Vector3 m_initLocalPosition;
    private float m_shakeRate = 1.0f;       // 揺れの倍率
    private Transform m_deadHead;           // 死亡時に追従する頭

    private void Awake()
    {
        m_transform = transform;
        m_initLocalPosition = m_transform.localPosition;
        UpdateCameraShakeStrength();
    }

    private void LateUpdate()
    {
        // 死亡時はラグドールの頭に追従
        if (m_deadHead)
        {
            m_transform.SetPositionAndRotation(m_deadHead.position, m_deadHead.rotation);
            return;
        }

        // アニメーションによる揺れを倍率で調整(等倍なら何もしない)
        if (Mathf.Approximately(m_shakeRate, 1.0f))
        {
            return;
        }
        m_transform.localPosition = m_initLocalPosition + (m_transform.localPosition - m_initLocalPosition) * m_shakeRate;
    }

    /// <summary>
    /// オプションのカメラ揺れの強さを反映
    /// </summary>
    public void UpdateCameraShakeStrength()
    {
        OptionData optionData = SingletonMonoBehaviour<OptionData>.Instance;
        if (!optionData)
        {
            m_shakeRate = 1.0f;
            return;
        }
        if (!optionData.m_enableCameraShake)
        {
            m_shakeRate = 0.0f;
            return;
        }
        m_shakeRate = optionData.m_cameraShakeStrength / DEFAULT_CAMERA_SHAKE_STRENGTH;
    }

    /// <summary>
    /// 死亡モード(ラグドールの頭に追従する)
    /// </summary>
    public void SetDeadMode(Transform head)
    {
        m_deadHead = head;
    }
}
