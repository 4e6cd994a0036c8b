/*
 * Applies one of several preset impacts, by index: a camera shake of position and rotation through
 * TemporaryData's camera control, a controller vibration through NsInputManager, or both. When
 * distance attenuation is enabled, a factor is computed from the distance between two transforms,
 * and that factor scales the shake strengths and the vibration power. Durations and vibrato are
 * never scaled.
 */
using System;
using UnityEngine;

public class ImpulseSource : MonoBehaviour
{
    [Serializable]
    public class ImpulseData
    {
        [Header("距離減衰")]
        public bool m_useDistanceAttenuation;
        [Header("基準地点")]
        public Transform m_baseTransform;
        [Header("対象地点")]
        public Transform m_targetTransform;
        [Header("効果距離範囲")]
        public Vector2 m_distanceRange;

        [Header("カメラシェイク")]
        public bool m_useCameraShake;
        [Header("カメラシェイク(位置)")]
        public DataTable.ShakeParam m_cameraShakePos;
        [Header("カメラシェイク(回転)")]
        public DataTable.ShakeParam m_cameraShakeRot;

        [Header("コントローラー振動")]
        public bool m_useControllerVibration;
        [Header("コントローラー振動の強さ")]
        public float m_vibrationPower;
        [Header("コントローラー振動の時間")]
        public float m_vibrationDuration;
    }

    [Header("衝撃データ一覧")]
    [SerializeField]
    private ImpulseData[] m_impulseList;

    public void Impulse(int id)
    {
        // Indices at or past the end of the list are ignored without any effect.
        if (id < m_impulseList.Length)
        {
            // Stays 1 when attenuation is off, so every preset then plays at full strength.
            float distanceAttenuation = 1.0f;
            if (m_impulseList[id].m_useDistanceAttenuation)
            {
                distanceAttenuation = MathExtension.Percentile(
                    Vector3.Distance(m_impulseList[id].m_baseTransform.position, m_impulseList[id].m_targetTransform.position),
                    m_impulseList[id].m_distanceRange.y, m_impulseList[id].m_distanceRange.x);
            }

            // The position shake and the rotation shake both play under the one flag, each with
            // its own parameters.
            if (m_impulseList[id].m_useCameraShake)
            {
                SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.ShakeCameraPosition(
                    m_impulseList[id].m_cameraShakePos.duration, 
                    m_impulseList[id].m_cameraShakePos.strength * distanceAttenuation,
                    m_impulseList[id].m_cameraShakePos.vibrato,
                    true);
                SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.ShakeCameraRotation(
                    m_impulseList[id].m_cameraShakeRot.duration,
                    m_impulseList[id].m_cameraShakeRot.strength * distanceAttenuation,
                    m_impulseList[id].m_cameraShakeRot.vibrato,
                    true);
            }

            if (m_impulseList[id].m_useControllerVibration)
            {
                SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(
                    m_impulseList[id].m_vibrationPower * distanceAttenuation,
                    m_impulseList[id].m_vibrationDuration,
                    NsInputManager.VibrationMotorType.BOTH);
            }
        }
    }
}
