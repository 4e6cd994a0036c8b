// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot, sizeDelta and anchoredPosition tied to the local
// position through the parent's rect as in Unity (anchoredPosition = pivot offset from the anchor reference point).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal float m_PosZ;

        internal RectTransform() { }

        RectTransform ParentRect => m_Parent as RectTransform;

        // Anchor reference point in the parent's local space (zero without a RectTransform parent).
        Vector2 AnchorReference()
        {
            RectTransform p = ParentRect;
            if (ReferenceEquals(p, null)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        internal override Vector3 LocalPositionRaw
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_PosZ);
            }
            set
            {
                Vector2 r = AnchorReference();
                m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
                m_PosZ = value.z;
            }
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_PosZ);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_PosZ = value.z; }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = Vector2.zero;
                RectTransform p = ParentRect;
                if (!ReferenceEquals(p, null)) { Rect pr = p.rect; parentSize = new Vector2(pr.width, pr.height); }
                float w = parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
    }
}
