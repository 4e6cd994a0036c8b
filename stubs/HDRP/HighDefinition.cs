// Stand-in for Unity's HDRP (UnityEngine.Rendering.HighDefinition): the volume components, light and decal data the
// game sets and reads, with HDRP's default values; they keep their values and render nothing.
namespace UnityEngine.Rendering.HighDefinition
{
    // HDRP's quality level parameter (an int: 0 Low, 1 Medium, 2 High, 3 custom).
    public sealed class ScalableSettingLevelParameter : IntParameter
    {
        public ScalableSettingLevelParameter(int level, bool useOverride, bool overrideState = false) : base(level, overrideState) { }
    }

    public abstract class VolumeComponentWithQuality : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(1, false);   // Medium
    }

    public sealed class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter gamma = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
        public Vector4Parameter gain = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }

    public sealed class ContactShadows : VolumeComponentWithQuality
    {
        public BoolParameter enable = new BoolParameter(false);
    }

    public sealed class AmbientOcclusion : VolumeComponentWithQuality
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 4f);
    }

    public sealed class Bloom : VolumeComponentWithQuality
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public sealed class MotionBlur : VolumeComponentWithQuality
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }

    public sealed class DepthOfField : VolumeComponentWithQuality
    {
        [SerializeField] private ClampedFloatParameter m_NearMaxBlur = new ClampedFloatParameter(4f, 0f, 8f);

        // HDRP exposes this as a plain float over its parameter.
        public float nearMaxBlur { get { return m_NearMaxBlur.value; } set { m_NearMaxBlur.value = value; } }
    }

    public enum ShadowUpdateMode { EveryFrame = 0, OnEnable = 1, OnDemand = 2 }

    // HDRP's per-light data next to a Light. Stand-in counters tell how often a shadow map was asked for.
    public class HDAdditionalLightData : MonoBehaviour
    {
        public bool affectsVolumetric = true;
        public float volumetricDimmer = 1f;
        public ShadowUpdateMode shadowUpdateMode = ShadowUpdateMode.EveryFrame;

        private bool m_shadowsEnabled;
        private int m_shadowMapRequests;
        public bool StandInShadowsEnabled { get { return m_shadowsEnabled; } }
        public int StandInShadowMapRequests { get { return m_shadowMapRequests; } }

        public void SetShadowResolutionLevel(int level) { }

        public void EnableShadows(bool enabled)
        {
            m_shadowsEnabled = enabled;
        }

        public void SetShadowUpdateMode(ShadowUpdateMode updateMode) { shadowUpdateMode = updateMode; }

        public void RequestShadowMapRendering() { m_shadowMapRequests++; }
    }

    public class DecalProjector : MonoBehaviour
    {
        private float m_FadeFactor = 1f;

        public float fadeFactor { get { return m_FadeFactor; } set { m_FadeFactor = Mathf.Clamp01(value); } }
    }
}
