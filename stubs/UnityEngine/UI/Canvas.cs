// Stand-in for Unity's UI module types in namespace UnityEngine (Canvas, CanvasGroup, RectTransformUtility,
// TextAnchor, TextAlignment): plain holders of what the game sets; RectTransformUtility is plain projection math
// against the stand-in Screen size.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    public static class RectTransformUtility
    {
        // Without a camera the world point is already in screen space (overlay canvas); with one, a perspective
        // projection from the camera's transform and vertical fieldOfView onto Screen.width x Screen.height.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            float w = Screen.width, h = Screen.height;
            Vector3 local = cam.transform.InverseTransformPoint(worldPoint);
            if (Mathf.Approximately(local.z, 0f)) local.z = 1e-5f;
            float tanHalf = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = h > 0f ? w / h : 1f;
            float nx = local.x / (local.z * tanHalf * aspect);
            float ny = local.y / (local.z * tanHalf);
            return new Vector2((nx + 1f) * 0.5f * w, (ny + 1f) * 0.5f * h);
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
}
