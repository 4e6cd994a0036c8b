/*
 * Tweens the emissive colour of this object's material to one of several preset colours when
 * TransitEmission is called with a preset index. Any colour tween already running on the material
 * is killed first, so the new transition starts from the current colour.
 */
using DG.Tweening;
using UnityEngine;

public class EmissionControlByMessage : MonoBehaviour
{
    [System.Serializable]
    public class EmissionControlData
    {
        public Color m_color;
        public float m_transitTime;
        public Ease m_easeType;
    }

    [Header("変化パターン一覧")]
    [SerializeField]
    private EmissionControlData[] m_emissionControlList;

    private Material m_material;

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so tweens do not affect
        // other objects sharing the asset.
        m_material = GetComponent<Renderer>().material;
    }

    public void TransitEmission(int id)
    {
        // Stops a transition still in progress so two tweens never fight over _EmissiveColor.
        m_material.DOKill();
        m_material.DOColor(m_emissionControlList[id].m_color, "_EmissiveColor", m_emissionControlList[id].m_transitTime)
            .SetEase(m_emissionControlList[id].m_easeType);
    }
}
