// Stand-in for Unity's SRP Core volume parameters (UnityEngine.Rendering.VolumeParameter<T> and the typed
// parameters the game's volume components use): each keeps its value and override state; clamped ones clamp.
namespace UnityEngine.Rendering
{
    [System.Serializable]
    public abstract class VolumeParameter
    {
        public bool overrideState;

        public virtual void SetOverride(bool state) { overrideState = state; }
    }

    [System.Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        protected VolumeParameter(T value, bool overrideState)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value { get { return m_Value; } set { m_Value = value; } }

        public override string ToString() { return string.Format("{0} ({1})", value, overrideState); }
    }

    [System.Serializable]
    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { }
    }

    [System.Serializable]
    public class IntParameter : VolumeParameter<int>
    {
        public IntParameter(int value, bool overrideState = false) : base(value, overrideState) { }
    }

    [System.Serializable]
    public class ClampedIntParameter : IntParameter
    {
        public int min;
        public int max;

        public ClampedIntParameter(int value, int min, int max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override int value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, min, max); } }
    }

    [System.Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    [System.Serializable]
    public class MinFloatParameter : FloatParameter
    {
        public float min;

        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
        }

        public override float value { get { return m_Value; } set { m_Value = Mathf.Max(value, min); } }
    }

    [System.Serializable]
    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, min, max); } }
    }

    [System.Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value, bool overrideState = false) : base(value, overrideState) { }
    }

    [System.Serializable]
    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { }
    }

    [System.Serializable]
    public class TextureParameter : VolumeParameter<Texture>
    {
        public TextureParameter(Texture value, bool overrideState = false) : base(value, overrideState) { }
    }
}
