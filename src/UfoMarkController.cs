/*
 * Makes a decal and a point light pulse together. Each frame, Update eases the decal's fadeFactor
 * and the light's intensity toward a sine wave around a base value. BeginShine and EndShine flip
 * one flag that picks between the strong and the weak set of base, period and amplitude fields.
 * Because the values are eased rather than assigned, switching sets changes the pulse gradually
 * instead of jumping.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class UfoMarkController : MonoBehaviour
{
    [Header("デカールプロジェクター")]
    [SerializeField]
    private DecalProjector m_decalProjector; //DecalProjectorコンポーネント
    [Header("ポイントライト")]
    [SerializeField]
    private Light m_light; //ポイントライト
    [Header("スムース値")]
    [SerializeField]
    private float m_smoothness; //値の滑らかさ
    [Header("弱点滅基準強さ")]
    [SerializeField]
    private float m_baseFadeFactorWeak; //弱い点滅時のタイミング値の基準
    /// <summary>
    /// This value multiplies the time inside Sin, so a larger value makes the pulse faster.
    /// </summary>
    [Header("弱点滅周期")]
    [SerializeField]
    private float m_periodWeak; //弱い点滅時の点滅周期
    [Header("弱点滅振幅")]
    [SerializeField]
    private float m_amplitudeWeak; //弱い点滅時の点滅の振れ幅
    [Header("弱点滅ライト基準強さ")]
    [SerializeField]
    private float m_baseLightIntensityWeak; //弱い点滅時のライトの強さの基準
    [Header("弱点滅ライト振幅")]
    [SerializeField]
    private float m_lightAmplitudeWeak; //弱い点滅時のライトの振れ幅
    [Header("強点滅基準強さ")]
    [SerializeField]
    private float m_baseFadeFactorStrong; //強い点滅時のタイミング値の基準
    [Header("強点滅周期")]
    [SerializeField]
    private float m_periodStrong; //強い点滅時の点滅周期
    [Header("強点滅振幅")]
    [SerializeField]
    private float m_amplitudeStrong; //強い点滅時の点滅の振れ幅
    [Header("強点滅ライト基準強さ")]
    [SerializeField]
    private float m_baseLightIntensityStrong; //強い点滅時のライトの強さの基準
    [Header("強点滅ライト振幅")]
    [SerializeField]
    private float m_lightAmplitudeStrong; //強い点滅時のライトの振れ幅
    /// <summary>
    /// Starts false in Start, so the weak pulse runs until BeginShine is called.
    /// </summary>
    private bool m_isStrong; //強い点滅フラグ
    void Start()
    {
        m_isStrong = false;
    }
    void Update()
    {
        // The Lerp factor is deltaTime × smoothness. At 0.016 × 10 = 0.16, each frame closes 16%
        // of the gap to the wave; Mathf.Lerp clamps the factor, so a value of 1 or more snaps
        // straight to the wave.
        var deltaTime = Time.deltaTime;
        if(m_isStrong)
        {
            //アルファ値を更新
            m_decalProjector.fadeFactor =
                Mathf.Lerp(m_decalProjector.fadeFactor, m_baseFadeFactorStrong + Mathf.Sin(Time.timeSinceLevelLoad * m_periodStrong) * m_amplitudeStrong, deltaTime * m_smoothness);
            //ライトを更新
            m_light.intensity =
                Mathf.Lerp(m_light.intensity, m_baseLightIntensityStrong + Mathf.Sin(Time.timeSinceLevelLoad * m_periodStrong) * m_lightAmplitudeStrong, deltaTime * m_smoothness);
        }
        else
        {
            //アルファ値を更新
            m_decalProjector.fadeFactor =
                Mathf.Lerp(m_decalProjector.fadeFactor, m_baseFadeFactorWeak + Mathf.Sin(Time.timeSinceLevelLoad * m_periodWeak) * m_amplitudeWeak, deltaTime * m_smoothness);
            //ライトを更新
            m_light.intensity =
                Mathf.Lerp(m_light.intensity, m_baseLightIntensityWeak + Mathf.Sin(Time.timeSinceLevelLoad * m_periodWeak) * m_lightAmplitudeWeak, deltaTime * m_smoothness);
        }
    }

    /// <summary>
    /// 強い点滅を開始する
    /// </summary>
    public void BeginShine()
    {
        m_isStrong = true;
    }
    /// <summary>
    /// 強い点滅を終了する
    /// </summary>
    public void EndShine()
    {
        m_isStrong = false;
    }
}
