/*
 * Keeps this RectTransform's size equal to a base RectTransform's size plus a fixed amount.
 * Updates happen on enable and every frame, and on disable both rects are reset to a minimum size.
 */
using UnityEngine;

// RectTransform追従オブジェクトにアタッチ
public class RectTransformAddSizeDelta : MonoBehaviour
{
    [Header("基本となるRectTransform")]
    [SerializeField]
    RectTransform m_baseRectTransform;

    [Header("基本Rectの最小サイズ")]
    [SerializeField]
    Vector2 m_minSize;

    [Header("サイズ加算量")]
    [SerializeField]
    Vector2 m_addSize;

    RectTransform m_rectTransform;

    void Awake()
    {
        m_rectTransform = this.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        // Applied at once so the first visible frame already matches the base size.
        m_rectTransform.sizeDelta = m_baseRectTransform.sizeDelta + m_addSize;
    }

    void OnDisable()
    {
        if (m_baseRectTransform)
        {
            // Writes to the other object as well: disabling this one shrinks the base rect to the
            // minimum size.
            m_baseRectTransform.sizeDelta = m_minSize;
        }
        // Same rule as in Update, applied to the minimum size: minSize (100,20) plus addSize
        // (10,10) gives (110,30).
        m_rectTransform.sizeDelta = m_minSize + m_addSize;
    }

    void Update()
    {
        m_rectTransform.sizeDelta = m_baseRectTransform.sizeDelta + m_addSize;
    }
}
