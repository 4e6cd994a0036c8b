// Stand-in for the IE.RichFX post-processing package (HDRP volume components Overlay, GrayScale, RadialBlur) and its
// IE.RichGraphics namespace: the components keep their parameters; nothing is drawn.
using UnityEngine;
using UnityEngine.Rendering;

namespace IE.RichFX
{
    public sealed class Overlay : VolumeComponent
    {
        public enum BlendMode { Normal = 0, Additive = 1, Multiply = 2, Screen = 3 }

        public sealed class BlendModeParameter : VolumeParameter<BlendMode>
        {
            public BlendModeParameter(BlendMode value, bool overrideState = false) : base(value, overrideState) { }
        }

        public TextureParameter texture = new TextureParameter(null);
        public BlendModeParameter blendMode = new BlendModeParameter(BlendMode.Normal);
        public ClampedFloatParameter opacity = new ClampedFloatParameter(0f, 0f, 1f);
        public ColorParameter color = new ColorParameter(Color.white);
        public TextureParameter maskTexture = new TextureParameter(null);
        public ClampedFloatParameter maskValue = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter maskThreshold = new ClampedFloatParameter(0.5f, 0f, 1f);
    }

    public sealed class GrayScale : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public sealed class RadialBlur : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter radius = new FloatParameter(0f);
    }
}

namespace IE.RichGraphics
{
    // The game only imports this namespace (OfudaController); no type of it is used.
    public static class RichGraphicsNamespace
    {
    }
}
