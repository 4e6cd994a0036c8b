/*
 * Scales the animation-driven motion of the head bone every LateUpdate by a rate taken from the
 * camera shake options. It measures that motion as an offset from a rest position and writes back
 * rest + offset × rate. In dead mode it copies the ragdoll head's pose instead. Awake reads the
 * option once; UpdateCameraShakeStrength must be called again after the option changes.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// プレイヤーの頭(カメラの追従先)の制御
/// アニメーションで動く頭のボーンに付け、揺れをオプションの強さで調整する。死亡時はラグドールの頭に追従する
/// </summary>
public class HeadController : MonoBehaviour
{
    private const float DEFAULT_CAMERA_SHAKE_STRENGTH = 10.0f;   // オプションの揺れの強さ(この値で等倍)

    private Transform m_transform;
    private Vector3 m_restLocalPosition;    // アニメーション抜きの位置(PlayerControl が置いた位置)
    private Vector3 m_rawLocalPosition;     // 倍率をかける前の位置
    private Vector3 m_setLocalPosition;     // 前のフレームにこの制御が置いた位置
    private float m_shakeRate = 1.0f;       // 揺れの倍率
    private Transform m_deadHead;           // 死亡時に追従する頭

    private void Awake()
    {
        m_transform = transform;
        // All three start equal, so the first LateUpdate sees no movement and keeps the initial
        // pose.
        m_restLocalPosition = m_rawLocalPosition = m_setLocalPosition = m_transform.localPosition;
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

        // アニメーションによる揺れを倍率で調整。誰も動かしていないか Tween 中なら PlayerControl の位置なのでそのまま
        Vector3 position = m_transform.localPosition;
        // A position different from the one written last frame means the animator or other code
        // moved the bone since then.
        bool moved = position != m_setLocalPosition;
        if (moved)
        {
            m_rawLocalPosition = position;
        }
        // When unmoved or under a tween, the current position becomes the new rest, so the scaled
        // offset is zero and the position is kept as is.
        if (!moved || DOTween.IsTweening(m_transform))
        {
            m_restLocalPosition = m_rawLocalPosition;
        }
        // Example: rest (0, 1.6, 0), raw (0, 1.7, 0), rate 0.5 gives (0, 1.65, 0); rate 0 pins the
        // head at rest.
        m_setLocalPosition = m_restLocalPosition + (m_rawLocalPosition - m_restLocalPosition) * m_shakeRate;
        m_transform.localPosition = m_setLocalPosition;
    }

    /// <summary>
    /// オプションのカメラ揺れの強さを反映
    /// </summary>
    public void UpdateCameraShakeStrength()
    {
        OptionData optionData = SingletonMonoBehaviour<OptionData>.Instance;
        // Without an OptionData in the scene, the animation motion is used unscaled.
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
        // Strength 5 gives rate 0.5, strength 10 gives 1, and strength 20 doubles the motion.
        m_shakeRate = optionData.m_cameraShakeStrength / DEFAULT_CAMERA_SHAKE_STRENGTH;
    }

    /// <summary>
    /// 死亡モード(ラグドールの頭に追従する)
    /// </summary>
    public void SetDeadMode(Transform head)
    {
        // Passing null returns to normal mode, because LateUpdate only follows a non-null head.
        m_deadHead = head;
    }
}
