// Stand-in for Unity's UnityEngine.Light (engine module): keeps the values set on it; lights nothing.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public float innerSpotAngle = 21.80208f;
        public LightShadows shadows = LightShadows.None;
        public float shadowStrength = 1f;
        public float bounceIntensity = 1f;
        public int cullingMask = -1;
        public float colorTemperature = 6570f;
    }
}
