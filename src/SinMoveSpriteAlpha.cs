/*
 * Pulses the alpha of this object's UI Image with a sine wave around its starting alpha, using
 * unscaled time so it keeps running while the game is paused. SetEnable pauses and resumes it.
 */
using UnityEngine;
using UnityEngine.UI;

// 透明度に対して正弦波による移動を加えるオブジェクトにアタッチ
public class SinMoveSpriteAlpha : MonoBehaviour
{
    [Header("最初から有効")]
    [SerializeField]
    private bool m_enableOnAwake = true;

    [Header("振幅")]
    [SerializeField]
    private float m_amplitude;

    [Header("周期")]
    [SerializeField]
    private float m_period;


    //--------------------

    Image m_image;

    // 有効フラグ
    bool m_isEnable;

    /// <summary>
    /// Alpha read once in Awake; later changes to the image's alpha are overwritten by the sine
    /// value.
    /// </summary>
    float m_initAlpha;

    // 経過時間
    float m_time;

    // 有効になったら時間リセット
    void Awake()
    {
        m_image = this.GetComponent<Image>();
        m_isEnable = m_enableOnAwake;
        m_initAlpha = m_image.color.a;
        m_time = 0;
    }

    // 有効になったら時間リセット
    void OnEnable()
    {
        // Only time is reset; the enable flag and base alpha keep their values.
        m_time = 0;
    }

    void Update()
    {
        if (m_isEnable)
        {
            // unscaledDeltaTime keeps the pulse running when Time.timeScale is 0.
            m_time += Time.unscaledDeltaTime;
            // RGB is kept. For example, base 0.5 and amplitude 0.5 swings alpha from 0 to 1;
            // values out of range are not clamped here.
            m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, m_initAlpha + Mathf.Sin(m_time * m_period) * m_amplitude);
        }
    }


    //--------------------

    /// <summary>
    /// 有効フラグ設定
    /// </summary>
    /// <param name="enabled"></param>
    public void SetEnable(bool enabled)
    {
        m_isEnable = enabled;
    }
}
