/*
 * Eases the global wind power of The Vegetation Engine toward a configured target. ChangeWindPower
 * tweens a private copy, starting from the current global value, and writes it back on every tween
 * update.
 */
using UnityEngine;
using DG.Tweening;
using TheVegetationEngine;

public class TVEController : MonoBehaviour
{
    [Header("WindPower")]
    [SerializeField]
    private float m_windPower;
    [Header("WindPowerの遷移時間")]
    [SerializeField]
    private float m_windPowerTransitTime;
    [Header("WindPowerの遷移タイプ")]
    [SerializeField]
    private Ease m_windPowerEaseType;

    public void ChangeWindPower()
    {
        // WindPower
        m_nowWindPower = TVEManager.Instance.globalMotion.windPower;
        DOTween.To(() => m_nowWindPower, x => m_nowWindPower = x, m_windPower, m_windPowerTransitTime)
        .SetEase(m_windPowerEaseType)
        .OnUpdate(() => {TVEManager.Instance.globalMotion.windPower = m_nowWindPower;});
    }

    /// <summary>
    /// Tween target for ChangeWindPower. Its value only reaches the engine through the OnUpdate
    /// callback.
    /// </summary>
    private float m_nowWindPower;
}
