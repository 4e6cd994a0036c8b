/*
 * Carries a single volumetric-light flag on this object for other components to read.
 */
using UnityEngine;

public class LightInitialValueData : MonoBehaviour
{
    [Header("ボリュームライト")]
    public bool m_volumetric;
}
