/*
 * Drives screen effects. It looks up post-processing overrides in the Volume on the same
 * GameObject, fades their intensities with DOTween, tints a UI Image for color blends, and sets
 * the weights of two separate Volumes for hiding and tiredness. Each effect keeps a float cache
 * that its tween writes, and an OnUpdate callback copies that cache into the volume parameter.
 * Every tween carries a string id, so starting or resetting an effect first kills the one still
 * running. Init must run before any other method, because the override references stay null until
 * it does.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Rendering;
using IE.RichFX;
using UnityEngine.Rendering.HighDefinition;


/// <summary>
/// Singleton component that needs a Volume on its own GameObject, which Init reads with
/// GetComponent.
/// </summary>
public class VolumeController : SingletonMonoBehaviour<VolumeController>
{
    [SerializeField, Header("カラーブレンド用画像")]
    private Image m_colorBlendImage = null;

    [SerializeField, Header("隠れ演出用ボリューム")]
    private Volume m_hideVolume = null;

    [SerializeField, Header("疲労演出用ボリューム")]
    private Volume m_tiredVolume = null;

    private Volume m_volume;
    private Overlay m_overlay;
    /// <summary>
    /// Each float cache below is a tween target. Every Set, Reset and OneShot call reloads its
    /// cache from the live parameter before tweening, so an interrupted fade carries on from where
    /// it stopped instead of jumping.
    /// </summary>
    private float m_overlayOpacity;
    private Color m_overlayColor;
    private float m_overlayMaskValue;
    private GrayScale m_grayScale;
    private float m_grayScaleIntensity;
    private DepthOfField m_dof;
    private float m_blurIntensity;
    private MotionBlur m_motionBlur;
    private float m_motionBlurIntensity;
    private RadialBlur m_radialBlur;
    private float m_radialBlurIntensity;

    public void Init ()
    {
        m_volume = GetComponent<Volume>();
        
        // TryGet leaves the field null when the profile has no such override, and later calls use
        // these fields without checks. The profile must therefore contain Overlay, GrayScale,
        // DepthOfField, MotionBlur and RadialBlur.
        m_volume.profile.TryGet(out m_overlay);
        m_overlayOpacity = 0f;
        m_overlayColor = Color.white;
        m_overlayMaskValue = 0f;

        m_volume.profile.TryGet(out m_grayScale);
        m_grayScaleIntensity = 0f;

        m_volume.profile.TryGet(out m_dof);
        m_blurIntensity = 0f;

        m_volume.profile.TryGet(out m_motionBlur);
        m_motionBlurIntensity = 0f;

        m_volume.profile.TryGet(out m_radialBlur);
        m_radialBlurIntensity = 0f;
    }

    public void ResetAll ()
    {
        // ResetOverlay takes effect at once. The other resets start zero-length tweens, and those
        // effects are turned off in the tweens' OnComplete callbacks rather than directly in this
        // call.
        ResetOverlay();
        ResetGrayScale(0f);
        ResetBlur(0f);
        ResetMotionBlur(0f);
        ResetRadialBlur(0f);
        ResetColorBlend(0f);
        EndHide(0f);
        InitTired();
    }

    public bool IsEnabledOverlay()
    {
        // Reflects the flag that SetOverlay sets and ResetOverlay clears.
        return m_overlay.active;
    }

    // 画面を画像で覆う
    public void SetOverlay(Texture2D texture, Overlay.BlendMode blendMode, float opacity, Color color, Texture2D maskTexture = null, float maskValue = 0f, float maskThreshold = 0.5f)
    {
        // Killing both overlay tweens first stops a running UpdateOverlay from overwriting, on its
        // next step, the opacity and mask value assigned here.
        DOTween.Kill("OverlayOpacity");
        DOTween.Kill("OverlayMaskValue");
        m_overlay.texture.value = texture;
        m_overlay.blendMode.value = blendMode;
        m_overlay.opacity.value = opacity;
        m_overlay.color.value = color;
        m_overlay.maskTexture.value = maskTexture;
        m_overlay.maskValue.value = maskValue;
        m_overlay.maskThreshold.value = maskThreshold;
        m_overlay.active = true;

        m_overlayOpacity = opacity;
        m_overlayColor = color;
        m_overlayMaskValue = maskValue;
    }

    public void ResetOverlay()
    {
        DOTween.Kill("OverlayOpacity");
        DOTween.Kill("OverlayMaskValue");
        // blendMode and maskThreshold are not touched here, so they keep the values from the last
        // SetOverlay call until the next one.
        m_overlay.texture.value = null;
        m_overlay.opacity.value = 0;
        m_overlay.color.value = Color.white;
        m_overlay.maskTexture.value = null;
        m_overlay.maskValue.value = 0f;
        m_overlay.active = false;
    }

    // Overlayの不透明度とマスク値を変化させる
    public void UpdateOverlay (float opacity, float maskValue, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("OverlayOpacity");
        DOTween.Kill("OverlayMaskValue");

        // Both tweens start from the live parameter values and share transitTime and ease, so
        // opacity and mask value reach their targets together. When isRealTime is true, SetUpdate
        // makes them ignore Time.timeScale.
        m_overlayOpacity = m_overlay.opacity.value;
        m_overlayMaskValue = m_overlay.maskValue.value;

        // The tween animates only the cache field, and OnUpdate pushes that value into the wrapped
        // parameter on each step.
        DOTween.To(() => m_overlayOpacity, x => m_overlayOpacity = x, opacity, transitTime)
            .SetEase(ease)
            .SetId("OverlayOpacity")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_overlay.opacity.value = m_overlayOpacity);

        DOTween.To(() => m_overlayMaskValue, x => m_overlayMaskValue = x, maskValue, transitTime)
            .SetEase(ease)
            .SetId("OverlayMaskValue")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_overlay.maskValue.value = m_overlayMaskValue);
    }

    /// <summary>
    /// Writes instantly without killing the overlay tweens, so an UpdateOverlay still in progress
    /// will replace opacity and mask value on its next step.
    /// </summary>
    public void UpdateOverlayImm (float opacity, Color color, float maskValue)
    {
        m_overlayOpacity = opacity;
        m_overlayColor = color;
        m_overlayMaskValue = maskValue;

        m_overlay.opacity.value = opacity;
        m_overlay.color.value = color;
        m_overlay.maskValue.value = maskValue;
    }

    // 画面を白黒にする
    public void SetGrayScale (float intensity, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("GrayScale");
        // The override is activated before the fade so the change shows from the first step. This
        // method never deactivates it, even with a target of 0; only ResetGrayScale or
        // SetGrayScaleImm(0) turn it off.
        m_grayScale.active = true;
        m_grayScaleIntensity = m_grayScale.intensity.value;

        DOTween.To(() => m_grayScaleIntensity, x => m_grayScaleIntensity = x, intensity, transitTime)
            .SetEase(ease)
            .SetId("GrayScale")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_grayScale.intensity.value = m_grayScaleIntensity);
    }

    public void ResetGrayScale (float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("GrayScale");
        m_grayScaleIntensity = m_grayScale.intensity.value;

        DOTween.To(() => m_grayScaleIntensity, x => m_grayScaleIntensity = x, 0f, transitTime)
            .SetEase(ease)
            .SetId("GrayScale")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_grayScale.intensity.value = m_grayScaleIntensity)
            .OnComplete(() =>
            {
                // Forces an exact zero and deactivates the override. If a new SetGrayScale kills
                // this tween first, the callback is skipped and the override stays active.
                m_grayScaleIntensity = 0f;
                m_grayScale.intensity.value = 0f;
                m_grayScale.active = false;
            });
    }

    public void SetGrayScaleImm (float intensity)
    {
        m_grayScaleIntensity = intensity;
        m_grayScale.intensity.value = intensity;

        // Approximately treats near-zero as off. For example, 1e-7 deactivates the override even
        // though the parameter still holds that value.
        if (Mathf.Approximately(intensity, 0f))
        {
            m_grayScale.active = false;
        }
        else
        {
            m_grayScale.active = true;
        }
    }

    // ぼかしをかける
    public void SetBlur (float intensity, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("Blur");
        m_dof.active = true;
        // DepthOfField's nearMaxBlur serves as the blur strength, and the tween starts from its
        // current value.
        m_blurIntensity = m_dof.nearMaxBlur;

        DOTween.To(() => m_blurIntensity, x => m_blurIntensity = x, intensity, transitTime)
            .SetEase(ease)
            .SetId("Blur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_dof.nearMaxBlur = m_blurIntensity);
    }

    public void ResetBlur (float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("Blur");
        m_blurIntensity = m_dof.nearMaxBlur;

        DOTween.To(() => m_blurIntensity, x => m_blurIntensity = x, 0f, transitTime)
            .SetEase(ease)
            .SetId("Blur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_dof.nearMaxBlur = m_blurIntensity)
            .OnComplete(() =>
            {
                m_blurIntensity = 0f;
                m_dof.nearMaxBlur = 0f;
                // Runs only if the fade finishes. A SetBlur or OneShotBlur that kills it first
                // leaves depth of field active.
                m_dof.active = false;
            });
    }

    /// <summary>
    /// Runs in three phases: blur rises to intensity over inTime, holds for stayTime through
    /// SetDelay on the second tween, falls to 0 over outTime, then turns off. With in 0.2, stay 0.5
    /// and out 0.3, the blur is off 1.0 second after the call. The second tween reuses the "Blur"
    /// id, so any blur call during the hold or the fall cancels it. A kill during the rise skips
    /// OnComplete, so the fall never starts.
    /// </summary>
    public void OneShotBlur (float intensity, float inTime, float outTime, float stayTime, Ease inEase = Ease.Linear, Ease outEase = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("Blur");
        m_dof.active = true;
        m_blurIntensity = m_dof.nearMaxBlur;

        DOTween.To(() => m_blurIntensity, x => m_blurIntensity = x, intensity, inTime)
            .SetEase(inEase)
            .SetId("Blur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_dof.nearMaxBlur = m_blurIntensity)
            .OnComplete(() =>
            {
                DOTween.To(() => m_blurIntensity, x => m_blurIntensity = x, 0f, outTime)
                    .SetEase(outEase)
                    .SetId("Blur")
                    .SetUpdate(isRealTime)
                    .OnUpdate(() => m_dof.nearMaxBlur = m_blurIntensity)
                    .SetDelay(stayTime)
                    .OnComplete(() =>
                    {
                        m_blurIntensity = 0f;
                        m_dof.nearMaxBlur = 0f;
                        m_dof.active = false;
                    });
            });
    }

    // モーションブラー
    public void SetMotionBlur (float intensity, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("MotionBlur");
        m_motionBlur.active = true;
        m_motionBlurIntensity = m_motionBlur.intensity.value;

        // Same pattern as SetGrayScale, but it drives MotionBlur.intensity under the "MotionBlur"
        // id.
        DOTween.To(() => m_motionBlurIntensity, x => m_motionBlurIntensity = x, intensity, transitTime)
            .SetEase(ease)
            .SetId("MotionBlur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_motionBlur.intensity.value = m_motionBlurIntensity);
    }

    public void ResetMotionBlur (float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("MotionBlur");
        m_motionBlurIntensity = m_motionBlur.intensity.value;

        DOTween.To(() => m_motionBlurIntensity, x => m_motionBlurIntensity = x, 0f, transitTime)
            .SetEase(ease)
            .SetId("MotionBlur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_motionBlur.intensity.value = m_motionBlurIntensity)
            .OnComplete(() => 
            {
                m_motionBlurIntensity = 0f;
                m_motionBlur.intensity.value = 0f;
                m_motionBlur.active = false;
            });
    }

    /// <summary>
    /// Instant counterpart of the tweens. It does not kill a running "MotionBlur" tween, which will
    /// keep writing the parameter.
    /// </summary>
    public void SetMotionBlurImm (float intensity)
    {
        m_motionBlurIntensity = intensity;
        m_motionBlur.intensity.value = intensity;

        if (Mathf.Approximately(intensity, 0f))
        {
            m_motionBlur.active = false;
        }
        else
        {
            m_motionBlur.active = true;
        }
    }

    // 中心から放射状にぼかす演出
    public void SetRadialBlur (float intensity, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("RadialBlur");
        m_radialBlur.active = true;
        m_radialBlurIntensity = m_radialBlur.intensity.value;

        // Same pattern as SetBlur, but it drives RadialBlur.intensity under the "RadialBlur" id.
        DOTween.To(() => m_radialBlurIntensity, x => m_radialBlurIntensity = x, intensity, transitTime)
            .SetEase(ease)
            .SetId("RadialBlur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_radialBlur.intensity.value = m_radialBlurIntensity);
    }

    public void ResetRadialBlur (float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("RadialBlur");
        m_radialBlurIntensity = m_radialBlur.intensity.value;

        DOTween.To(() => m_radialBlurIntensity, x => m_radialBlurIntensity = x, 0f, transitTime)
            .SetEase(ease)
            .SetId("RadialBlur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_radialBlur.intensity.value = m_radialBlurIntensity)
            .OnComplete(() =>
            {
                m_radialBlurIntensity = 0f;
                m_radialBlur.intensity.value = 0f;
                m_radialBlur.active = false;
            });
    }

    /// <summary>
    /// Same rise, hold and fall sequence as OneShotBlur, under the "RadialBlur" id, with the same
    /// cancellation rules.
    /// </summary>
    public void OneShotRadialBlur (float intensity, float inTime, float outTime, float stayTime, Ease inEase = Ease.Linear, Ease outEase = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("RadialBlur");
        m_radialBlur.active = true;
        m_radialBlurIntensity = m_radialBlur.intensity.value;

        DOTween.To(() => m_radialBlurIntensity, x => m_radialBlurIntensity = x, intensity, inTime)
            .SetEase(inEase)
            .SetId("RadialBlur")
            .SetUpdate(isRealTime)
            .OnUpdate(() => m_radialBlur.intensity.value = m_radialBlurIntensity)
            .OnComplete(() =>
            {
                DOTween.To(() => m_radialBlurIntensity, x => m_radialBlurIntensity = x, 0f, outTime)
                    .SetEase(outEase)
                    .SetId("RadialBlur")
                    .SetUpdate(isRealTime)
                    .OnUpdate(() => m_radialBlur.intensity.value = m_radialBlurIntensity)
                    .SetDelay(stayTime)
                    .OnComplete(() =>
                    {
                        m_radialBlurIntensity = 0f;
                        m_radialBlur.intensity.value = 0f;
                        m_radialBlur.active = false;
                    });
            });
    }

    // 画面に色を重ねる
    public void SetColorBlend (Color color, float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("ColorBlend");

        // When the image is near fully transparent, its RGB is replaced by the target's at alpha
        // 0, so DOColor only fades in. Otherwise a leftover red at alpha 0 tweening toward blue at
        // alpha 0.5 would pass through purple on the way.
        if (Mathf.Approximately(m_colorBlendImage.color.a, 0f))
        {
            m_colorBlendImage.color = new Color(color.r, color.g, color.b, 0f);
        }
        
        m_colorBlendImage.DOColor(color, transitTime)
            .SetEase(ease)
            .SetId("ColorBlend")
            .SetUpdate(isRealTime);
    }

    public void ResetColorBlend (float transitTime, Ease ease = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("ColorBlend");

        // DOFade changes only alpha and leaves RGB as it is, which is why SetColorBlend checks
        // alpha before reusing the image.
        m_colorBlendImage.DOFade(0f, transitTime)
            .SetEase(ease)
            .SetId("ColorBlend")
            .SetUpdate(isRealTime);
    }

    public void OneShotColorBlend(Color color, float inTime, float outTime, float stayTime, Ease inEase = Ease.Linear, Ease outEase = Ease.Linear, bool isRealTime = true)
    {
        DOTween.Kill("ColorBlend");

        if (Mathf.Approximately(m_colorBlendImage.color.a, 0f))
        {
            m_colorBlendImage.color = new Color(color.r, color.g, color.b, 0f);
        }

        m_colorBlendImage.DOColor(color, inTime)
            .SetEase(inEase)
            .SetId("ColorBlend")
            .SetUpdate(isRealTime)
            .OnComplete(() => 
            {
                // The hold comes from SetDelay on this fade. Because it shares the "ColorBlend"
                // id, a new color blend call during the hold cancels it.
                m_colorBlendImage.DOFade(0f, outTime)
                    .SetEase(outEase)
                    .SetId("ColorBlend")
                    .SetUpdate(isRealTime)
                    .SetDelay(stayTime);
            });
    }

    // 隠れ演出用ボリュームの切り替え
    public void BeginHide (float transitTime)
    {
        DOTween.Kill("HideVolume");
        // The object is activated before the weight rises. The ease is fixed to OutQuad, and with
        // no SetUpdate call the tween follows DOTween's default update settings instead of an
        // isRealTime option.
        m_hideVolume.gameObject.SetActive(true);

        DOTween.To(() => m_hideVolume.weight, x => m_hideVolume.weight = x, 1f, transitTime)
            .SetEase(Ease.OutQuad)
            .SetId("HideVolume");
    }

    public void EndHide (float transitTime)
    {
        DOTween.Kill("HideVolume");

        DOTween.To(() => m_hideVolume.weight, x => m_hideVolume.weight = x, 0f, transitTime)
            .SetEase(Ease.OutQuad)
            .SetId("HideVolume")
            .OnComplete(() => m_hideVolume.gameObject.SetActive(false));
    }

    // スタミナの値によって変化する
    public void UpdateTired (float stamina)
    {
        // The weight is whatever MathExtension.Percentile returns for stamina with the arguments
        // 80 and 30. The GameObject is switched off whenever the weight is near zero, and the
        // activeSelf checks avoid repeated SetActive calls.
        float weight = MathExtension.Percentile(stamina, 80f, 30f);
        m_tiredVolume.weight = weight;

        if (Mathf.Approximately(weight, 0f))
        {
            if (m_tiredVolume.gameObject.activeSelf)
            {
                m_tiredVolume.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!m_tiredVolume.gameObject.activeSelf)
            {
                m_tiredVolume.gameObject.SetActive(true);
            }
        }
    }

    public void FadeOutTired()
    {
        // Each call lowers the weight by at most 0.25 times Time.deltaTime, using scaled time, and
        // never below 0. Called every frame at 60 fps (deltaTime about 0.0167), each step is about
        // 0.0042, so a weight of 1 reaches 0 after about 4 seconds.
        float weight = Mathf.MoveTowards(m_tiredVolume.weight, 0f, 0.25f * Time.deltaTime);
        m_tiredVolume.weight = weight;

        if (Mathf.Approximately(weight, 0f))
        {
            if (m_tiredVolume.gameObject.activeSelf)
            {
                m_tiredVolume.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!m_tiredVolume.gameObject.activeSelf)
            {
                m_tiredVolume.gameObject.SetActive(true);
            }
        }
    }

    public void InitTired()
    {
        // Immediate reset with no tween, used by ResetAll.
        m_tiredVolume.weight = 0f;
        m_tiredVolume.gameObject.SetActive(false);
    }
}
