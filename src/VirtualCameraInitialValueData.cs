/*
 * Holds camera shake noise settings set in the inspector as public fields for other code to read;
 * it has no behaviour of its own.
 */
using UnityEngine;

// 可変カメラの初期値記録オブジェクトにアタッチ
public class VirtualCameraInitialValueData : MonoBehaviour
{
    [Header("手ブレノイズ")]
    [SerializeField]
    public bool m_useNoise;

    [Header("手ブレノイズ振幅倍率")]
    [SerializeField]
    public float m_noiseAmplitudeGain;

    [Header("手ブレノイズ周波数倍率")]
    [SerializeField]
    public float m_noiseFrequencyGain;
}
