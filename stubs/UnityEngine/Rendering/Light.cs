// Stand-in for Unity's UnityEngine.Light (engine module): keeps the values set on it; lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
    }
}
