/*
 * Each time this object is enabled, its light starts from black and its colour is tweened back to
 * the colour captured in Awake. The duration is picked at random from m_intensityResetTimeRange.
 */
using DG.Tweening;
using UnityEngine;

public class LightIntensityResetOnEnable : MonoBehaviour
{
    [Header("ライトの強さが元に戻る時間範囲")]
    [SerializeField]
    private Vector2 m_intensityResetTimeRange;

    [Header("ライトの強さの遷移タイプ")]
    [SerializeField]
    private Ease m_intensityResetEaseType;

    private Light m_light;
    private Color m_initColor;

    /// <summary>
    /// Awake runs before the first OnEnable, so the original colour is saved before anything blacks
    /// it out.
    /// </summary>
    private void Awake()
    {
        m_light = GetComponent<Light>();
        m_initColor = m_light.color;
        m_light.color = Color.black;
    }

    private void OnEnable()
    {
        m_light.color = Color.black;
        // Kills a fade left over from an earlier enable before starting the new one.
        m_light.DOKill();
        m_light.DOColor(m_initColor, Random.Range(m_intensityResetTimeRange.x, m_intensityResetTimeRange.y))
           .SetEase(m_intensityResetEaseType);
    }
}
