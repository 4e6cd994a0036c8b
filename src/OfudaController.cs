/*
 * Drives a talisman's glow and a light-avoidance sequence around it. Emission on the instanced
 * material and the blink light's intensity are animated with DOTween. BeginShine starts a
 * ping-pong between maximum and minimum emission that runs until EndShine. BeginWeakShine hands
 * off to Update, which adds a sine wobble to a value that rises and then decays.
 * BeginAvoidLightReady, BeginAvoidLight and EndAvoidLight move Update's light branch through a
 * ramp-up, a fade-out and a one-second hold, after which objects are switched off. m_timer is
 * shared by the weak and avoid-light paths, so each entry point resets it, and BeginBurnOut swaps
 * in the burnt model.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using DG.Tweening;
using IE.RichGraphics;
using IE.RichFX;

public class OfudaController : MonoBehaviour
{
	[Header("エミッション最小")]
	[SerializeField] private float m_emissionMin;
	[Header("エミッション最大")]
	[SerializeField] private float m_emissionMax;
	[Header("フェード時間")]
	[SerializeField] private float m_fadeTime;
	[Header("フェードタイプ")]
	[SerializeField] private Ease m_fadeEaseType;
	[Header("点滅時間")]
	[SerializeField] private float m_blinkTime;
	[Header("点滅タイプ")]
	[SerializeField] private Ease m_blinkEaseType;
	[Header("点滅用ライト")]
	[SerializeField] private Light m_blinkLight;
	[Header("点滅用ライトの強さ")]
	[SerializeField] private Vector2 m_blinkLightIntensityRange;
	[Header("メッシュエフェクト")]
	[SerializeField] private PSMeshRendererUpdater m_psMeshRendererUpdater;
	[Header("メッシュエフェクトのフェード時間")]
	[SerializeField] private float m_meshEffectFadeTime;
	[Header("演出用ライト")]
	[SerializeField] private Light m_light;
	[Header("演出時の基準明るさ")]
	[SerializeField] private float m_baseLightIntensity;
	[Header("演出時の基準明るさ倍率")]
	[SerializeField] private float m_baseLightMultiplier;
	[Header("演出時の明るさ倍率振幅")]
	[SerializeField] private float m_lightMultiplierAmplitude;
	[Header("演出時の明るさ倍率周期")]
	[SerializeField] private float m_lightMultiplierPeriod;
	[Header("演出用ボリューム")]
	[SerializeField] private Volume m_volume;
	[Header("放射ブラーの基準強さ")]
	[SerializeField] private float m_baseRadialBlurIntensity;
	[Header("放射ブラーの振幅")]
	[SerializeField] private float m_radialBlurAmplitude;
	[Header("放射ブラーの周期")]
	[SerializeField] private float m_radialBlurPeriod;
	[Header("演出開始エフェクト")]
	[SerializeField] private GameObject m_effectBegin;
	[Header("演出中エフェクト")]
	[SerializeField] private GameObject m_effectLoop;
	[Header("燃え尽きモデル")]
	[SerializeField] private GameObject m_burnOutObj;
	[Header("燃え尽き時間")]
	[SerializeField] private float m_burnOutTime;
	[Header("燃え尽き遷移タイプ")]
	[SerializeField] private Ease m_burnOutEaseType;
	[Header("燃え尽きしきい値の初期値")]
	[SerializeField] private float m_burnOutInitThreshold;
	[Header("微弱状態")]
	[SerializeField] private bool m_isWeak = false;
	[Header("微弱状態消失時間")]
	[SerializeField] private float m_weakTime;
	[Header("微弱状態周期")]
	[SerializeField] private float m_weakPeriod;
	[Header("微弱状態振幅")]
	[SerializeField] private float m_weakAmplitude;

	private Material m_material;
	private Material m_emptyMaterial;
	private HDAdditionalLightData m_lightData;
	private bool m_isBlinking;
	private bool m_isEndAvoidLight;
	private float m_timer;
	private int m_weakStateId = 0;
	private float m_weakEmissiveColor = 0f;
	private RadialBlur m_radialBlur;

	void Start()
	{
		// マテリアル生成
		m_material = GetComponent<Renderer>().material;
		// Emission starts black so the talisman stays dark until a shine method runs.
		// Renderer.material returns a per-renderer instance, so the tweens here do not change
		// other objects that share the asset.
		m_material.SetColor("_EmissiveColor", new Color(0f, 0f, 0f));
		// BeginBurnOut uses this material after this object has been deactivated, so Start must
		// have run before BeginBurnOut is called.
		m_emptyMaterial = m_burnOutObj.GetComponent<Renderer>().material;
		
		// ライトデータ取得
		m_lightData = m_light.GetComponent<HDAdditionalLightData>();
		
		// パーティクル検知判定非アクティブ時の非表示化
		m_psMeshRendererUpdater.transform.localPosition = new Vector3(0f, -100f, 0f);
		// The mesh effect is switched on but parked 100 units below. BeginAvoidLightReady later
		// moves it back to the origin.
		m_psMeshRendererUpdater.gameObject.SetActive(true);

		// Update writes the blur intensity through this cached override every frame while the
		// effect light is active.
		m_volume.profile.TryGet<RadialBlur>(out m_radialBlur);
	}

	void OnDestroy()
	{
		// 残留するDOTweenをキル
		m_material.DOKill();
		m_blinkLight.DOKill();
	}

	void Update()
	{
		// Weak mode is chosen by the serialized flag, not by BeginWeakShine, and it skips the
		// avoid-light branch entirely. States 0 and 3 leave the material untouched.
		if (m_isWeak) {
			if (m_weakStateId == 1) {
				m_timer += Time.deltaTime;
				var gain = MathExtension.Percentile(m_timer, 0f, m_fadeTime);
				// The red channel is the tweened base value plus a sine wobble scaled by gain, so
				// the flicker grows in during the fade-in. Here m_weakPeriod multiplies time, so
				// it acts as an angular speed.
				m_material.SetColor("_EmissiveColor", new Color(m_weakEmissiveColor + Mathf.Sin(m_timer * m_weakPeriod) * m_weakAmplitude * gain, 0f, 0f));
			}
			else if (m_weakStateId == 2) {
				m_timer += Time.deltaTime;
				// Once m_weakTime has elapsed, emission is forced to black, and state 3 stops any
				// further writes.
				if (m_timer >= m_weakTime) {
					m_material.SetColor("_EmissiveColor", new Color(0f, 0f, 0f));
					m_weakStateId = 3;
				}
				else {
					var gain = MathExtension.Percentile(m_timer, m_weakTime, 0f);
					m_material.SetColor("_EmissiveColor", new Color(m_weakEmissiveColor + Mathf.Sin(m_timer * m_weakPeriod) * m_weakAmplitude * gain, 0f, 0f));
				}
			}
		}
		else if (m_light.gameObject.activeSelf) {
			// This branch runs only while the effect light's object is active. BeginAvoidLight
			// switches that object on and _EndAvoidLightComplete switches it off.
			m_timer += Time.deltaTime;

			if (m_isEndAvoidLight) {
				// After the fade-out, the light and volume stay at zero for one second before
				// their objects and the loop effect are deactivated.
				if (m_timer > 1f) {
					_EndAvoidLightComplete();
				}
				return;
			}

			if (m_isBlinking) {
				// Ramp-up: gain follows m_timer against m_lightMultiplierPeriod, and the light,
				// volume weight, dimmer and blur all scale with it. The dimmer and blur also add a
				// sine term, so they pulse around the ramp.
				var gain = MathExtension.Percentile(m_timer, 0f, m_lightMultiplierPeriod);
				m_light.intensity = m_baseLightIntensity * gain;
				m_lightData.volumetricDimmer = m_baseLightMultiplier * gain + Mathf.Sin(m_timer / m_lightMultiplierPeriod) * m_lightMultiplierAmplitude;
				m_volume.weight = gain;
				m_radialBlur.intensity.value = m_baseRadialBlurIntensity * gain + Mathf.Sin(m_timer / m_radialBlurPeriod) * m_radialBlurAmplitude;
			}
			else {
				var gain = MathExtension.Percentile(m_timer, 0f, m_meshEffectFadeTime);
				// Once gain reaches 1, every value is zeroed exactly and the one-second hold
				// starts with a fresh timer.
				if (gain >= 1f) {
					m_light.intensity = 0f;
					m_lightData.volumetricDimmer = 0f;
					m_volume.weight = 0f;
					m_radialBlur.intensity.value = 0f;
					m_isEndAvoidLight = true;
					m_timer = 0f;
				}
				else {
					// Each frame lerps from the current value, not from a stored start, so the
					// decay compounds. For example, a value of 4 with gain 0.5 becomes 2, and the
					// next frame starts from 2.
					m_light.intensity = Mathf.Lerp(m_light.intensity, 0f, gain);
					m_lightData.volumetricDimmer = Mathf.Lerp(m_lightData.volumetricDimmer, 0f, gain);
					m_volume.weight = Mathf.Lerp(m_volume.weight, 0f, gain);
					m_radialBlur.intensity.value = Mathf.Lerp(m_radialBlur.intensity.value, 0f, gain);
				}
			}
		}
	}

	/// <summary>
	/// 輝きの開始
	/// </summary>
	public void BeginShine()
	{
		NsInputManager.Instance.PlayVibration(0.01f, 0.3f, NsInputManager.VibrationMotorType.BOTH);

		// 霊札の演出
		m_material.DOKill();
		// Fades to maximum, then OnComplete chains into _EmissionMin, and the ping-pong between
		// minimum and maximum continues until a DOKill on the material breaks the chain.
		m_material.DOColor(new Color(m_emissionMax, 0f, 0f), "_EmissiveColor", m_fadeTime).SetEase(m_fadeEaseType).OnComplete(_EmissionMin);
		// ライトの演出
		m_blinkLight.enabled = true;
		m_blinkLight.DOKill();
		// The light goes to the upper end of the range, y, to match maximum emission.
		m_blinkLight.DOIntensity(m_blinkLightIntensityRange.y, m_fadeTime).SetEase(m_fadeEaseType);
	}

	/// <summary>
	/// 輝きの終了
	/// </summary>
	public void EndShine()
	{
		// 霊札の演出
		m_material.DOKill();
		// The material tweens are killed first so the ping-pong callbacks cannot restart the glow
		// after this fade.
		m_material.DOColor(new Color(0f, 0f, 0f), "_EmissiveColor", m_fadeTime).SetEase(m_fadeEaseType);
		// ライトの演出
		m_blinkLight.DOKill();
		// The light is disabled only after its fade-out finishes.
		m_blinkLight.DOIntensity(0f, m_fadeTime).SetEase(m_fadeEaseType).OnComplete(() => m_blinkLight.enabled = false);
	}

	/// <summary>
	/// 輝き演出中の最小輝きから最大輝きへ
	/// </summary>
	private void _EmissionMin()
	{
		// 霊札の演出
		m_material.DOColor(new Color(m_emissionMin, 0f, 0f), "_EmissiveColor", m_blinkTime).SetEase(m_blinkEaseType).OnComplete(_EmissionMax);
		// ライトの演出
		m_blinkLight.DOKill();
		// This half tweens emission down to m_emissionMin and the light to range.x, then calls
		// _EmissionMax for the way back up. Each half lasts m_blinkTime.
		m_blinkLight.DOIntensity(m_blinkLightIntensityRange.x, m_blinkTime).SetEase(m_blinkEaseType);
	}

	/// <summary>
	/// 輝き演出中の最大輝きから最小輝きへ
	/// </summary>
	private void _EmissionMax()
	{
		// 霊札の演出
		m_material.DOColor(new Color(m_emissionMax, 0f, 0f), "_EmissiveColor", m_blinkTime).SetEase(m_blinkEaseType).OnComplete(_EmissionMin);
		// ライトの演出
		m_blinkLight.DOKill();
		m_blinkLight.DOIntensity(m_blinkLightIntensityRange.y, m_blinkTime).SetEase(m_blinkEaseType);
	}

	/// <summary>
	/// 微弱な輝きの開始
	/// </summary>
	public void BeginWeakShine()
	{
		// Resets the shared timer and enters state 1 so Update starts the wobble. This has a
		// visible effect only when m_isWeak is set.
		m_timer = 0f;
		m_weakStateId = 1;
		m_weakEmissiveColor = 0f;
		
		NsInputManager.Instance.PlayVibration(0.01f, 0.3f, NsInputManager.VibrationMotorType.BOTH);

		// 霊札の演出
		m_material.DOKill();
		m_material.SetColor("_EmissiveColor", new Color(0f, 0f, 0f));
		// Tweens the base value that Update reads each frame, not the material itself, so Update
		// can add its wobble on top.
		DOTween.To(() => m_weakEmissiveColor, x => m_weakEmissiveColor = x, m_emissionMax, m_fadeTime).SetEase(Ease.OutBounce);
		// ライトの演出
		m_blinkLight.enabled = true;
		m_blinkLight.DOKill();
		// The end of the light's fade-in moves the state to 2. The timer resets, and both base
		// emission and the light decay to zero over m_weakTime, the same span Update's state 2
		// waits before going black.
		m_blinkLight.DOIntensity(m_blinkLightIntensityRange.y, m_fadeTime).SetEase(Ease.OutBounce).OnComplete(() => {
			m_timer = 0f;
			m_weakStateId = 2;
			DOTween.To(() => m_weakEmissiveColor, x => m_weakEmissiveColor = x, 0f, m_weakTime).SetEase(Ease.InOutBounce);
			m_blinkLight.DOIntensity(0f, m_weakTime).SetEase(Ease.InOutBounce);
		});
	}

	/// <summary>
	/// 光回避用の各物への文様エフェクト開始準備
	/// </summary>
	public void BeginAvoidLightReady()
	{
		NsInputManager.Instance.PlayVibration(0.1f, 4f, NsInputManager.VibrationMotorType.BOTH);

		// 各物への文様エフェクトのアクティベート
		m_psMeshRendererUpdater.transform.localPosition = Vector3.zero;
		m_psMeshRendererUpdater.FadeTime = m_meshEffectFadeTime;
		m_psMeshRendererUpdater.IsActive = true;
	}

	/// <summary>
	/// 光回避演出開始
	/// </summary>
	public void BeginAvoidLight()
	{
		NsInputManager.Instance.PlayVibration(1f, 6f, NsInputManager.VibrationMotorType.BOTH);

		// 光回避演出
		m_light.gameObject.SetActive(true);
		m_volume.gameObject.SetActive(true);
		m_effectBegin.SetActive(true);
		m_effectLoop.SetActive(true);
		
		// Starts Update's ramp-up phase from zero.
		m_isBlinking = true;
		m_timer = 0f;
	}

	/// <summary>
	/// 光回避終了
	/// </summary>
	public void EndAvoidLight()
	{
		// 各物への文様エフェクト演出終了
		m_psMeshRendererUpdater.IsActive = false;
		// m_effectLoop stays active until _EndAvoidLightComplete, after the fade and the hold.
		m_effectBegin.SetActive(false);

		// Switches Update to the fade-out branch with a fresh timer.
		m_isBlinking = false;
		m_timer = 0f;
	}

	/// <summary>
	/// 光回避終了
	/// </summary>
	private void _EndAvoidLightComplete()
	{
		m_isEndAvoidLight = false;
		// Deactivating the light's object also stops Update's avoid-light branch.
		m_light.gameObject.SetActive(false);
		m_volume.gameObject.SetActive(false);
		m_effectLoop.SetActive(false);
	}

	// 燃えカス演出
	public void BeginBurnOut()
	{
		// Disabling this object hides it and stops its Update, and the burnt model takes its
		// place.
		gameObject.SetActive(false);
		m_burnOutObj.SetActive(true);
		// The threshold is reset to its start value on each call, then tweened to 1 over
		// m_burnOutTime.
		m_emptyMaterial.SetFloat("_TextureBlendThreshold", m_burnOutInitThreshold);
		m_emptyMaterial.DOFloat(1f, "_TextureBlendThreshold", m_burnOutTime).SetEase(m_burnOutEaseType);
	}
}
