/*
 * Pulses the base and emissive colours of every material on this renderer while highlighting is
 * on. Start records each material's original colours. Update then writes a sine-driven grey level
 * while m_isHighlighted is true, and SetHighlighted(false) restores the recorded colours. Start
 * must run before SetHighlighted, because the material lists are created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighlightObject : MonoBehaviour
{
    [Header("カラー有効")]
    [SerializeField]
    private bool m_enableColor = false;

    [Header("カラー中央値")]
    [SerializeField]
    private float m_colorCenter = 0.7f;

    [Header("カラー振幅")]
    [SerializeField]
    private float m_colorAmplitude = 0.3f;

    [Header("エミッション有効")]
    [SerializeField]
    private bool m_enableEmission = true;

    [Header("エミッション中央値")]
    [SerializeField]
    private float m_emissionCenter = 0.7f;

    [Header("エミッション振幅")]
    [SerializeField]
    private float m_emissionAmplitude = 0.3f;

    [Header("ハイライトの周期")]
    [SerializeField]
    private float m_period = 4.0f;

    [Header("初期化後に非アクティブにする")]
    [SerializeField]
    private bool m_disableAfterInit;

    private bool m_isHighlighted;

    private float m_timer;

    private List<Material> m_materials;
    private List<Color> m_initColors;
    private List<Color> m_initEmissiveColors;

    // Start is called before the first frame update
    void Start()
    {
        m_isHighlighted = false;
        m_timer = 0.0f;

        // Materialの取得
        m_materials = new List<Material>();
        GetComponent<Renderer>().GetMaterials(m_materials);

        // 初期色の取得
        m_initColors = new List<Color>();
        foreach (Material material in m_materials)
        {
            // One entry per material, in the same order as m_materials, so SetHighlighted can
            // restore by index.
            m_initColors.Add(material.GetColor("_BaseColor"));
        }

        // エミッション初期色の取得
        m_initEmissiveColors = new List<Color>();
        foreach (Material material in m_materials)
        {
            m_initEmissiveColors.Add(material.GetColor("_EmissiveColor"));
        }

        // 初期化後に非アクティブにする
        if (m_disableAfterInit)
        {
            // Deactivation comes after the colours are captured, so they are still available for a
            // later restore.
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isHighlighted)
        {
            // Unscaled time keeps the pulse moving even when Time.timeScale is zero.
            m_timer += Time.unscaledDeltaTime;

            if (m_enableColor)
            {
                float addColor = m_colorCenter + Mathf.Sin(m_timer * m_period) * m_colorAmplitude;
                for (int i = 0; i < m_materials.Count; i++)
                {
                    // The material's own colour is replaced by a grey level rather than tinted.
                    m_materials[i].SetColor("_BaseColor", new Color(addColor, addColor, addColor));
                }
            }

            if (m_enableEmission)
            {
                float addEmission = m_emissionCenter + Mathf.Sin(m_timer * m_period) * m_emissionAmplitude;
                for (int i = 0; i < m_materials.Count; i++)
                {
                    m_materials[i].SetColor("_EmissiveColor", new Color(addEmission, addEmission, addEmission));
                }
            }
        }
        else
        {
            return;
        }
    }

    public void SetHighlighted(bool enabled)
    {
        m_isHighlighted = enabled;

        if (enabled)
        {
            // Restarting from zero makes every highlight begin at the centre value and rise.
            m_timer = 0.0f;
        }
        else
        {
            // Only the channels that were being pulsed are restored.
            if (m_enableColor)
            {
                for (int i = 0; i < m_materials.Count; i++)
                {
                    m_materials[i].SetColor("_BaseColor", m_initColors[i]);
                }
            }

            if (m_enableEmission)
            {
                for (int i = 0; i < m_materials.Count; i++)
                {
                    m_materials[i].SetColor("_EmissiveColor", m_initEmissiveColors[i]);
                }
            }
        }
    }
}
