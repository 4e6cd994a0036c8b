// Stand-in for Unity's UnityEngine.SendMessageOptions enum.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
