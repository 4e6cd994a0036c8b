/*
 * Registers itself on the shared TemporaryData singleton at Start, then answers visibility
 * questions by checking whether a GameObject appears in the detected list of one of two trigger
 * sensors.
 */
using UnityEngine;
using UnityEngine.Profiling;
using SensorToolkit;

public class MainCameraStatus : MonoBehaviour
{
    [Header("視界内センサー")]
    [SerializeField]
    private TriggerSensor m_insightSensor = default;
    [Header("視界外センサー")]
    [SerializeField]
    private TriggerSensor m_outsightSensor = default;

    private void Start() 
    {
        // Assigned in Start, so lookups through TemporaryData before this runs won't reach this
        // instance.
        TemporaryData.Instance.m_mainCameraStatus = this;
    }

    /// <summary>
    /// gameObjectが視界内か調べる
    /// </summary>
    public bool IsInsight(GameObject gameObject) 
    {
        var detecteds = m_insightSensor.GetDetected();
        if (detecteds.Count > 0 && detecteds.Contains(gameObject)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// gameObjectが視界外か調べる
    /// <para>※IsInsightの反対ではないので注意！IsInsightがfalseでもIsOutsightがfalseである時がある・その逆も然り</para>
    /// </summary>
    public bool IsOutsight(GameObject gameObject) 
    {
        var detecteds = m_outsightSensor.GetDetected();
        if (detecteds.Count > 0 && detecteds.Contains(gameObject)) {
            // Inverted relative to IsInsight: detection by the outsight sensor yields false, and
            // absence yields true.
            return false;
        }
        return true;
    }

    

}
